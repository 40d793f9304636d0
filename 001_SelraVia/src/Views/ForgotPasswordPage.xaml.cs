/*
 * Code-behind of the forgot-password page: loads its compiled XAML, then binds it to a new
 * ForgotPasswordViewModel.
 */
using SelraVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelraVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : ContentPage
    {
        public ForgotPasswordPage()
        {
            InitializeComponent();
            // Built directly, not resolved through the locator.
            BindingContext = new ForgotPasswordViewModel();
        }
    }
}
