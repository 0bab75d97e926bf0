/*
 * A Frame subclass that adds two bindable integer properties, border width and border radius, each
 * defaulting to 2, so XAML or bindings can set them; the class itself only stores the values.
 */
using Xamarin.Forms;

namespace ValleRo
{
    public class ExtendedFrame : Frame
    {
        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create("BorderWidth", typeof(int), typeof(ExtendedFrame), 2);

        public static readonly BindableProperty BorderRadiusProperty =
           BindableProperty.Create("BorderRadius", typeof(int), typeof(ExtendedFrame), 2);

        public int BorderWidth
        {
            get { return (int)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public int BorderRadius
        {
            get { return (int)GetValue(BorderRadiusProperty); }
            set { SetValue(BorderRadiusProperty, value); }
        }
    }
}
