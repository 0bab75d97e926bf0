using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ValleRo
{
    // The members the other pieces use and none declares.
    public partial class ProfileViewModel : BaseViewModel
    {
        bool eventFirstTime = true;
        int eventCount;
        int DeleteCount;
        List<IndividualGrp> IndividualGroupDetails = new List<IndividualGrp>();
        ObservableCollection<Help> activitiesMenus = new ObservableCollection<Help>();

        string userInterests;
        public string UserInterests
        {
            get { return userInterests; }
            set { userInterests = value; OnPropertyChanged("UserInterests"); }
        }

        string userMessage;
        /// <summary>The on-page message of a list load; empty hides it.</summary>
        public string UserMessage
        {
            get { return userMessage; }
            set { userMessage = value; OnPropertyChanged("UserMessage"); }
        }

        string userMessageImage;
        public string UserMessageImage
        {
            get { return userMessageImage; }
            set { userMessageImage = value; OnPropertyChanged("UserMessageImage"); }
        }

        void SetUserMessage(string message, string image)
        {
            UserMessage = message;
            UserMessageImage = image;
        }

        string userName, userLocation;
        public string UserName { get { return userName; } set { userName = value; OnPropertyChanged("UserName"); } }
        public string UserLocation { get { return userLocation; } set { userLocation = value; OnPropertyChanged("UserLocation"); } }

        void SetUser(string image, string firstname, string lastname, string city, string state, string country, int? smartBuddies)
        {
            userImage = image;
            UserName = firstname + " " + lastname;
            UserLocation = string.Join(", ", new[] { city, state, country }.Where(part => !string.IsNullOrEmpty(part)));
        }
    }
}
