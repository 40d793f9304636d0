/*
 * Registers the routing service and the view models with Splat's locator, then sets AppShell as
 * the main page.
 */
using SelraVia.Services.Routing;
using SelraVia.ViewModels;
using Splat;
using Xamarin.Forms;

namespace SelraVia
{
    public class App : Application
    {
        public App()
        {
            // What the pages and view models resolve through Locator.Current.GetService<T>().
            Locator.CurrentMutable.RegisterLazySingleton<IRoutingService>(() => new ShellRoutingService());
            // Register runs the factory on each resolve, so every request gets a new view model.
            Locator.CurrentMutable.Register(() => new LoginViewModel());
            Locator.CurrentMutable.Register(() => new PhoneNumberViewModel());
            Locator.CurrentMutable.Register(() => new FirstTimeUserViewModel(Locator.Current.GetService<IRoutingService>()));

            MainPage = new AppShell();
        }
    }
}
