using System.ComponentModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ValleRo
{
    /// <summary>
    /// Base of the view models and of some bound models (UserInfo, InterestActivity, Groups), so the
    /// ctor stays trivial and the view-only members are kept out of JSON.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        bool isLoading;
        /// <summary>
        /// Bound by the loader overlays.
        /// </summary>
        [JsonIgnore]
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                if (isLoading == value)
                    return;
                isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Double-tap guard shared by pages and view models.
        /// </summary>
        [JsonIgnore]
        public int TapCount { get; set; }

        /// <summary>
        /// Nothing assigns a navigation to the view models, so this is the app's current one.
        /// </summary>
        [JsonIgnore]
        public INavigation Navigation
        {
            get
            {
                if (Application.Current == null || Application.Current.MainPage == null)
                    return null;
                return Application.Current.MainPage.Navigation;
            }
        }

        /// <summary>
        /// Fetches the app token and stores it in SessionManager.AccessToken (empty on failure).
        /// </summary>
        public Task<Token> GetAccessToken()
        {
            return new MainServices().GetToken();
        }
    }
}
