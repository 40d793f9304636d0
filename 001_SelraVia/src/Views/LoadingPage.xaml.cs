using SelraVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelraVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPage : ContentPage
    {
        private readonly LoadingViewModel viewModel = new LoadingViewModel();

        public LoadingPage()
        {
            InitializeComponent();
            BindingContext = viewModel;
        }

        /// <summary>
        /// Routes on from what the device has stored each time the page appears.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel.Init();
        }
    }
}
