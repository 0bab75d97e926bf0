/*
 * Lets the user pick tribes to add a given user to, with the shared ProfileViewModel as binding
 * context and data source. The constructor registers the user and resets the view model's tribe
 * paging and lists before loading tribes. Tapping a tribe row toggles its check images and its id
 * in selectedTribes, and Add Member passes that selection with the user id to AddMemberToTribe.
 * All handlers share _tapCount as a busy flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValleRo
{
    public partial class AddToTribePage : BaseContentPage
    {
        readonly ProfileViewModel profileViewModel;
        int selectedUser_Id;
        /// <summary>
        /// Set to 1 while a handler runs and back to 0 after, so a tap arriving during an awaited
        /// push, pop or call is dropped rather than run twice.
        /// </summary>
        int _tapCount = 0;
        List<SelectedGroup> selectedList = new List<SelectedGroup>();

        /// <summary>
        /// Holds ids only: each entry is a Tribe with just attendeegroup_id set, kept unique by the
        /// toggle in Tribe_Tapped.
        /// </summary>
        List<Tribe> selectedTribes = new List<Tribe>();
        int pageNo = 1;
        public AddToTribePage(int user_id)
        {
            InitializeComponent();
            profileViewModel = ServiceContainer.Resolve<ProfileViewModel>();
            BindingContext = profileViewModel;

            if (Device.OS == TargetPlatform.Android)
            {
                stackMain.Padding = new Thickness(9, 2, 15, 0);
                stackMain.Spacing = 0;
                stackMain.Margin = new Thickness(0, 0, 0, -3);
            }

            selectedUser_Id = user_id;
            profileViewModel.SelectedUsersList.Add(new UserInfo() { UserId = selectedUser_Id });
        
            // Paging restarts at 1 and both lists are emptied so tribes from an earlier visit are
            // not shown twice when LoadTribes fills them.
            profileViewModel.pageNoTribe = 1;
            profileViewModel.TribesList.Clear();
            profileViewModel.tempTribeList.Clear();
            profileViewModel.LoadTribes();
        }

        async void Cross_Icon_Tapped(object sender, EventArgs e)
        {
            if (_tapCount < 1)
            {
                _tapCount = 1;
                await Navigation.PopModalAsync();
                _tapCount = 0;
            }
        }

        async void Cancel_Tapped(object sender, EventArgs e)
        {
            if (_tapCount < 1)
            {
                _tapCount = 1;
                await Navigation.PopModalAsync();
                _tapCount = 0;
            }
        }


        async void CreateTribe_Tapped(object sender, EventArgs e)
        {
            if (_tapCount < 1)
            {
                _tapCount = 1;
                // Built first: its "Create" set-up empties SelectedUsersList, and the user being added must stay.
                var addTribePage = new AddTribePage("Create");
                // First needs the user to appear in ListSuggestedUsers; the name is copied so the
                // new tribe page can show it.
                profileViewModel.SelectedUsersList.Add(new UserInfo() { UserId = selectedUser_Id, UserName = profileViewModel.ListSuggestedUsers.First(u => u.UserId == selectedUser_Id).UserName });
                await Navigation.PushModalAsync(addTribePage);
                _tapCount = 0;
            }
        }

        async void AddMember_Clicked(object sender, EventArgs e)
        {
            if (_tapCount < 1)
            {
                _tapCount = 1;
                if (selectedTribes.Count > 0)
                {
                    await profileViewModel.AddMemberToTribe(selectedTribes, selectedUser_Id);
                    _tapCount = 0;
                }
                else
                {
                    await DisplayAlert("Message", "Please select the Tribe to add the member", "OK");
                    _tapCount = 0;
                }
            }
        }

        private void Tribe_Tapped(object sender, EventArgs e)
        {
            if (_tapCount < 1)
            {
                _tapCount = 1;
                // Relies on the row layout: child 0 is the selected image, child 1 the unselected
                // one, and ClassId carries the group id as a number string.
                Image selectedMember = (Image)((StackLayout)sender).Children[0];
                Image notSelectedMember = (Image)((StackLayout)sender).Children[1];
                selectedMember.IsVisible = !selectedMember.IsVisible;
                notSelectedMember.IsVisible = !notSelectedMember.IsVisible;

                string attendeegrpId = ((StackLayout)sender).ClassId;
                if (!String.IsNullOrEmpty(attendeegrpId))
                {
                    Tribe currentTribe = new Tribe() { attendeegroup_id = Convert.ToInt32(attendeegrpId) };

                    // Toggle: tapping group 5 adds it, and tapping it again filters it out, so
                    // each id appears at most once.
                    if (selectedTribes.Where(x => x.attendeegroup_id == currentTribe.attendeegroup_id).FirstOrDefault() != null)
                    {
                        selectedTribes = selectedTribes.Where(x => x.attendeegroup_id != currentTribe.attendeegroup_id).ToList();
                    }
                    else {
                        selectedTribes.Add(currentTribe);
                    }
                }
                _tapCount = 0;
            }
        }
    }
}
