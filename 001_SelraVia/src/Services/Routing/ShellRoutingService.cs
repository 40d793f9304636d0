using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelraVia.Services.Routing
{
    /// <summary>
    /// Navigates with the current Shell's routes.
    /// </summary>
    public class ShellRoutingService : IRoutingService
    {
        public Task NavigateTo(string route)
        {
            return Shell.Current.GoToAsync(route);
        }
    }
}
