using System;

namespace SelraVia.Constants
{
    /// <summary>
    /// The sign-in service's endpoints and the web pages, all under the base address that the
    /// SELRAVIA_SERVER setting gives.
    /// </summary>
    public static class UrlConstants
    {
        public static string Server => Environment.GetEnvironmentVariable("SELRAVIA_SERVER") ?? "http://localhost:5080/";

        public static string VerifyMobile => Server + "VerifyMobile?";
        public static string Login => Server + "Login?";
        public static string ChangePassword => Server + "ChangePassword?";
        public static string ForgotPassword => Server + "ForgotPassword?";
        public static string ForgotUsername => Server + "ForgotUsername?";
        public static string ChangeEmail => Server + "ChangeEmail?";
        public static string QuickHelp => Server + "help";
        public static string PurchaseLink => Server + "subscribe";
        public static string WelsaVoHome => Server;

        /// <summary>
        /// Set when the user was checked by number only, on FirstTimeUserPage.
        /// </summary>
        public static bool DisableFeatures { get; set; }
    }
}
