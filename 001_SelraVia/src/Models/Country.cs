namespace SelraVia.Models
{
    /// <summary>
    /// A country that a mobile number can belong to.
    /// </summary>
    public class Country
    {
        /// <summary>
        /// The calling code typed after "+", such as "44".
        /// </summary>
        public string CountryCode { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The ISO 3166-1 two-letter region that numbers of this country are parsed with.
        /// </summary>
        public string Region { get; set; }
    }
}
