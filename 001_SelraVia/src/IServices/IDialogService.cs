using System;
using System.Threading.Tasks;

namespace SelraVia.IServices
{
    /// <summary>
    /// Alerts and toasts shown from view models.
    /// </summary>
    public interface IDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancel);
        Task<bool> DisplayAlertAsync(string title, string message, string accept, string cancel);
        void ShowToast(string message);
        void ShowToast(string message, TimeSpan duration);
    }
}
