/*
 * Chooses the start page: Init asks LoginService whether the mobile number is validated and
 * whether a user is logged in. It then routes to the phone-number page, the login page or the main
 * tabs.
 */
using SelraVia.Services;
using SelraVia.Services.Routing;
using SelraVia.Views;
using System;
using Splat;
using Xamarin.Forms;

namespace SelraVia.ViewModels
{
    internal class LoadingViewModel : BaseViewModel
    {
        private readonly IRoutingService routingService;
        public LoadingViewModel(IRoutingService routingService = null)
        {
            // Falls back to the Splat service locator when no routing service is passed in.
            this.routingService = routingService ?? Locator.Current.GetService<IRoutingService>();
        }

        public async void Init()
        {
            LoginService loginService = new LoginService();

            bool IsValidated = await loginService.IsMobileValidatedAsync();
            bool userLoggedIn = await loginService.UserLoggedInAsync();

            // Order matters: an unvalidated number takes precedence, then a missing login. A
            // validated, logged-in user reaches the tabs only when User.IsRemember is set, and
            // otherwise goes back to the login page.
            if (!IsValidated)
                await routingService.NavigateTo($"///{nameof(PhoneNumberPage)}");
            else if (!userLoggedIn)
                await routingService.NavigateTo($"///{nameof(LoginPage)}");
            else if (userLoggedIn & IsValidated && LoginService.User.IsRemember)
            {
                Shell.Current.FlyoutHeader = new Views.MenuHeaderView();
                await routingService.NavigateTo("///SelraViaTabs");
            }
            else if (userLoggedIn & IsValidated && !LoginService.User.IsRemember)
                await routingService.NavigateTo($"///{nameof(LoginPage)}");
            else
                await routingService.NavigateTo($"///{nameof(PhoneNumberPage)}");
        }
    }
}
