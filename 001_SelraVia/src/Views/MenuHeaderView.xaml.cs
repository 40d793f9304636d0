/*
 * Loads the header's compiled XAML layout, then binds it to a newly created MenuHeaderViewModel.
 */
using SelraVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelraVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuHeaderView : ContentView
    {
        public MenuHeaderView()
        {
            InitializeComponent();
            // Each header instance gets its own view model, so two headers never share binding
            // state.
            BindingContext = new MenuHeaderViewModel();
        }
    }
}
