using Xamarin.Forms;

namespace ValleRo
{
    /// <summary>
    /// Base of the app's pages; each page draws its own header.
    /// </summary>
    public class BaseContentPage : ContentPage
    {
        public BaseContentPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
