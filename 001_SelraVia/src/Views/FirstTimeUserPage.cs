/*
 * Xamarin.Forms page that resolves its view model from Splat's service locator and binds its
 * compiled XAML to it.
 */
using SelraVia.ViewModels;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelraVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstTimeUserPage : ContentPage
    {
        /// <summary>
        /// Initializers run before the constructor body, so the view model exists before the XAML
        /// loads.
        /// </summary>
        internal FirstTimeUserViewModel ViewModel { get; set; } = Locator.Current.GetService<FirstTimeUserViewModel>();

        public FirstTimeUserPage()
        {
            InitializeComponent();
            // Bindings declared in the XAML resolve against this view model.
            BindingContext = ViewModel;
        }
    }
}
