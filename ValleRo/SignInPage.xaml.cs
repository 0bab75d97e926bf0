/*
 * Runs the sign-in screen: the constructor binds the page to an AuthenticationViewModel taken from
 * ServiceContainer and clears its fields, and the forgot-password popup grid is shown and hidden
 * by button handlers. A social login button sets the shared socialLogin value and builds a
 * provider-specific OAuth2Authenticator with completion and error handlers attached, then a
 * presenter shows the login UI. When the flow finishes, the handlers dispatch on the same
 * socialLogin value to a provider method. That method fetches a profile through the view model and
 * calls SignUp only when the profile's Status is true. socialLogin and authenticator must both be
 * set before presentation, because dispatch reads socialLogin again when results arrive.
 */
using System;
using System.Linq;
using System.Text;
using Xamarin.Auth;
using Xamarin.Auth.Presenters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValleRo
{
    public partial class SignInPage : BaseContentPage
    {
        /// <summary>
        /// Resolved once per page instance and used both as the BindingContext and for every
        /// profile and sign-up call below.
        /// </summary>
        private readonly AuthenticationViewModel authenticationViewModel;
        public static readonly bool navigation_push_modal;
        /// <summary>
        /// Static, so it is shared by every SignInPage instance. It is written by Login_Clicked and
        /// read later by the completion and error dispatchers, so a later click changes where an
        /// earlier flow's result is routed.
        /// </summary>
        private static SocialLogin socialLogin;
        /// <summary>
        /// Replaced by a new instance on each login click, so handlers attached in Login_Clicked
        /// belong only to that click's authenticator.
        /// </summary>
        OAuth2Authenticator authenticator;
        /// <summary>
        /// The view model is resolved before being set as BindingContext, and ClearFields runs
        /// after binding so that cleared values reach the bound controls.
        /// </summary>
        public SignInPage()
        {
            InitializeComponent();
            SetScreenDesign();
            authenticationViewModel = ServiceContainer.Resolve<AuthenticationViewModel>();
            BindingContext = authenticationViewModel;
            authenticationViewModel.ClearFields();
        }
        protected override void OnAppearing()
        {
            // Hides the forgot-password popup each time the page appears, so returning to the page
            // never leaves it open.
            grdPopUp.IsVisible = false;
        }

        private void SetScreenDesign()
        {
            // Only Android gets the extra 10-unit top margin on the password field; other
            // platforms keep the margin defined in XAML.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    txtPassword.Margin = new Thickness(0, 10, 0, 0);
                    break;
            }
        }

        #region Events

        private void Login_Clicked(object sender, EventArgs e)
        {
            // Only an ExtendedButton carries a SocialLogin value; clicks from any other sender do
            // nothing.
            if (sender is ExtendedButton extButton)
            {
                // The order matters: socialLogin must be set before Initialize_Autheticator, which
                // picks the provider from it, and handlers must be attached before
                // PresentUILoginScreen starts the flow.
                socialLogin = extButton.SocialLogin;
                Initialize_Autheticator();
                authenticator.Completed += Authentication_Complete;
                authenticator.Error += Authentication_Error;
                PresentUILoginScreen();
            }
        }

        private void ClosePopUp_Clicked(object sender, EventArgs e)
        {
            // Clearing the email on close means reopening the popup starts empty.
            authenticationViewModel.ForgotPasswordEmail = string.Empty;
            grdPopUp.IsVisible = false;
        }

        private void ForgotPassword_Clicked(object sender, EventArgs e)
        {
            grdPopUp.IsVisible = true;
        }

        #endregion

        #region OAuth2

        void Initialize_Autheticator()
        {
            // Any value other than Google or Meetup, including Facebook, falls to the Facebook
            // authenticator.
            switch (socialLogin)
            {
                case SocialLogin.Google:
                    InitializeGoogleAuthenticator();
                    break;
                case SocialLogin.Meetup:
                    InitializeMeetupAuthenticator();
                    break;
                default:
                    InitializeFacebookAuthenticator();
                    break;
            }
        }

        void InitializeMeetupAuthenticator()
        {
            var clientId = "YOUR_MEETUP_CLIENT_ID";
            var clientSecret = "YOUR_MEETUP_CLIENT_SECRET";
            var scope = string.Empty;
            var authorizeUrl = new Uri("https://secure.meetup.com/oauth2/authorize");
            var accessTokenUrl = new Uri("https://secure.meetup.com/oauth2/access");
            var redirectUrl = new Uri("xamarin-auth://localhost/oauth2redirectpath");
            // This overload takes a client secret and an access-token URL, so the code returned to
            // the redirect URL is exchanged at the access endpoint. The scope is empty and no
            // username callback is given.
            authenticator = new OAuth2Authenticator(
                    clientId, clientSecret,
                    scope,
                    authorizeUrl,
                    redirectUrl,
                    accessTokenUrl,
                    null,
                    true)
            { AllowCancel = true };
        }

        void InitializeFacebookAuthenticator()
        {
            // This overload has no client secret and no access-token URL. The empty string is the
            // scope, followed by the authorize and redirect URIs.
            authenticator = new OAuth2Authenticator(
                                                    "YOUR_FACEBOOK_APP_ID",
                                                    string.Empty,
                                                    new Uri("https://www.facebook.com/v2.9/dialog/oauth"),
                                                    new Uri("fbyour-facebook-app-id://authorize"),
                                                    null, true)
            { AllowCancel = true };
        }

        void InitializeGoogleAuthenticator()
        {
            // Computed by an immediately invoked lambda. iOS gets the iOS client id and every
            // other platform gets the Android one, so the initial string is always overwritten.
            var clientId = new Func<string>(() =>
            {
                string gclientId = "oops something is wrong!";
                switch (Device.OS)
                {
                    case TargetPlatform.iOS:
                        gclientId = "YOUR_GOOGLE_IOS_CLIENT_ID.apps.googleusercontent.com";
                        break;
                    default:
                        gclientId = "YOUR_GOOGLE_ANDROID_CLIENT_ID.apps.googleusercontent.com";
                        break;
                }
                return gclientId;
            }).Invoke();
            // Space-separated scopes requesting profile, email and login access, as OAuth2 expects
            // in a single scope value.
            var scope = "https://www.googleapis.com/auth/userinfo.profile https://www.googleapis.com/auth/userinfo.email https://www.googleapis.com/auth/plus.login";
            var authorizeUrl = new Uri("https://accounts.google.com/o/oauth2/auth");
            var redirectUrl = new Func<Uri>(() =>
            {
                // Paired with the client id choice above: iOS uses the iOS redirect scheme and
                // every other platform uses the Android one, so the id and redirect always match
                // the same platform.
                string redirect = null; switch (Device.OS)
                {
                    case TargetPlatform.iOS:
                        redirect = "com.googleusercontent.apps.your-google-ios-client-id:/oauth2redirect";
                        break;
                    default:
                        redirect = "com.googleusercontent.apps.your-google-android-client-id:/oauth2redirect";
                        break;
                }
                return new Uri(redirect);
            })
                    .Invoke();
            var accessTokenUrl = new Uri("https://www.googleapis.com/oauth2/v4/token");
            // Named arguments make clear that no secret is sent, and isUsingNativeUI selects the
            // platform browser instead of an embedded web view.
            authenticator = new OAuth2Authenticator(
                     clientId: clientId,
                     clientSecret: null,
                     scope: scope,
                     authorizeUrl: authorizeUrl,
                     redirectUrl: redirectUrl,
                     accessTokenUrl: accessTokenUrl,
                     getUsernameAsync: null,
                     isUsingNativeUI: true)
            { AllowCancel = true };
        }


        void Authentication_Complete(object sender, AuthenticatorCompletedEventArgs e)
        {
            // Reads the static socialLogin as it is now, not as it was when the authenticator was
            // created; the default again routes to Facebook.
            switch (socialLogin)
            {
                case SocialLogin.Google:
                    Google_Authentication_Complete(sender, e);
                    break;
                case SocialLogin.Meetup:
                    Meetup_Authentication_Complete(sender, e);
                    break;
                default:
                    Facebook_Authentication_Complete(sender, e);
                    break;
            }
        }

        void Authentication_Error(object sender, AuthenticatorErrorEventArgs e)
        {
            switch (socialLogin)
            {
                case SocialLogin.Google:
                    Google_Authentication_Error(sender, e);
                    break;
                case SocialLogin.Meetup:
                    Meetup_Authentication_Error(sender, e);
                    break;
                default:
                    Facebook_Authentication_Error(sender, e);
                    break;
            }
        }

        private async void Meetup_Authentication_Complete(object sender, AuthenticatorCompletedEventArgs e)
        {
            // An account with properties is required; otherwise an alert is shown and nothing is
            // stored.
            if (e.Account != null && e.Account.Properties != null)
            {
                // Both tokens are stored before the member lookup, which is called without
                // arguments and so presumably reads them from Settings. Indexing Properties by a
                // key the response lacks (for example no refresh_token) throws instead of storing
                // null.
                Settings.AccessToken = e.Account.Properties["access_token"];
                Settings.RefreshToken = e.Account.Properties["refresh_token"];
                // SignUp runs only when a result comes back with Status true; a null result or a
                // false Status ends the flow silently.
                var memberResult = await authenticationViewModel.GetMeetupMember();
                if (memberResult != null && memberResult.Status)
                {
                    await authenticationViewModel.SignUp(SocialLogin.Meetup);
                }
            }
            else
            {
                StringBuilder messageText = new StringBuilder();
                messageText.Append("Not authenticated ").AppendLine("Account.Properties does not exist");
                await DisplayAlert("Authentication Results", messageText.ToString(), "OK");
                return;
            }
        }

        private void Meetup_Authentication_Error(object sender, AuthenticatorErrorEventArgs e)
        {
            var messageText = new StringBuilder();
            // The message is lowercased so the match against "permissions+error" ignores case;
            // only other messages are appended to the builder.
            if (!e.Message.ToLower().Contains("permissions+error"))
            {
                messageText.AppendLine(string.Format("{0}", e.Message));
            }
        }

        private async void Google_Authentication_Complete(object sender, AuthenticatorCompletedEventArgs e)
        {
            if (e.Account != null && e.Account.Properties != null)
            {
                // The same token handling as Meetup: the tokens are stored in Settings before
                // GetGoogleProfile, which takes no arguments.
                Settings.AccessToken = e.Account.Properties["access_token"];
                Settings.RefreshToken = e.Account.Properties["refresh_token"];
                var googleProfile = await authenticationViewModel.GetGoogleProfile();
                if (googleProfile != null && googleProfile.Status)
                {
                    await authenticationViewModel.SignUp(SocialLogin.Google);
                }
            }
            else
            {
                StringBuilder messageText = new StringBuilder();
                messageText.Append("Not authenticated ").AppendLine("Account.Properties does not exist");
                await DisplayAlert("Authentication Results", messageText.ToString(), "OK");
                return;
            }
        }

        private void Google_Authentication_Error(object sender, AuthenticatorErrorEventArgs e)
        {
            var messageText = new StringBuilder();
            if (!e.Message.ToLower().Contains("permissions+error"))
            {
                messageText.AppendLine(string.Format("{0}", e.Message));
            }
        }

        private async void Facebook_Authentication_Complete(object sender, AuthenticatorCompletedEventArgs e)
        {
            // Unlike Google and Meetup, no tokens are written to Settings here; the whole Account
            // is passed to GetFacebookProfile instead.
            if (e.Account != null && e.Account.Properties != null)
            {
                // Any exception from the profile fetch or SignUp is caught and discarded, so the
                // user sees no alert in that case.
                try
                {
                    var facebookProfile = await authenticationViewModel.GetFacebookProfile(e.Account);
                    if (facebookProfile != null && facebookProfile.Status)
                    {
                        await authenticationViewModel.SignUp(SocialLogin.Facebook);
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                StringBuilder messageText = new StringBuilder();
                messageText.Append("Not authenticated ").AppendLine("Account.Properties does not exist");
                await DisplayAlert("Authentication Results", messageText.ToString(), "OK");
                return;
            }
        }

        private void Facebook_Authentication_Error(object sender, AuthenticatorErrorEventArgs e)
        {
            var messageText = new StringBuilder();
            if (!e.Message.ToLower().Contains("permissions+error"))
            {
                messageText.AppendLine(string.Format("{0}", e.Message));
            }
        }

        void PresentUILoginScreen()
        {
            // Stores the current authenticator in the shared AuthenticationState before
            // presenting, so code outside this page can reach the same instance that carries the
            // attached handlers.
            AuthenticationState.Authenticator = authenticator;
            var presenter = new OAuthLoginPresenter();
            presenter.Login(authenticator);
        }
        #endregion OAuth2

    }
}
