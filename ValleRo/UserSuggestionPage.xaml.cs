/*
 * A modal page listing suggested users from the shared ProfileViewModel. The constructor empties
 * both suggestion lists, restarts paging at page 1, loads users and then resets each item's check,
 * delete and tribe-button flags. Back hides the smart-user sections before popping, and a user's
 * button opens AddToTribePage for the id carried in that button's ClassId.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace ValleRo
{
    public partial class UserSuggestionPage : ContentPage
    {
        private readonly ProfileViewModel profileViewModel;
        /// <summary>
        /// It is 1 while a navigation started here is pending, so repeated taps are ignored until
        /// that navigation finishes.
        /// </summary>
        private int _tapCount;
        public UserSuggestionPage()
        {
            InitializeComponent();
            profileViewModel = ServiceContainer.Resolve<ProfileViewModel>();
            BindingContext = profileViewModel;
            profileViewModel.SuggestedUserList.Clear();
            profileViewModel.SuggestedTribeUserList.Clear();
            profileViewModel.pageNoSuggestedGroups = 1;
            profileViewModel.LoadSmartUsers();
            // ToList forces the lazy Select to run, so the assignments take effect. Each of these
            // lines resets one flag on every item the list holds once LoadSmartUsers returns.
            profileViewModel.SuggestedUserList.Where(w => w.IsUnchecked == true).Select(w => w.IsUnchecked = false).ToList();
            profileViewModel.SuggestedUserList.Where(w => w.IsTribeBtnVisible == false).Select(w => w.IsTribeBtnVisible = true).ToList();
            profileViewModel.SuggestedUserList.Where(w => w.IsDeleteIconVisible == true).Select(w => w.IsDeleteIconVisible = false).ToList();
            profileViewModel.SuggestedUserList.Where(w => w.Ischecked == true).Select(w => w.Ischecked = false).ToList();
        }

        private async void Back_Tapped(object sender, EventArgs e)
        {
            if (_tapCount < 1)
            {
                _tapCount = 1;
                // Both visibility flags live on the shared view model, so they are cleared before
                // this page leaves.
                profileViewModel.IsSmartUsersVisible = false;
                profileViewModel.IsSmartSeeAllUsersVisible = false;
                await Navigation.PopModalAsync();
                _tapCount = 0;
            }

        }
        private async void AddToTribe_Clicked(object sender, EventArgs e)
        {

            if (_tapCount < 1)
            {
                _tapCount = 1;
                if (sender != null)
                {
                    // ClassId holds the user id as text; an empty id skips navigation, and
                    // Convert.ToInt32 throws FormatException on text that is not a number.
                    string userId = ((ExtendedButton)sender).ClassId;
                    if (!string.IsNullOrEmpty(userId))
                        await Navigation.PushModalAsync(new AddToTribePage(Convert.ToInt32(userId)));
                    _tapCount = 0;
                }
            }
        }
    }
}
