/*
 * Builds the verification-code page from its XAML, gives it a new VerifyCodeViewModel as binding
 * context, then calls OTPService.ListenToSmsRetriever.
 */
using SelraVia.IServices;
using SelraVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelraVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerifyCodePage : ContentPage
    {
        public VerifyCodePage()
        {
            InitializeComponent();
            BindingContext = new VerifyCodeViewModel();
            OTPService.ListenToSmsRetriever();
        }
    }
}
