// Stand-in for ImageCircle (Xam.Plugins.Forms.ImageCircle): not the real library; a plain Image (no platform
// renderer draws the circle here, and no page sets the circle's border or fill).
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
    }
}
