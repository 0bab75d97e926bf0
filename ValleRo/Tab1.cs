using Xamarin.Forms;

namespace ValleRo
{
    /// <summary>
    /// Placeholder tab passed to TabPageGesture, which ignores it.
    /// </summary>
    public class Tab1 : ContentView
    {
        public Tab1()
        {
        }
    }
}
