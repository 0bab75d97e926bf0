/*
 * Defines a list cell whose delete button records which user to remove in the ProfileViewModel and
 * shows the delete option, along with the Groups item type. Groups exposes each group's id, name
 * and image under two sets of property names that share the same storage. Only
 * IsGroupDeleteIconVisible notifies bindings when it changes.
 */
using System;
using Xamarin.Forms;

namespace ValleRo
{
    public partial class UserCellView : ViewCell
    {
        readonly ProfileViewModel profileViewModel;
        int _tapCount;

        public UserCellView()
        {
            InitializeComponent();
            profileViewModel = ServiceContainer.Resolve<ProfileViewModel>();
            BindingContext = profileViewModel;
        }

		void DeleteUser_Tapped(object sender, EventArgs e)
		{
			Button button = (Button)sender;
			// The user's id travels in the button's ClassId; a null ClassId converts to 0 and a
			// non-numeric one throws FormatException.
			profileViewModel.TappedUserToRemoveId = Convert.ToInt32(button.ClassId);
			profileViewModel.IsDeleteOptionVisible = true;
		}

        void AddToTribe_Clicked(object sender, EventArgs e)
        {
			if (_tapCount < 1)
			{
                _tapCount = 1;

                _tapCount = 0;
			}
        }
    }

    public class Groups : BaseViewModel
    {
        public string GroupName { get; set; }

        public int GroupId { get; set; }

        public string GroupMembers { get; set; }

        public bool IsSelected { get; set; }

        public string GroupIcon { get; set; }

        // Names the bulk delete in ProfileViewModel uses.
        public int id { get { return GroupId; } set { GroupId = value; } }
        public string name { get { return GroupName; } set { GroupName = value; } }
        public string image { get { return GroupIcon; } set { GroupIcon = value; } }
        public string type { get; set; }

        bool isGroupDeleteIconVisible;

        public bool IsGroupDeleteIconVisible
        {
            get
            {
                return isGroupDeleteIconVisible;
            }

            set
            {
                isGroupDeleteIconVisible = value;
                OnPropertyChanged("IsGroupDeleteIconVisible");
            }
        }
    }
}
