namespace SelraVia.Models
{
    /// <summary>
    /// The user of this device, as LoginService keeps it.
    /// </summary>
    public class User
    {
        public string Username { get; set; }
        public string MobileNumber { get; set; }

        /// <summary>
        /// Made once on this device; the sign-in service registers it with the mobile number.
        /// </summary>
        public string SerialNumber { get; set; }
        public bool IsRemember { get; set; }

        /// <summary>
        /// The service's answer to the last failed sign-in.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
