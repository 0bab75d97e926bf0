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

        string UserInterests { get; set; }

        // The message and the user these pieces set; no view shows them.
        string UserMessage { get; set; }
        string UserMessageImage { get; set; }
        string UserName { get; set; }
        string UserLocation { get; set; }

        void SetUserMessage(string message, string image)
        {
            UserMessage = message;
            UserMessageImage = image;
        }

        void SetUser(string image, string firstname, string lastname, string city, string state, string country, int? smartBuddies)
        {
            userImage = image;
            UserName = firstname + " " + lastname;
            UserLocation = string.Join(", ", new[] { city, state, country }.Where(part => !string.IsNullOrEmpty(part)));
        }
    }
}
