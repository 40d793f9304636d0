using Xamarin.Forms;

namespace SelraVia.Controls
{
    /// <summary>
    /// The entry of the sign-in forms; a platform renderer may draw it as an underline.
    /// </summary>
    public class LineEntry : Entry
    {
    }
}
