/*
 * Shows one tribe's details and members on a modal page bound to ProfileViewModel, with
 * CreateEventViewModel also resolved from ServiceContainer. The constructor asks the view model
 * for the details of the tribe whose id TribesView stored in TappedTribeId before pushing this
 * page. Each time the page appears, the members' selection and button flags are cleared. From here
 * the user can go back, open AddTribePage in update mode, or start an event preset with this
 * tribe.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValleRo
{
    public partial class TribesDetailPage : BaseContentPage
    {
        #region >>> GLOBAL DECLARATIONS >>>
        /// <summary>
        /// These view models are resolved rather than built here; this page reads TappedTribeId,
        /// which TribesView sets on its ProfileViewModel.
        /// </summary>
        readonly ProfileViewModel profileViewModel;
        readonly CreateEventViewModel createEventViewModel;
        /// <summary>
        /// Tap guard: it is 1 while a handler's navigation runs and is set back to 0 afterwards.
        /// </summary>
        int _tapCount = 0;
        #endregion

        #region >>> CONSTRUCTORS >>>
        public TribesDetailPage()
        {
            InitializeComponent();
            listUsers.ItemTemplate = new DataTemplate(typeof(UserCellView));
            profileViewModel = ServiceContainer.Resolve<ProfileViewModel>();
            createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
            BindingContext = profileViewModel;
            profileViewModel.GetTribeDetails();
        }
        #endregion

        #region >>> PRIVATE EVENT METHODS >>>
        protected override void OnAppearing()
        {
            if (profileViewModel.TribeUserList != null && profileViewModel.TribeUserList.Count > 0)
            {
                // ToList forces the lazy Select to run, because the assignments inside the
                // projection would never execute without it; only items whose flag is true are
                // touched.
                profileViewModel.TribeUserList.Where(w => w.IsUnchecked).Select(w => w.IsUnchecked = false).ToList();
                profileViewModel.TribeUserList.Where(w => w.IsTribeBtnVisible).Select(w => w.IsTribeBtnVisible = false).ToList();
                profileViewModel.TribeUserList.Where(w => w.IsDeleteIconVisible).Select(w => w.IsDeleteIconVisible = false).ToList();
                profileViewModel.TribeUserList.Where(w => w.Ischecked).Select(w => w.Ischecked = false).ToList();
            }
        }

        /// <summary>
        /// On Back Button Click Close This Page
        /// </summary>
        void Back_Tapped(object sender, EventArgs e)
        {
            if (_tapCount < 1)
            {
                _tapCount = 1;
                Navigation.PopModalAsync();
                _tapCount = 0;
            }
        }
        async void Edit_Clicked(object sender, EventArgs e)
        {
            if (_tapCount < 1)
            {
                try
                {
                    _tapCount = 1;
                    // Marks the add page as editing an existing tribe, while TribesView sets it
                    // false for Create.
                    profileViewModel.isUpdateTribe = true;
                    await Navigation.PushModalAsync(new AddTribePage("Update"));
                    _tapCount = 0;
                }
                catch (Exception)
                {
                    _tapCount = 0;
                }
            }
        }
        void CreateEvent_Tapped(object sender, EventArgs e)
        {
            // Clears the event form, then seeds the group list with only this tribe; for example,
            // a list holding two earlier groups ends with one entry for TappedTribeId.
            createEventViewModel.ClearFields();
            if (createEventViewModel.SelectedGroupList != null)
            {
                createEventViewModel.SelectedGroupList.Clear();
                createEventViewModel.SelectedGroupList.Add(new SelectedGroup
                {
                    GroupId = profileViewModel.TappedTribeId,
                    GroupIcon = profileViewModel.TribeIcon,
                    GroupName = profileViewModel.TribeName
                });
            }
            else
            {
                createEventViewModel.SelectedGroupList = new List<SelectedGroup>();
                createEventViewModel.SelectedGroupList.Add(new SelectedGroup
                {
                    GroupId = profileViewModel.TappedTribeId
                });
            }

            // Replaces the app's root page with a new NavigationPage on MainPage's Create tab, and
            // the group id and detail flag are set on the view model right after.
            Application.Current.MainPage = new NavigationPage(new MainPage(ActivePage.Create));
            createEventViewModel.TappedGroupId = profileViewModel.TappedTribeId;
            createEventViewModel.IsGroupDetailPage = true;
        }
        #endregion
    }

    #region >>> HELPER CLASS >>>
    // Helper class for Tribe detail
    public class TribeDetail
    {
        /// <summary>
        /// Item type of the tribe list; TribesView casts tapped items to it and reads TribeId.
        /// </summary>
        public string TribeImage { get; set; }
        public string TribeMembersCount { get; set; }
        public string TribeName { get; set; }
        public int TribeId { get; set; }
    }

    // Helper class for Tribe
    public class Tribe
    {
        public int attendeegroup_id { get; set; }
    }

    //Helper class for Add Member in Trbie
    public class AddTribeMember
    {
        /// <summary>
        /// Pairs one user_id with a list of Tribe entries, each holding only an attendeegroup_id.
        /// </summary>
        public List<Tribe> tribes { get; set; }
        public int user_id { get; set; }
    }
    #endregion
}
