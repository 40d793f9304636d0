/*
 * Implements IDialogService by forwarding each call to Application.Current.MainPage: alerts
 * through Xamarin.Forms' DisplayAlert and toasts through the community toolkit's
 * DisplayToastAsync.
 */
using System;
using System.Threading.Tasks;
using SelraVia.IServices;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace SelraVia.Services.General
{
    /// <summary>
    /// Shows alerts through Xamarin.Forms' page alerts and toasts through the toolkit's, on the
    /// application's main page.
    /// </summary>
    public class DialogService : IDialogService
    {
        public Task DisplayAlertAsync(string title, string message, string cancel)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, cancel);
        }

        public Task<bool> DisplayAlertAsync(string title, string message, string accept, string cancel)
        {
            // The task's result is true when the user picks the accept button.
            return Application.Current.MainPage.DisplayAlert(title, message, accept, cancel);
        }

        public void ShowToast(string message)
        {
            // Defaults the toast to two seconds.
            ShowToast(message, TimeSpan.FromSeconds(2));
        }

        /// <summary>
        /// Being async void, this returns to the caller before the toast ends, and the caller
        /// cannot await it.
        /// </summary>
        public async void ShowToast(string message, TimeSpan duration)
        {
            // The duration becomes whole milliseconds, so 1.5 seconds gives 1500.
            await Application.Current.MainPage.DisplayToastAsync(message, (int)duration.TotalMilliseconds);
        }
    }
}
