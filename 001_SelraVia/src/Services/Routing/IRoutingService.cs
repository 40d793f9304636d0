/*
 * Lets view models navigate by route string; ShellRoutingService implements it with Shell.
 */
using System.Threading.Tasks;

namespace SelraVia.Services.Routing
{
    public interface IRoutingService
    {
        Task NavigateTo(string route);
    }
}
