/*
 * A modal page showing one group's detail and members, bound to the shared ProfileViewModel that
 * also holds the tapped group's id, name, icon and type. One constructor loads the currently
 * selected group; the other takes a group id from a notification, stores it and refreshes. From
 * here the user can go back, push the update-group page, or start creating an event, which seeds
 * CreateEventViewModel with this group and replaces the app's main page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ValleRo
{
    public partial class GroupDetailPage : BaseContentPage
    {
        private readonly ProfileViewModel profileViewModel;
        private readonly CreateEventViewModel createEventViewModel;
        /// <summary>
        /// Shared by Back_Tapped and Edit_Clicked: it is 1 while a navigation either one started is
        /// pending, so one tap blocks both handlers until that navigation completes.
        /// </summary>
        private int _tapCount;
        
        public GroupDetailPage()
        {

            InitializeComponent();
            listUsers.ItemTemplate = new DataTemplate(typeof(UserCellView));
            profileViewModel = ServiceContainer.Resolve<ProfileViewModel>();
            createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
            BindingContext = profileViewModel;
            SetDefaultValues();
            profileViewModel.SelectedGroupMemberDetail();
        }
        //Created to open Group from notifications
        public GroupDetailPage(int groupId)
        {
            InitializeComponent();
            listUsers.ItemTemplate = new DataTemplate(typeof(UserCellView));
            profileViewModel = ServiceContainer.Resolve<ProfileViewModel>();
            createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
            BindingContext = profileViewModel;
            SetDefaultValues();
            // The id is stored before RefreshGroupDetail so the refresh works on the notified
            // group; SetDefaultValues above has already run, so it sees groupType as the view
            // model held it.
            profileViewModel.TappedGroupId = groupId;
            App.NotifiedGroupId = string.Empty;
            profileViewModel.RefreshGroupDetail();

        }

        private async void Back_Tapped(object sender, EventArgs e)
        {
            // The guard stays set until the navigation has finished, so a second tap cannot pop
            // a second page.
            if (_tapCount < 1)
            {
                _tapCount = 1;
                await Navigation.PopModalAsync();
                _tapCount = 0;
            }

        }
        private async void Edit_Clicked(object sender, EventArgs e)
        {
            if (_tapCount < 1)
            {
                _tapCount = 1;
                // The flag goes on the shared view model before the page is pushed, alongside the
                // "Update" argument.
                profileViewModel.isUpdateGroup = true;
                await Navigation.PushModalAsync(new CreateGroupPage("Update"));
                _tapCount = 0;
            }

        }

        private void CreateEvent_Tapped(object sender, EventArgs e)
        {
            createEventViewModel.ClearFields();
            // Both branches leave SelectedGroupList with exactly one entry for this group, but
            // only a list that already exists gets the icon and name copied in.
            if (createEventViewModel.SelectedGroupList != null)
            {
                createEventViewModel.SelectedGroupList.Clear();
                createEventViewModel.SelectedGroupList.Add(new SelectedGroup { GroupId = profileViewModel.TappedGroupId, GroupIcon = PageHelper.GetGroupImage(profileViewModel.GroupIcon), GroupName = profileViewModel.GroupName });
            }
            else
            {
                createEventViewModel.SelectedGroupList = new List<SelectedGroup>();
                createEventViewModel.SelectedGroupList.Add(new SelectedGroup { GroupId = profileViewModel.TappedGroupId });

            }
            App.IsCreateEvent = true;
            // Replacing MainPage discards this modal and the current navigation stack; the
            // assignments after it still reach the same resolved view model instance.
            Application.Current.MainPage = new NavigationPage(new MainPage(ActivePage.Create));
            createEventViewModel.TappedGroupId = profileViewModel.TappedGroupId;
            createEventViewModel.IsGroupDetailPage = true;
        }
        // implements cancel button function 
        private void Cancel_Clicked(object sender, EventArgs e)
        {
            profileViewModel.IsDeleteOptionVisible = false;

        }
        private void Camera_Clicked(object sender, EventArgs e)
        {


        }
        // makes selected user cell to  unselected
        private void ListUsersItem_Selected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                // Clearing the selection raises this event again with a null item, which the check
                // skips, so a tapped row does not stay highlighted.
                listUsers.SelectedItem = null;
            }
        }
        /// <summary>
        /// Sets the default values.
        /// </summary>
        private void SetDefaultValues()
        {
            cameraButton.IsVisible = false;
            imgNameEditIcon.IsVisible = false;
            imgGroupUsersEdit.IsVisible = false;
            // Only the "My Groups" type shows the update button; any other value, including null,
            // hides it.
            if (profileViewModel.groupType == "My Groups")
                btnUpdate.IsVisible = true;
            else
                btnUpdate.IsVisible = false;

        }
    }
}
