/*
 * Supplies the flyout header with the signed-in user's name in upper case and mobile number,
 * loaded once from LoginService when the view model is created.
 */
using SelraVia.Services;
using SelraVia.Utility;
using Xamarin.Forms;

namespace SelraVia.ViewModels
{
    public class MenuHeaderViewModel : BaseViewModel
    {
        LoginService loginService = new LoginService();

        public MenuHeaderViewModel()
        {
            // LoadUserInfo is async void, so the constructor returns before the values are set.
            // Bindings update when the setters later raise PropertyChanged.
            LoadUserInfo();
        }

        private string username;
        public string Username
        {
            get => username;
            set => SetProperty(ref username, value);
        }

        private string phoneNumber;
        public string PhoneNumber
        {
            get => phoneNumber;
            private set => SetProperty(ref phoneNumber, value);
        }

        private async void LoadUserInfo()
        {
            await loginService.InitializeAppUser();

            Username = LoginService.User.Username.ToUpper();
            PhoneNumber = LoginService.User.MobileNumber;
        }
    }
}
