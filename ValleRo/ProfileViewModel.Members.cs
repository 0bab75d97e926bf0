using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ValleRo
{
    // The members the other partial files use and none declares.
    public partial class ProfileViewModel : BaseViewModel
    {
        bool eventFirstTime = true;
        int eventCount;
        int DeleteCount;
        List<IndividualGrp> IndividualGroupDetails = new List<IndividualGrp>();
        ObservableCollection<Help> activitiesMenus = new ObservableCollection<Help>();

        string UserInterests { get; set; }

        // No view shows the message the other partial files set.
        void SetUserMessage(string message, string image)
        {
        }

        // Of the user the other partial files set, only the image is read again (by the profile's save).
        void SetUser(string image, string firstname, string lastname, string city, string state, string country, int? smartBuddies)
        {
            userImage = image;
        }
    }
}
