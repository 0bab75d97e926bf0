/*
 * Keeps app-wide state in static properties that pages share (screen size, save and event flags,
 * locations, image data, server address) and sets up the app. The constructor loads the XAML,
 * registers services, then roots navigation at StartPage. Incoming app links are parsed for an
 * event id, which is stored before the navigation stack is rebuilt. Instance helpers wrap MainPage
 * dialogs and recase text, reached through the static Instance property.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NSServiceManager;


namespace ValleRo
{
    public partial class App : Application
    {
        public static string UserTabSelected { get; set; }

        //Check to Version
        public static string iOSAppVersion { get; set; }
        public static string AndroidAppVersion { get; set; }

        //Navgation
        public static INavigation Navigation { get; set; }

        //ScreenSize
        public static double ScreenHeight { get; set; }

        public static double ScreenWidth { get; set; }

        //Manual Check
        public static bool IsPagePush { get; set; }

        //Check On Save Button Tapped
        public static bool IsSaveTapped { get; set; }
        public static bool IsSetFreeTime { get; set; }
        public static bool IsCreateEvent { get; set; }

        //Search Result Pass
        public static string UserLocation { get; set; }
        public static string EventLocation { get; set; }

        //Help
        public static ActivePage CurrentActivePageName { get; set; }

        //Check for User OR Group
        public static string UserPageType { get; set; }

        //Check For Text
        public static string OTPScreenText { get; set; }

        //Profile Image Stream
        public static Stream ImageStream { get; set; }

        //Image ByteStream
        public static byte[] ImageByteStream { get; set; }
        /// <summary>
        /// Set from the path of an incoming app link in OnAppLinkRequestReceived.
        /// </summary>
        public static string EventFromCalendarId { get; set; }
        public static string NotifiedGroupId { get; set; }
        //Save AWS ip
        public static AwsDetail AWSCurrentDetails { get; set; }
        //The app's own server
        public static string ServerUrl { get; set; } = "https://app.example";

        /// <summary>
        /// Casts Application.Current, so it only yields this app once the constructor has run.
        /// </summary>
        public static App Instance => (App)Current;

        //Notification
        public static string NotificationTitle { get; set; }

        //Constructor 
        public App()
        {
            InitializeComponent();
            // Runs before MainPage is set, so the registrations exist by the time StartPage is
            // built.
            ServiceRegistrar.Startup();

            MainPage = new NavigationPage(new StartPage());
        }

        #region OverRide Methods

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }

        //Check When APP Closed Or Back by External link
        protected override async void OnAppLinkRequestReceived(Uri uri)
        {
            // Android links are matched by the http scheme and iOS links by the app's custom
            // scheme; the comparison lowercases the URI first.
            string prefix = Device.OS == TargetPlatform.Android ? "http://" : "veibapp://";
            if (uri.ToString().ToLowerInvariant().StartsWith(prefix, StringComparison.Ordinal))
            {
                // The scheme is stripped and the rest split on slashes, so segment positions
                // differ by platform.
                var segments = uri.ToString().Replace(prefix, string.Empty).Trim().Split('/');
                // A link without the event id segment opens nothing.
                if (segments.Length <= (Device.OS == TargetPlatform.Android ? 2 : 1))
                    return;
                string eventId = Device.OS == TargetPlatform.Android ? segments[2] : segments[1];
                StartPage s = new StartPage();
                App.EventFromCalendarId = eventId;

                if (s != null)
                {
                    App.EventFromCalendarId = eventId;
                    // Replaces the whole navigation stack with a fresh StartPage; the id stays in
                    // the static property.
                    Current.MainPage = new NavigationPage(new StartPage());

                }

                // Only reached when the scheme matches and an id segment exists.
                base.OnAppLinkRequestReceived(uri);
            }
        }
        #endregion Methods

        #region Custom Methods
        public async System.Threading.Tasks.Task Alert(string title, string message, string closeButton)
        {

            await MainPage.DisplayAlert(message, title, closeButton);
        }
        public async System.Threading.Tasks.Task<bool> ConfirmAlert(string title, string message, string okButton, string closeButton)
        {

            return await MainPage.DisplayAlert(message, title, okButton, closeButton);


        }
        public async System.Threading.Tasks.Task<bool> ActionAlert(string title, string message, string okButton)
        {
            // Shows a single-button alert and returns true after it is dismissed, whatever the
            // user does.
            await MainPage.DisplayAlert(title, message, okButton);
            return true;
        }
        #endregion Custom Method
        public async System.Threading.Tasks.Task<string> DisplayActionSheet(string title, string cancelButton, string destructionButton, string camera, string gallery)
        {
            // Returns the text of the button the user picked from the action sheet.
            return await MainPage.DisplayActionSheet(title, cancelButton, destructionButton, camera, gallery);
        }
        #region Change Text Format Method
        public string ToPascalCase(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }

            // Capitalises only the first character and lowercases the rest, so "hELLO wORLD"
            // becomes "Hello world"; null or empty input gives an empty string.
            return s.Substring(0, 1).ToUpperInvariant() + s.Substring(1).ToLowerInvariant();
        }
        #endregion
    }
}
