namespace ValleRo
{
    using System;
    using CarouselView.FormsPlugin.Abstractions;
    using ImageCircle.Forms.Plugin.Abstractions;
    using Plugin.Connectivity;
    using Services;
    using XamarinForms.Localize;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    ///  Represents the Main part of the screen
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class MainPage : BaseContentPage
    {
        #region Private variables.
        /// <summary>
        /// Type for current active page.
        /// </summary>
        private ActivePage activePage;

        /// <summary>
        /// View for select event date.
        /// </summary>
        private SelectEventDateView selectEventDateView;

        /// <summary>
        /// The view for profile.
        /// </summary>
        private ProfileView profileView;

        /// <summary>
        /// The groups view.
        /// </summary>
        private GroupsView groupsView;

        /// <summary>
        /// The tribes view.
        /// </summary>
        private TribesView tribesView;

        /// <summary>
        /// Discover tab view; it is recreated on every tap that reaches the default tab branch.
        /// </summary>
        private AllEventsOnDiscoverView allEventsOnDiscoverView;

        /// <summary>
        /// The profile page view model.
        /// </summary>
        private readonly ProfileViewModel profileViewModel;

        /// <summary>
        /// Events view model.
        /// </summary>
        private readonly GetEventsViewModel getEventViewModel;
        #endregion

        /// <summary>
        /// Gets and sets the current active page.
        /// </summary>
        /// <value>The current active page.</value>
        public ActivePage CurrentActivePage
        {
            get { return this.activePage; }
            set { this.activePage = value; }
        }

        #region Constructor.
        /// <summary>
        /// Initializes a new instance of the <see cref="MainPage"/> class
        /// </summary>
        public MainPage()
        {
            // InitializeComponent must run first, since the grid, images, labels and boxes used
            // below are created by it.
            this.InitializeComponent();

            this.profileViewModel = ServiceContainer.Resolve<ProfileViewModel>();
            this.getEventViewModel = ServiceContainer.Resolve<GetEventsViewModel>();
            // Page bindings read from the profile view model, so the cancel, camera and reason
            // dialogs share its state.
            this.BindingContext = profileViewModel;
            this.selectEventDateView = new SelectEventDateView();
        

            this.profileView = new ProfileView();
            this.tribesView = new TribesView();
            allEventsOnDiscoverView = new AllEventsOnDiscoverView();
            // CurrentActivePage starts as None rather than Discover, so the first tap on the
            // Discover tab still passes the "different tab" check and styles it.
            var pageName = ActivePage.None;
            App.CurrentActivePageName = pageName;

            this.CurrentActivePage = pageName;
            // Discover content is shown without TabPageGesture, so tab images and colours keep
            // their XAML defaults.
            this.grdInnerView.Children.Add(allEventsOnDiscoverView, 0, 0);
        } 
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="MainPage"/> class,
        /// with given active tab.
        /// </summary>
        /// <param name="page">Page.</param>
        /// <remarks>Constructor to be called from other pages to pass which tab should be
        /// shown when main page is opened.</remarks>
        public MainPage(ActivePage page)
        {
            this.InitializeComponent();

            this.profileViewModel = ServiceContainer.Resolve<ProfileViewModel>();
            this.getEventViewModel = ServiceContainer.Resolve<GetEventsViewModel>();
            this.BindingContext = profileViewModel;

            // Only the view for the requested tab is built here; selectEventDateView, profileView,
            // groupsView and tribesView stay null for the other tabs.
            if (page == ActivePage.Create)
            {
                this.selectEventDateView = new SelectEventDateView();

                var pageName = ActivePage.Create;
                App.CurrentActivePageName = pageName;
                this.CurrentActivePage = pageName;
                this.TabPageGesture(this.selectEventDateView, this.createActiveImage, this.createInActiveImage, this.lblCreate, this.CreateBox);
            }
            else if (page == ActivePage.Profile)
            {
                this.profileView = new ProfileView();

                var pageName = ActivePage.Profile;
                App.CurrentActivePageName = pageName;
                // Profile opened from another page starts with the message and interests sections
                // hidden.
                this.profileViewModel.IsStackMessageVisible = false;
                this.profileViewModel.IsInterestsVisible = false;
                this.CurrentActivePage = pageName;
                this.TabPageGesture(this.profileView, this.profileActiveImage, this.profileInActiveImage, this.lblProfile, this.ProfileBox);
            }
            else if (page == ActivePage.Groups)
            {
                // Groups opened from another page always lands on the custom groups list.
                this.profileViewModel.groupType = "My Groups";
                this.profileViewModel.groupsMenuType = GroupsMenu.CustomGroups;
                this.groupsView = new GroupsView();

                var pageName = ActivePage.Groups;
                App.CurrentActivePageName = pageName;
                this.CurrentActivePage = pageName;
                this.TabPageGesture(this.groupsView, this.groupsActiveImage, this.groupsInActiveImage, this.lblGroups, this.GroupsBox);
            }
            else if (page == ActivePage.Tribes)
            {
                this.tribesView = new TribesView();

                var pageName = ActivePage.Tribes;
                App.CurrentActivePageName = pageName;
                this.CurrentActivePage = pageName;

                this.TabPageGesture(this.tribesView, this.myTribesActiveImage, this.myTribesInActiveImage, this.lblTribes, this.TribesBox);
            }
            else
            {
                // For None or Discover no view is added to the grid, so only the loading flag is
                // cleared.
                profileViewModel.IsLoading = false;
            }
        }

        #region Methods.
        /// <summary>
        /// Raises the appearing event.
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    // A pending calendar event or group notification opens its detail page on each
                    // appearance while these values stay set.
                    if (!string.IsNullOrEmpty(App.EventFromCalendarId) || !string.IsNullOrEmpty(App.NotifiedGroupId))
                    {
                        this.profileViewModel.IsLoading = true;
                        // The notification title chooses the detail page; any title other than the
                        // ones tested here opens the event detail page.
                        if (App.NotificationTitle == "Event Cancel")
                        {
                            // Convert.ToInt32 throws on text that is not a number; the catch below
                            // then clears the loading flag.
                            await this.Navigation.PushModalAsync(new CancelledEventDetailPage(Convert.ToInt32(App.EventFromCalendarId)));
                            this.profileViewModel.IsLoading = false;
                        }
                        else if (App.NotificationTitle == "New Group" || App.NotificationTitle == "Group Left")
                        {
                            // A missing group id maps to 0, and a non-positive id opens no page
                            // but still clears the loading flag.
                            var groupID = !string.IsNullOrEmpty(App.NotifiedGroupId) ? Convert.ToInt32(App.NotifiedGroupId) : 0;
                            if (groupID > 0)
                            {
                                await this.Navigation.PushModalAsync(new GroupDetailPage(groupID));
                            }

                            this.profileViewModel.IsLoading = false;
                        }
                        else
                        {
                            await this.Navigation.PushModalAsync(new EventDetailPage(Convert.ToInt32(App.EventFromCalendarId)));
                            this.profileViewModel.IsLoading = false;
                        }
                    }
                }
                else
                {
                    // When offline only the alert is shown; pending notification ids are left as
                    // they are.
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");                    
                }
            }
            catch (Exception)
            {
                // Any failure while opening a detail page is swallowed so the loading indicator
                // never stays on.
                this.profileViewModel.IsLoading = false;
            }
        }

   

        /// <summary>
        /// Handles the tapped event of tab gesture control.
        /// </summary>
        /// <param name="tabView">Tab identifier.</param>
        /// <param name="ActiveImage">Selected image.</param>
        /// <param name="InActiveImage">Deselected image.</param>
        /// <param name="lbl">Label.</param>
        /// <param name="box">Box.</param>
        private void TabPageGesture(ContentView tabView, Image ActiveImage, Image InActiveImage, Label lbl, BoxView box)
        {
            try
            {
				// The grid holds only the selected tab's view at cell (0, 0).
				this.grdInnerView.Children.Clear();
                this.grdInnerView.Children.Add(tabView, 0, 0);

                // Every tab is reset to its inactive look first, then only the chosen tab is
                // marked active, so exactly one tab is highlighted.
                this.discoverActiveImage.IsVisible = false;
                this.discoverInActiveImage.IsVisible = true;
                this.createActiveImage.IsVisible = false;
                this.createInActiveImage.IsVisible = true;
                this.groupsActiveImage.IsVisible = false;
                this.groupsInActiveImage.IsVisible = true;
                this.myTribesActiveImage.IsVisible = false;
                this.myTribesInActiveImage.IsVisible = true;
                this.profileActiveImage.IsVisible = false;
                this.profileInActiveImage.IsVisible = true;

                ActiveImage.IsVisible = true;
                InActiveImage.IsVisible = false;
                // Checked for null because the view model is assigned after InitializeComponent.
                if (this.profileViewModel != null)
                {
                    this.profileViewModel.IsLoading = false;
                }

                // Inactive label colour; the selected tab's label and underline box share the
                // active colour.
                this.lblDiscover.TextColor = Color.FromHex("#56596b");
                this.lblCreate.TextColor = Color.FromHex("#56596b");
                this.lblTribes.TextColor = Color.FromHex("#56596b");
                this.lblGroups.TextColor = Color.FromHex("#56596b");
                this.lblProfile.TextColor = Color.FromHex("#56596b");
                lbl.TextColor = Color.FromHex("#1485e6");

                this.DiscoverBox.BackgroundColor = Color.Transparent;
                this.CreateBox.BackgroundColor = Color.Transparent;
                this.ProfileBox.BackgroundColor = Color.Transparent;
                this.TribesBox.BackgroundColor = Color.Transparent;
                this.GroupsBox.BackgroundColor = Color.Transparent;
                box.BackgroundColor = Color.FromHex("#1485e6");

                // Reference comparison: only switching to Discover refreshes the notification
                // count.
                if (ActiveImage == this.discoverActiveImage)
                {
                    this.getEventViewModel.CheckAndSetNotificationCount();
                }

            
            }
            catch (Exception)
            {
                // On any failure the main page is replaced with a fresh one on the Discover tab.
                App.Current.MainPage = new NavigationPage(new MainPage());
            }
        }

        /// <summary>
        /// Handles the click event of menu item.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        protected void MenuItemTapped(object sender, EventArgs e)
        {
            // Tab switching is blocked while offline; the alert is not awaited.
            if (!CrossConnectivity.Current.IsConnected)
            {
                App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
			}
			else
			{
				var view = sender as ExtendedStackLayout;
				if (view != null)
				{
					switch (view.ActivePage)
					{
						case ActivePage.Create:
							// Tapping the tab already shown re-renders nothing; only the current
							// page name is stored again.
							if (view.ActivePage != this.CurrentActivePage)
							{
								// Reuses one date view for the life of the page, so Create keeps
								// its state between visits.
								if (this.selectEventDateView == null)
									this.selectEventDateView = new SelectEventDateView();
								this.TabPageGesture(this.selectEventDateView, this.createActiveImage, this.createInActiveImage, this.lblCreate, this.CreateBox);
							}
							App.CurrentActivePageName = view.ActivePage;
							this.CurrentActivePage = view.ActivePage;
							break;
						case ActivePage.Groups:
							// A new groups view is built on every Groups tap, even when Groups is
							// already shown, but it is only displayed on a switch.
							this.groupsView = new GroupsView();
							if (view.ActivePage != this.CurrentActivePage)
							{
								this.TabPageGesture(this.groupsView, this.groupsActiveImage, this.groupsInActiveImage, this.lblGroups, this.GroupsBox);
							}

							App.CurrentActivePageName = view.ActivePage;
							this.CurrentActivePage = view.ActivePage;
							if (this.profileViewModel != null)
							{
								this.profileViewModel.IsLoading = false;
							}
							break;
						case ActivePage.Tribes:
							if (view.ActivePage != this.CurrentActivePage)
							{
								// tribesView is null if the page was built with the Create,
								// Profile or Groups tab; it is built on the first visit then.
								if (this.tribesView == null)
									this.tribesView = new TribesView();
								this.TabPageGesture(this.tribesView, this.myTribesActiveImage, this.myTribesInActiveImage, this.lblTribes, this.TribesBox);
							}

							var pageName = ActivePage.Tribes;
							App.CurrentActivePageName = pageName;
							this.CurrentActivePage = pageName;
							break;
						case ActivePage.Profile:
							if (view.ActivePage != this.CurrentActivePage)
							{
								// profileView is null if the page was built with the Create,
								// Groups or Tribes tab; it is built on the first visit then.
								if (this.profileView == null)
									this.profileView = new ProfileView();
								this.TabPageGesture(this.profileView, this.profileActiveImage, this.profileInActiveImage, this.lblProfile, this.ProfileBox);
							}
							App.CurrentActivePageName = view.ActivePage;
							this.CurrentActivePage = view.ActivePage;
							break;
						default:
							this.allEventsOnDiscoverView = new AllEventsOnDiscoverView();
							if (view.ActivePage != this.CurrentActivePage)
							{
								this.TabPageGesture(this.allEventsOnDiscoverView, this.discoverActiveImage, this.discoverInActiveImage, this.lblDiscover, this.DiscoverBox);
							}
							App.CurrentActivePageName = view.ActivePage;
							this.CurrentActivePage = view.ActivePage;
							break;
					}
				}

			}
        }

        /// <summary>
        /// Event is fired when user clicks on Cancel delete option of dialog box.
        /// This event hides the delete option.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        private void Cancel_Clicked(object sender, EventArgs e)
        {
            this.profileViewModel.IsDeleteOptionVisible = false;
        }

        /// <summary>
        /// Event is fired when user clicks on Cancel of the camera dialog box.
        /// This event hides the camera view.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        private void CameraCancel_Clicked(object sender, EventArgs e)
        {
		   this.profileViewModel.IsCameraViewVisible = false;
		}

        /// <summary>
        /// Event is fired when user clicks on Cancel of the reason to cancel dialog box.
        /// This event hides the reason to cancel pop up.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        private void Cancel_Reason_Clicked(object sender, EventArgs e)
        {
            this.profileViewModel.IsReasonToCancelVisible = false;
        }


        /// <summary>
        /// Event will be call when editor text is changed.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        private void Editor_Reason_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Cleared or empty text needs no length check.
            if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                // Caps the reason at 100 characters by restoring the previous text; a
                // 101-character paste is dropped entirely, not cut to 100.
                if (this.editorCommentTextReasonToCancel.Text.Length > 100)
                {
                    this.editorCommentTextReasonToCancel.Text = e.OldTextValue;
                }
            }
        }

        /// <summary>
        /// This event will be called, when user press ok on pop up.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void  Reason_PopUp_clicked(object sender, EventArgs e)
        {
            // The event is cancelled only with a non-empty reason; whitespace alone passes this
            // check.
            if (!string.IsNullOrEmpty(this.profileViewModel.ReasonToCancelMessage))
            {
                this.profileViewModel.CancelEvent();
            }
            else
            {
                App.Instance.Alert("Please Mention Reason.", "Alert", "OK");
            }
        }

        #endregion

    }
}
