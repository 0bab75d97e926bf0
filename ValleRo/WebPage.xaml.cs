using System;
using Xamarin.Forms;

namespace ValleRo
{
    /// <summary>
    /// Shows a page of the app's server (privacy policy, about us) in a WebView. With
    /// acceptTerms set (after a new account is made) there is no close; Accept goes on to the
    /// onboarding slides.
    /// </summary>
    public partial class WebPage : BaseContentPage
    {
        public WebPage(string url, string title) : this(url, title, false)
        {
        }

        public WebPage(string url, string title, bool acceptTerms)
        {
            InitializeComponent();
            lblHeader.Text = title;
            webView.Source = url;
            lblClose.IsVisible = !acceptTerms;
            btnAccept.IsVisible = acceptTerms;
        }

        async void Close_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        void Accept_Clicked(object sender, EventArgs e)
        {
            // Shown modally over the sign-up pages or as the root; either way onboarding starts a new stack.
            Application.Current.MainPage = new NavigationPage(new OnBoardPage());
        }
    }
}
