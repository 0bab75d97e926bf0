/*
 * Offers the sign-up choices: social sign-in with Google, Meetup or Facebook through Xamarin.Auth
 * OAuth2, sign-up by email on a modal page, or going back. A social tap stores the provider in a
 * static field, builds a new authenticator for it, attaches the completion and error handlers,
 * then hands it to the login presenter. The Completed and Error events are routed by switching on
 * that same stored provider, with Facebook as the fallback for any other value. On success the
 * tokens go into Settings, the view model fetches the profile, and sign-up runs only when that
 * fetch returns a non-null response with Status true.
 */
using Xamarin.Auth.Presenters;
using Xamarin.Auth;
using Plugin.Settings;
using System;
using Xamarin.Forms;
using System.Linq;

namespace ValleRo
{
    public partial class SignUpOptionsPage : BaseContentPage
    {
        /// <summary>
        /// Resolved from ServiceContainer in the constructor and also used as the BindingContext;
        /// every profile fetch and sign-up call in this page goes through it.
        /// </summary>
        private readonly AuthenticationViewModel authenticationViewModel;
        public static readonly bool navigation_push_modal;
        /// <summary>
        /// Static, so one value is shared by every instance of this page; it is set in SignUp_Click
        /// and read again when the authenticator's events fire.
        /// </summary>
        static SocialLogin socialLogin;
        /// <summary>
        /// Replaced on each social tap, so the handlers are attached only to the newest
        /// authenticator.
        /// </summary>
        OAuth2Authenticator authenticator;
        /// <summary>
        /// Guard for the email button: 0 means idle, 1 means a modal push is in progress.
        /// </summary>
        int _tapCount = 0;

        public SignUpOptionsPage()
        {
            InitializeComponent();
            authenticationViewModel = ServiceContainer.Resolve<AuthenticationViewModel>();
            BindingContext = authenticationViewModel;
        }

        private void SignUp_Click(object sender, EventArgs e)
        {
            // Only an ExtendedButton carries a SocialLogin value; a tap from any other sender does
            // nothing.
            var eb = sender as ExtendedButton;
            if (eb != null)
            {
                socialLogin = eb.SocialLogin;
                // The authenticator must exist before the events are subscribed and before
                // presenting, because both steps use the current value of the field.
                Initialize_Autheticator();
                authenticator.Completed += Authentication_Complete;
                authenticator.Error += Authentication_Error;
                PresentUILoginScreen();
            }
        }

        private void Cancel_Clicked(object sender, EventArgs e)
        {
			// Returns to the previous page on the navigation stack; the task is not awaited, so
			// the handler returns at once.
			Navigation.PopAsync();
		}

        private async void SignUpWithEmail_Clicked(object sender, EventArgs e)
        {
            // A second tap while the push is awaited sees 1 and is ignored; the reset after the
            // await lets the button work again once the push finishes.
            if (_tapCount < 1)
            {
                _tapCount = 1;
                await Navigation.PushModalAsync(new SignUpPage());
                _tapCount = 0;
            }
        }

        void Initialize_Autheticator()
        {
            // Facebook shares its branch with default, so any value other than Google or Meetup
            // builds the Facebook authenticator.
            switch (socialLogin)
            {
                case SocialLogin.Google:
                    InitializeGoogleAuthenticator();
                    break;
                case SocialLogin.Meetup:
                    InitializeMeetupAuthenticator();
                    break;
                case SocialLogin.Facebook:
                default:
                    InitializeFacebookAuthenticator();
                    break;
            }
        }

        void InitializeMeetupAuthenticator()
        {
            string clientId = "YOUR_MEETUP_CLIENT_ID";
            string clientSecret = "YOUR_MEETUP_CLIENT_SECRET";
            string scope = "";

            var authorizationUrl = new Uri("https://secure.meetup.com/oauth2/authorize");
            var accessTokenUrl = new Uri("https://secure.meetup.com/oauth2/access");

            // Positional arguments give client id, secret, empty scope, authorize URL, redirect
            // URL and token URL, with no username lookup and the native UI enabled; AllowCancel
            // lets the user back out of the login.
            authenticator = new OAuth2Authenticator(
                clientId,
                clientSecret,
                scope,
                authorizationUrl,
                new Uri("xamarin-auth://localhost/oauth2redirectpath"),
                accessTokenUrl,
                null,
                true)
            {
                AllowCancel = true
            };
        }

        void InitializeFacebookAuthenticator()
        {
            // Uses the named-argument overload with no client secret and no access-token URL.
            authenticator =
             new OAuth2Authenticator(
                clientId: "YOUR_FACEBOOK_APP_ID",
                scope: "",
                authorizeUrl: new Uri("https://www.facebook.com/v2.9/dialog/oauth"),
                redirectUrl: new Uri("fbyour-facebook-app-id://authorize"),
                getUsernameAsync: null,
                isUsingNativeUI: true)
            {
                AllowCancel = true
            };
        }

        void InitializeGoogleAuthenticator()
        {
            string clientId = null;

            // iOS gets the iOS client id; every other platform, Android included, gets the second
            // id.
            switch (Device.OS)
            {
                case TargetPlatform.iOS:
                    clientId = "YOUR_IOS_GOOGLE_CLIENT_ID.apps.googleusercontent.com";
                    break;
                default:
                    clientId = "YOUR_ANDROID_GOOGLE_CLIENT_ID.apps.googleusercontent.com";
                    break;
            }

            const string scope = "https://www.googleapis.com/auth/userinfo.profile https://www.googleapis.com/auth/userinfo.email https://www.googleapis.com/auth/plus.login";

            var authorizationUrl = new Uri("https://accounts.google.com/o/oauth2/auth");
            var accessTokenUrl = new Uri("https://www.googleapis.com/oauth2/v4/token");

            // No client secret is passed; the code is exchanged at accessTokenUrl.
            authenticator = new OAuth2Authenticator(
                clientId: clientId,
                clientSecret: null,
                scope: scope,
                authorizeUrl: authorizationUrl,
                redirectUrl: new Func<Uri>(() =>
               {
                   string uri = null;
                   // The redirect URL comes from an immediately invoked lambda that splits on
                   // Device.OS the same way as the client id, so the id and the redirect scheme
                   // always come from the same platform branch.
                   switch (Device.OS)
                   {
                       case TargetPlatform.iOS:
                           uri = "com.googleusercontent.apps.your-ios-google-client-id:/oauth2redirect";
                           break;
                       default:
                           uri = "com.googleusercontent.apps.your-android-google-client-id:/oauth2redirect";
                           break;
                   }
                   return new Uri(uri);
               }).Invoke(),
                accessTokenUrl: accessTokenUrl,
                getUsernameAsync: null,
                isUsingNativeUI: true)
            {
                AllowCancel = true
            };
        }

        void Authentication_Complete(object sender, AuthenticatorCompletedEventArgs e)
        {
            // Same switch shape as Initialize_Autheticator, so completion goes to the handler for
            // the provider chosen at tap time.
            switch (socialLogin)
            {
                case SocialLogin.Google:
                    Google_Authentication_Complete(sender, e);
                    break;
                case SocialLogin.Meetup:
                    Meetup_Authentication_Complete(sender, e);
                    break;
                case SocialLogin.Facebook:
                default:
                    Facebook_Authentication_Complete(sender, e);
                    break;
            }
        }

        void Authentication_Error(object sender, AuthenticatorErrorEventArgs e)
        {
            // Mirrors the completion routing; an unknown provider falls through to the Facebook
            // error handler.
            switch (socialLogin)
            {
                case SocialLogin.Google:
                    Google_Authentication_Error(sender, e);
                    break;
                case SocialLogin.Meetup:
                    Meetup_Authentication_Error(sender, e);
                    break;
                case SocialLogin.Facebook:
                default:
                    Facebook_Authentication_Error(sender, e);
                    break;
            }
        }

        async void Meetup_Authentication_Complete(object sender, AuthenticatorCompletedEventArgs e)
        {
            // A null Account or null Properties skips the token handling and ends in the alert.
            if (e.Account != null && e.Account.Properties != null)
            {
                // Both tokens are written to Settings before GetMeetupMember is awaited.
                Settings.AccessToken = e.Account.Properties["access_token"];
                Settings.RefreshToken = e.Account.Properties["refresh_token"];

                var objResponse = await authenticationViewModel.GetMeetupMember();
                // Sign-up runs only when the response is non-null and Status is true; otherwise
                // the method ends without any message.
                if (objResponse != null && objResponse.Status)
                {
                    await authenticationViewModel.SignUp(SocialLogin.Meetup);
                }
            }
            else
            {
                // The alert body is "Not authenticated " followed by the second phrase and a line
                // break.
                System.Text.StringBuilder messageText = new System.Text.StringBuilder();
                messageText.Append("Not authenticated ").AppendLine("Account.Properties does not exist");
                await DisplayAlert("Authentication Results", messageText.ToString(),
                                          "OK");
            }
        }

        void Meetup_Authentication_Error(object sender, AuthenticatorErrorEventArgs e)
        {

            System.Text.StringBuilder messageText = new System.Text.StringBuilder();
            // ToLower makes the check ignore case, so any message containing "permissions+error"
            // is skipped and only other messages are appended.
            if (!e.Message.ToLower().Contains("permissions+error"))
            {
                messageText.AppendLine(string.Format("{0}", e.Message));
            }
        }

        async void Google_Authentication_Complete(object sender, AuthenticatorCompletedEventArgs e)
        {
            if (e.Account != null && e.Account.Properties != null)
            {
                // Same ordering as the Meetup path: tokens are stored before GetGoogleProfile is
                // awaited.
                Settings.AccessToken = e.Account.Properties["access_token"];
                Settings.RefreshToken = e.Account.Properties["refresh_token"];

                var objResponse = await authenticationViewModel.GetGoogleProfile();
                // Sign-up with SocialLogin.Google runs only for a non-null response whose Status
                // is true.
                if (objResponse != null && objResponse.Status)
                {
                    await authenticationViewModel.SignUp(SocialLogin.Google);
                }
            }
            else
            {
                System.Text.StringBuilder messageText = new System.Text.StringBuilder();
                messageText.Append("Not authenticated ").AppendLine("Account.Properties does not exist");
                await DisplayAlert("Authentication Results", messageText.ToString(),
                                          "OK");
            }
        }

        void Google_Authentication_Error(object sender, AuthenticatorErrorEventArgs e)
        {

            System.Text.StringBuilder messageText = new System.Text.StringBuilder();
            // Same case-insensitive filter as the Meetup error handler.
            if (!e.Message.ToLower().Contains("permissions+error"))
            {
                messageText.AppendLine(string.Format("{0}", e.Message));
            }
        }

        async void Facebook_Authentication_Complete(object sender, AuthenticatorCompletedEventArgs e)
        {
            // Holds any exception from the profile fetch or sign-up so that the alert is awaited
            // after the try block rather than inside the catch.
            Exception dialogException = null;
            if (e.Account != null && e.Account.Properties != null)
            {
                // These reads sit outside the try below. Facebook's token comes in the redirect
                // itself, with no refresh token, so that key is read only when it is present
                // (a missing key would throw here, outside the try).
                Settings.AccessToken = e.Account.Properties["access_token"];
                Settings.RefreshToken = e.Account.Properties.ContainsKey("refresh_token") ? e.Account.Properties["refresh_token"] : string.Empty;

                try
                {
                    // Unlike the Google and Meetup paths, the Account itself is passed to the view
                    // model.
                    var objResponse = await authenticationViewModel.GetFacebookProfile(e.Account);
                    if (objResponse != null && objResponse.Status)
                    {
                        await authenticationViewModel.SignUp(SocialLogin.Facebook);
                    }
                }
                catch (Exception ex)
                {
                    dialogException = ex;
                }

                if (dialogException != null)
                {
                    // Every caught failure gets the same generic alert; the exception's own
                    // message is not shown.
                    await DisplayAlert("Alert", "Cannot fetch the data now. Please try again after some time", "OK");
				}
            }
            else
            {
                System.Text.StringBuilder messageText = new System.Text.StringBuilder();
                messageText.Append("Not authenticated ").AppendLine("Account.Properties does not exist");
                await DisplayAlert("Authentication Results", messageText.ToString(),
                                          "OK");
            }
        }

        void Facebook_Authentication_Error(object sender, AuthenticatorErrorEventArgs e)
        {

            System.Text.StringBuilder messageText = new System.Text.StringBuilder();
            // Same case-insensitive filter as the other error handlers.
            if (!e.Message.ToLower().Contains("permissions+error"))
            {
                messageText.AppendLine(string.Format("{0}", e.Message));
            }
        }

        void PresentUILoginScreen()
        {
            // The static AuthenticationState.Authenticator is set to the current authenticator
            // before the presenter starts the login.
            AuthenticationState.Authenticator = authenticator;

            var presenter = new OAuthLoginPresenter();
            presenter.Login(authenticator);
        }

    }
}
