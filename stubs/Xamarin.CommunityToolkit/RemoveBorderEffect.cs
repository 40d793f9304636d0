// Stand-in for Xamarin.CommunityToolkit's RemoveBorderEffect: a routing effect that a platform may
// resolve; where none does, Xamarin.Forms leaves the control as it is.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]

namespace Xamarin.CommunityToolkit.Effects
{
    public class RemoveBorderEffect : RoutingEffect
    {
        public RemoveBorderEffect()
            : base("Xamarin.CommunityToolkit.RemoveBorderEffect")
        {
        }
    }
}
