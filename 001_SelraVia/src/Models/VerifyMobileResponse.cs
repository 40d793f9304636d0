namespace SelraVia.Models
{
    /// <summary>
    /// The sign-in service's answer to a mobile number verification.
    /// </summary>
    public class VerifyMobileResponse
    {
        /// <summary>
        /// The credentials or the code were refused.
        /// </summary>
        public bool Failure { get; set; }

        /// <summary>
        /// A verification code was sent by SMS.
        /// </summary>
        public bool Verified { get; set; }

        /// <summary>
        /// The code was right: the number and the device are registered.
        /// </summary>
        public bool Sucess { get; set; }

        /// <summary>
        /// Any other answer of the service.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
