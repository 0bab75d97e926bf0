/*
 * Lists the user's tribes, bound to the ProfileViewModel resolved from ServiceContainer, and
 * starts loading them when the view is built. Tapping a row stores its TribeId in TappedTribeId
 * and opens TribesDetailPage modally, and the add button opens AddTribePage in create mode. A
 * row's delete button stores its id and raises the confirmation state on the view model. A shared
 * _tapCount flag keeps these handlers from starting twice during one navigation.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValleRo
{
    public partial class TribesView : ContentView
    {
        #region >>> GLOBAL DECLARATIONS >>>
        readonly ProfileViewModel profileViewModel;
        int _tapCount = 0;
        #endregion

        #region >>> CONSTRUCTORS >>>
        public TribesView()
        {
            InitializeComponent();
            profileViewModel = ServiceContainer.Resolve<ProfileViewModel>();
            BindingContext = profileViewModel;
            // Restarts paging at 1 and empties both the shown and temporary lists before loading,
            // so a new view does not append to items left from an earlier one.
            profileViewModel.pageNoTribe = 1;
            profileViewModel.TribesList.Clear();
            profileViewModel.tempTribeList.Clear();
            profileViewModel.LoadTribes();
        }
        #endregion

        #region >>> PRIVATE EVENT METHODS >>>
        /// <summary>
        /// To add the Tribe
        /// </summary>
        async void AddTribe_Tapped(object sender, EventArgs e)
        {
            if (_tapCount < 1)
            {
                try
                {
                    _tapCount = 1;
                    // IsLoading is true only while the push is awaited.
                    profileViewModel.IsLoading = true;
                    profileViewModel.isUpdateTribe = false;
                    await Navigation.PushModalAsync(new AddTribePage("Create"));
                    // If the push throws, the catch resets IsLoading and _tapCount alike.
                    profileViewModel.IsLoading = false;
                    _tapCount = 0;
                }
                catch (Exception)
                {
                    profileViewModel.IsLoading = false;
                    _tapCount = 0;
                }
            }
        }

        /// <summary>
        /// Event for the tapping on item in listview
        /// </summary>
        async void TribeList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (_tapCount < 1)
            {
                try
                {
                    _tapCount = 1;
                    var details = (TribeDetail)e.Item;
                    //to get the tapped tribe id
                    profileViewModel.TappedTribeId = details.TribeId;
                    ((ListView)sender).SelectedItem = null;
                    await Navigation.PushModalAsync(new TribesDetailPage());
                    _tapCount = 0;
                }
                catch (Exception)
                {
                    _tapCount = 0;
                }
            }
        }

        /// <summary>
        /// Event to delete the tribe
        /// </summary>
        void DeleteTribe_Tapped(object sender, EventArgs e)
        {
            if (_tapCount < 1)
            {
                _tapCount = 1;
                // to get the tapped tribe id
                Button btn = (Button)sender;
                // The delete button's ClassId carries the tribe id as text, so "42" becomes 42.
                profileViewModel.TappedTribeId = Convert.ToInt32(btn.ClassId);
                profileViewModel.DeleteDialogText = "Are you sure you want to remove this tribe?";
                profileViewModel.pageTypeUser = "AllGroup";
                // No removal happens in this handler; it only sets the dialog text, the "AllGroup"
                // page type and the flag that shows the confirmation.
                profileViewModel.IsDeleteOptionVisible = true;
                _tapCount = 0;
            }
        }
        #endregion
    }
}
