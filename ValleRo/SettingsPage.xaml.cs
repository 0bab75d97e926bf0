/*
 * Backs a settings screen. It binds a resolved AuthenticationViewModel, copies the profile's
 * notification, email-display and contact-display flags into paired on/off visibility flags, and
 * handles the screen's taps. Toggle taps send the opposite of the current state to the view
 * model's update methods. Link taps check connectivity first, then either show an alert or open a
 * modal page. A shared _tapCount stops the About, Contact, Privacy and Change Password handlers
 * from overlapping, and Sign Out is handed to the view model.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Plugin.Share;
using Plugin.Share.Abstractions;


namespace ValleRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BaseContentPage
    {
        /// <summary>
        /// Resolved once from ServiceContainer and also used as the BindingContext, so the XAML and
        /// these handlers read and write the same instance.
        /// </summary>
        private readonly AuthenticationViewModel authenticationViewModel;

        /// <summary>
        /// Re-entry guard shared by four link handlers: 1 while an alert or modal push is being
        /// awaited, 0 otherwise. A second tap on any of them during that time is ignored.
        /// </summary>
        private int _tapCount;

        public SettingsPage()
        {
            InitializeComponent();
            authenticationViewModel = ServiceContainer.Resolve<AuthenticationViewModel>();
            this.BindingContext = authenticationViewModel;
            // Must run after the view model is resolved, since it reads its profileViewModel to
            // set the initial switch visuals.
            SetValue();
        }

        async void Close_Icon_Tapped(object sender, EventArgs e)
        {
           await Navigation.PopModalAsync();
        }

        /// <summary>
        /// Each setting has an active and an inactive visibility flag that are set as opposites.
        /// For example, IsDisplayEmailEnabled true gives IsEmailSwitchActiveVisible true and
        /// IsEmailSwitchInActiveVisible false.
        /// </summary>
        void SetValue()
        {
            if (authenticationViewModel.profileViewModel.IsNotificationEnabled)
            {
                authenticationViewModel.IsSwitchActiveVisible = true;
                authenticationViewModel.IsSwitchInActiveVisible = false;
            }
            else
            {
                authenticationViewModel.IsSwitchActiveVisible = false;
                authenticationViewModel.IsSwitchInActiveVisible = true;
            }

            authenticationViewModel.IsEmailSwitchActiveVisible =
                authenticationViewModel.profileViewModel.IsDisplayEmailEnabled;
            authenticationViewModel.IsEmailSwitchInActiveVisible =
               !(authenticationViewModel.profileViewModel.IsDisplayEmailEnabled);

            authenticationViewModel.IsContactSwitchActiveVisible =
                authenticationViewModel.profileViewModel.IsDisplayContactEnabled;
            authenticationViewModel.IsContactSwitchInActiveVisible =
               !(authenticationViewModel.profileViewModel.IsDisplayContactEnabled);
        }

        async void AboutUs_Tapped(object sender, EventArgs e)
        {
            // Only proceeds when no guarded handler is in progress; the counter is cleared after
            // the alert or push completes on either branch.
            if (_tapCount < 1)
            {
                _tapCount = 1;
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    _tapCount = 0;
                }
                else
                {
                    await Navigation.PushModalAsync(new WebPage(App.ServerUrl + "/api/staicpagescontent/about", "About Us"));
                    _tapCount = 0;
                }
            }
        }

        async void ContactUs_Tapped(object sender, EventArgs e)
        {
            if (_tapCount < 1)
            {
                _tapCount = 1;
                if (CrossConnectivity.Current.IsConnected)
                {
                    await Navigation.PushModalAsync(new ContactUsPage());
                    _tapCount = 0;
                }
                else 
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    _tapCount = 0;
                }
            }
        }

        async void Switch_Tapped(object sender, EventArgs e)
        {
                // Requests the inverse of what the switch shows. If the active visual is shown,
                // false is sent, asking to turn notifications off.
                await authenticationViewModel.UpdateUserNotifticationSetting(!authenticationViewModel.IsSwitchActiveVisible);
        }

        async void EmailSwitch_Tapped(object sender, EventArgs e)
        {
                // Same inversion for the email-display setting, based on the email switch's active
                // flag.
                await authenticationViewModel.UpdateUserDisplayEmailSetting(!authenticationViewModel.IsEmailSwitchActiveVisible);
        }

        async void ContactSwitch_Tapped(object sender, EventArgs e)
        {
                 // Same inversion for the contact-display setting, based on the contact switch's
                 // active flag.
                 await authenticationViewModel.UpdateUserDisplayContactSetting(!authenticationViewModel.IsContactSwitchActiveVisible);
        }
       void ShareApp_Tapped(object sender, EventArgs e)
        {
            var message = new ShareMessage
            {
                Title = "Veib",
                Text = "New Experience in Social Networking, AppStore/PlayStore link under development"
            };

            var options = new ShareOptions
            {
                ChooserTitle = "Veib"
            };
            // Opens the platform share sheet with fixed text. It is not guarded by _tapCount and
            // does not check connectivity.
            CrossShare.Current.Share(message,options);
        }
        async void PrivacyPolicy_Tapped(object sender, EventArgs e)
        {
            if (_tapCount < 1)
            {
                _tapCount = 1;
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    _tapCount = 0;
                }
                else
                {
                    // The URL is built from App.ServerUrl plus a fixed path, and the second
                    // argument is the page title.
                    await Navigation.PushModalAsync(new WebPage(App.ServerUrl + "/api/staicpagescontent/privacy", "Privacy Policy & Terms of Use"));
                    _tapCount = 0;
                }
            }
        }

        async void ChangePassword_Tapped(object sender, EventArgs e)
        {
            if (_tapCount < 1)
            {

                _tapCount = 1;
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    _tapCount = 0;
                }
                else
                {
                    await Navigation.PushModalAsync(new ChangePassword());
                    _tapCount = 0;
                }

            }
        }

        void SignOut_Tapped(object sender, EventArgs e)
        {
            // Unlike the other actions, this runs without a connectivity check or tap guard.
            authenticationViewModel.SignOut();
        }
    }
}
