/*
 * Code-behind for a Xamarin.Forms content page whose XAML is compiled ahead of time and which adds
 * no logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelraVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectContactPage : Xamarin.Forms.ContentPage
    {
        public SelectContactPage()
        {
            // Builds the page's controls from its XAML, so it must run before any named element is
            // used.
            InitializeComponent();
        }
    }
}
