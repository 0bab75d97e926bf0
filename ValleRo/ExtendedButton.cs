using Xamarin.Forms;

namespace ValleRo
{
    public class ExtendedButton : Button
    {
        public ExtendedButton()
        {
        }

        /// <summary>
        /// Plain property, read by the renderers.
        /// </summary>
        public FontFace FontFace { get; set; }

        /// <summary>
        /// Which provider a sign-in button stands for; set in XAML.
        /// </summary>
        public SocialLogin SocialLogin { get; set; }
    }
}
