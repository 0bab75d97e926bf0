/*
 * Lets the user tick groups for an event being created or updated, loading the groups page by page
 * from the shared CreateEventViewModel. Each fetched page is appended to groupList, and list is
 * rebuilt from all of it, so the bound list view always shows every page loaded so far. Ticks live
 * on MainModel wrappers and are carried over each rebuild through SelectedGroups. Next copies the
 * ticked groups into the view model, then either closes this modal or opens the review page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValleRo
{
    public partial class SelectGroupForEventPage : BaseContentPage
    {
        #region Variables

        /// <summary>
        /// Chosen by the caller: true returns to the previous modal on Next, false moves on to the
        /// review page.
        /// </summary>
        private bool isPop;
        List<MainModel<SelectedGroup>> list = new List<MainModel<SelectedGroup>>();
        /// <summary>
        /// Grows by one fetched page per successful load and is never cleared, so it holds every
        /// group loaded so far.
        /// </summary>
        private readonly List<SelectedGroup> groupList = new List<SelectedGroup>();
        List<SelectedGroup> selectedList = new List<SelectedGroup>();
        int pageNo = 1;

        /// <summary>
        /// Set to 1 while Next is running so a second tap is ignored until navigation ends or
        /// fails.
        /// </summary>
        int _tapCount;
        readonly CreateEventViewModel createEventViewModel;

        #endregion

        #region Implementation

        public SelectGroupForEventPage(bool IsPop)
        {
            InitializeComponent();

            createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
            BindingContext = createEventViewModel;

            isPop = IsPop;
            // Not awaited: page 1 starts loading while the constructor goes on, and the list view
            // asks for later pages through LoadMoreCommand.
            GetGroupsList();
            SetHeaders();
            this.listgroups.LoadMoreCommand = new Command(GetGroupsList);
        }

        private void SetHeaders()
        {
            // When reached from the profile the event is being updated, so the Cancel button is
            // hidden.
            if (App.CurrentActivePageName == ActivePage.Profile)
            {                
                lblHeader.Text = "Update an Event";
                btnCancel.IsVisible = false;
            }
            else
            {                
                lblHeader.Text = "Create an Event";
                btnCancel.IsVisible = true;
            }
        }

        private void Cross_Icon_Tapped(object sender, EventArgs e)
        {
            // Closes the modal without saving the current ticks to the view model.
            Navigation.PopModalAsync();
        }

        private void Cancel_Clicked(object sender, EventArgs e)
        {
            createEventViewModel.ClearFields();
            // Replaces the whole navigation stack rather than popping, so no earlier page of the
            // flow stays reachable.
            Application.Current.MainPage = new NavigationPage(new MainPage(ActivePage.Create));
        }

        private async void GetGroupsList()
        {
            try
            {
                createEventViewModel.IsLoading = true;
                // pageNo advances only after a successful fetch, so a failed load asks for the
                // same page again next time.
                if (await createEventViewModel.GetAllGroups(pageNo))
                {
					foreach (var item in createEventViewModel.GroupList)
					{
						groupList.Add(new SelectedGroup()
						{
							GroupName = item.name,
							GroupId = item.id,
							GroupMembers = item.members_count + " members",
							GroupIcon = !string.IsNullOrEmpty(item.image) ? PageHelper.GetGroupImage(item.image) : "smartGroup.png"
						});
					}

					// Reads ticks from the previous list before it is replaced, so choices made on
					// earlier pages, ticks and unticks alike, survive the rebuild below.
					selectedList = SelectedGroups();
					foreach (var item in groupList)
					{
						// Contains compares SelectedGroup instances, so the GroupId loop below is
						// what matches a group by id.
						item.IsSelected = selectedList.Contains(item);
					}

					if (selectedList.Count > 0)
					{
						foreach (var item1 in selectedList)
						{
							foreach (var item2 in groupList)
							{
								if (item1.GroupId == item2.GroupId)
								{
									item2.IsSelected = true;
									foreach (var data in list.Where(i => i.Group.IsSelected == true))
									{
										data.IsChecked = true;
										data.IsUnChecked = false;
									}
								}
							}
						}
						this.list = this.groupList.Select(i => new MainModel<SelectedGroup> { Group = i, IsChecked = i.IsSelected, IsUnChecked = !i.IsSelected }).ToList();
					}
					else
					{
						this.list = this.groupList.Select(i => new MainModel<SelectedGroup> { Group = i, IsChecked = i.IsSelected, IsUnChecked = !i.IsSelected }).ToList();
					}

					// Groups chosen on an earlier visit to this screen come from the view model;
					// the matching entries of the page just fetched are ticked here, after list has
					// been rebuilt, so a group unticked on an earlier page stays unticked.
					if (createEventViewModel.SelectedGroupList.Count > 0)
					{
						foreach (var item1 in createEventViewModel.SelectedGroupList)
						{
							foreach (var item2 in groupList)
							{
								// The GroupList test limits this to the page just fetched; for
								// example, group 7 chosen earlier but loaded on page 1 is not
								// re-ticked while page 2 loads.
								if (item1.GroupId == item2.GroupId && createEventViewModel.GroupList.Any(g => g.id == item2.GroupId))
								{
									item2.IsSelected = true;
									foreach (var data in list.Where(i => i.Group.IsSelected == true))
									{
										data.IsChecked = true;
										data.IsUnChecked = false;
									}
								}
							}
						}
					}

					// Assigns the full rebuilt list each time instead of appending, so the view
					// redraws all pages.
					this.listgroups.ItemsSource = list;
					pageNo++;                    
					createEventViewModel.IsLoading = false;
                }
            }
            catch (Exception)
            {
                createEventViewModel.IsLoading = false;
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }

        private void lstGroupTapped(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem at the end raises this event again with null, which is skipped
            // here.
            if (e.SelectedItem == null)
            { return; }
            var selGroup = (MainModel<SelectedGroup>)e.SelectedItem;
            // Both flags flip together, keeping IsUnChecked equal to !IsChecked for the bound tick
            // images.
            selGroup.IsChecked = !selGroup.IsChecked;
            selGroup.IsUnChecked = !selGroup.IsUnChecked;
            // Deselecting lets the same row be tapped again to untick it.
            listgroups.SelectedItem = null;
        }

        public List<SelectedGroup> SelectedGroups()
        {
            return list.Where(item => (item.IsChecked == true)).Select(item => item.Group).ToList();
        }

        private async void Next_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (_tapCount < 1)
                {
                    _tapCount = 1;
                    // Overwrites any earlier choice with only the groups ticked now.
                    createEventViewModel.SelectedGroupList = SelectedGroups();

                    if (createEventViewModel.SelectedGroupList.Count > 0)
                    {
                        foreach (var item in createEventViewModel.SelectedGroupList)
                        {
                            item.IsSelected = true;
                        }
                    }

                    if (isPop)
                    {
                        await Navigation.PopModalAsync();
                        _tapCount = 0;
                    }
                    else
                    {
                        // The review page starts with the RSVP deadline equal to the event's start
                        // date.
                        createEventViewModel.MaxRSVPDate = createEventViewModel.EventFromDate;
                        await Navigation.PushModalAsync(new EventReviewPage());
                        _tapCount = 0;
                    }

                }
            }
            catch (Exception)
            {
                _tapCount = 0;
            }
        }

        /// <summary>
        /// Wraps a group with two opposite tick flags that the row bindings can observe.
        /// </summary>
        public class MainModel<SelectedGroup> : INotifyPropertyChanged

        {
            public SelectedGroup Group { get; set; }
            private bool isChecked;
            private bool isUnChecked;
            public bool IsChecked
            {
                get { return isChecked; }
                set
                {
                    // The event is raised only when the value really changes, so repeated writes
                    // of the same value cause no redraw.
                    if (isChecked != value)
                    {
                        isChecked = value;
                        PropertyChanged(this, new PropertyChangedEventArgs("IsChecked"));
                    }
                }
            }

            public bool IsUnChecked
            {
                get { return isUnChecked; }
                set
                {
                    if (isUnChecked != value)
                    {
                        isUnChecked = value;
                        PropertyChanged(this, new PropertyChangedEventArgs("IsUnChecked"));
                    }
                }
            }

            /// <summary>
            /// Starts with an empty handler so the setters can raise the event when nothing has
            /// subscribed.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged = delegate { };
        }

        #endregion
    }
}
