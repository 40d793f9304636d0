using Xamarin.Forms;

namespace SelraVia.Controls
{
    /// <summary>
    /// The entry of the verification code; a platform renderer may draw it without a border.
    /// </summary>
    public class CustomEntry : Entry
    {
    }
}
