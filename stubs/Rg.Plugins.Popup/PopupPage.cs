// Stand-in for Rg.Plugins.Popup's PopupPage: a page that is shown over the current one. Here it is
// a plain ContentPage that the extensions below push onto Xamarin.Forms' modal stack.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}
