namespace SelraVia.Models
{
    /// <summary>
    /// The credentials that the code page sends with each verification request.
    /// </summary>
    public class LoginRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string MobileNumber { get; set; }
    }
}
