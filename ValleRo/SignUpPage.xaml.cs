/*
 * Code-behind for the sign-up screen. The constructor builds the view, applies Android-only layout
 * adjustments, then binds an authentication view model resolved from the service container and
 * clears its fields. Tapping the terms link opens the privacy and terms web page modally, and a
 * tap counter blocks repeat taps while that is in progress. Typing in the mobile entry shows or
 * hides a small label by changing its color.
 */
using System;

using Xamarin.Forms;
using Plugin.Connectivity;

namespace ValleRo
{
	public partial class SignUpPage : BaseContentPage
    {
        private readonly AuthenticationViewModel signUpViewModel;
        /// <summary>
        /// Reentrancy guard for Terms_Clicked: 1 while the terms page is being opened, so extra
        /// taps are ignored. It goes back to 0 when the page push finishes or when there is no
        /// connection.
        /// </summary>
        int _tapCount = 0;
        public SignUpPage()
        {
            InitializeComponent();
            SetScreenDesign();
            signUpViewModel = ServiceContainer.Resolve<AuthenticationViewModel>();
            BindingContext = signUpViewModel;
            signUpViewModel.ClearFields();

        }

        private void SetScreenDesign()
        {

            if (Device.OS == TargetPlatform.Android)
            {
                stackTerms.Spacing = -6;
                TermsText.FontSize = 12;
                TermsButton.FontSize = 13;
                stackMain.Padding = new Thickness(9, 2, 15, 0);
                stackMain.Spacing = 0;
                stackMain.Margin = new Thickness(3, 0, 0, -3);
                lblSmall.Margin = new Thickness(5, 0, 0, 0);
                lblSmall.FontSize = 13;
                entry.FontSize = 16;
                box.Margin = new Thickness(15, 0, 0, 0);
                sideImage.VerticalOptions = LayoutOptions.Center;
            }
        }
        async void Terms_Clicked(object sender, EventArgs e)
        {
            if (_tapCount < 1)
            {
                _tapCount = 1;

                if (!CrossConnectivity.Current.IsConnected)
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    _tapCount = 0;
                    return;
                }

                await Navigation.PushModalAsync(new WebPage(App.ServerUrl + "/api/staicpagescontent/privacy", "Privacy Policy & Terms of Use"));
                _tapCount = 0;
            }
        }
        void Mobile_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                // Setting the color to transparent instead of hiding the label keeps its space in
                // the layout, so the controls around it don't move when the entry empties.
                lblSmall.TextColor = Color.Transparent;
            }
            else
            {
                lblSmall.TextColor = Color.FromHex("#5e6580");
            }
        }
    }
}
