/*
 * Code-behind for the start screen. It resolves the authentication and create-event view models
 * from the service container and binds the page to the authentication one. Each time the page
 * appears, it either auto-logs in or first fetches the AWS details, depending on whether
 * App.AWSCurrentDetails is set. The sign-up and sign-in buttons navigate only when those details
 * exist and otherwise show a restart alert. Both buttons share one tap guard.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValleRo.CommunicationHelpers;

namespace ValleRo
{
    public partial class StartPage : BaseContentPage
    {
        private readonly AuthenticationViewModel authenticationViewModel;
        private readonly CreateEventViewModel createEventViewModel;
        /// <summary>
        /// Shared by both click handlers: it is set to 1 while a navigation or alert is awaited, so
        /// further taps on either button are ignored until it is reset to 0.
        /// </summary>
        private int _tapCount = 0;
        private string eventId;
        public string EventId
        {
            get { return eventId; }
            set
            {
                this.eventId = value;
                // The setter also copies the id into App.EventFromCalendarId, which makes it
                // visible beyond this page.
                App.EventFromCalendarId = value;
            }
        }

        public StartPage() : base()
        {
            InitializeComponent();
            authenticationViewModel = ServiceContainer.Resolve<AuthenticationViewModel>();
            createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
            BindingContext = authenticationViewModel;
        }

        protected override void OnAppearing()
        {
            // Auto-login needs the AWS details, so they are fetched when they are not present yet.
            if (App.AWSCurrentDetails != null)
                authenticationViewModel.AutoLogin();
            else
                authenticationViewModel.GetAWSDetails();
        }

        async void SignUp_Clicked(object sender, EventArgs e)
        {
            if (_tapCount < 1)
            {
                _tapCount = 1;
                if (App.AWSCurrentDetails != null)
                {
                    createEventViewModel.ClearFields();

                    await Navigation.PushAsync(new SignUpOptionsPage(), true);
                    _tapCount = 0;
                }
                else
                {
                    await App.Instance.Alert("An error occurred while syncing!, Please restart the App and try again.", "Alert", "OK");
                    _tapCount = 0;
                }
            }
        }

        async void SignIn_Clicked(object sender, EventArgs e)
        {
            if (_tapCount < 1)
            {
                _tapCount = 1;
                if (App.AWSCurrentDetails != null)
                {
                    // Only the sign-in path sets this flag before pushing; the sign-up path leaves
                    // it unchanged.
                    App.IsPagePush = true;
                    await Navigation.PushAsync(new SignInPage(), true);
                    _tapCount = 0;
                }
                else
                {
                    await App.Instance.Alert("An error occurred while syncing!, Please restart the App and try again.", "Alert", "OK");
                    _tapCount = 0;
                }
            }
        }
    }
}
