/*
 * Lets the user pick a place, in a mode chosen by the constructor's type string: user location
 * ("UserLocation", "location"), profile update ("UpdateUserLocation"), or event creation for any
 * other value. Text typed into entryLocation is passed to the search view model, and tapping a
 * result writes Name plus Vicinity into the entry and, by mode, into App.EventLocation,
 * App.UserLocation or profileViewModel.UpdatedUserLocation. Confirm_Clicked then branches on
 * btnConfirm's text, which the constructor set per mode, so that label doubles as mode state.
 * Renaming a button label means changing every comparison against it.
 */
using System;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValleRo
{
    public partial class SearchLocationPage : BaseContentPage
    {
        private readonly SearchLocationViewModel searchLocationViewModel;
		private readonly CreateEventViewModel createEventViewModel;
		private readonly ProfileViewModel profileViewModel;
        /// <summary>
        /// Read only by the item tap handler, to tell profile-update mode apart from the other
        /// user-location modes.
        /// </summary>
        private string pageType;
        private string previousLocation;
        private readonly bool IsEditPage;
        /// <summary>
        /// True only while entryLocation holds a tapped result (or the edit prefill); any text
        /// change clears it, so Validate rejects a city that was typed but never picked.
        /// </summary>
        private bool IsSearchItemSelected;
        /// <summary>
        /// Guards against double taps while Confirm_Clicked awaits: set to 1 on entry and cleared
        /// at the end of the branch taken.
        /// </summary>
        private int _tapCount;
        public SearchLocationPage(string type, bool isEdit)
        {            
            InitializeComponent();
            pageType = type;

            searchLocationViewModel = ServiceContainer.Resolve<SearchLocationViewModel>();
            createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
            profileViewModel = ServiceContainer.Resolve<ProfileViewModel>();
            BindingContext = searchLocationViewModel;
            // Captured so Cross_Tapped, Cancel_Clicked and "Update Location" can restore
            // App.UserLocation after the device lookup or the item tap handler has overwritten it.
            previousLocation = App.UserLocation;
            IsEditPage = isEdit;

            // Only event mode passes true to CheckPermissions; in the three user modes the cancel
            // button is hidden by colour and made non-hit-testable rather than through IsVisible.
            if (type == "UserLocation")
            {
                lblUserLocation.IsVisible = true;
                lblEventLocation.IsVisible = false;
                btnCancel.TextColor = Color.Transparent;
                btnCancel.InputTransparent = true;
                headerTitle.Text = "Similar Interest Groups";
                btnConfirm.Text = "Confirm";
                searchLocationViewModel.CheckPermissions(false);
            }
            else if (type == "location")
            {
                lblEventLocation.IsVisible = false;
                lblUserLocation.IsVisible = true;
                headerTitle.Text = "Search Location";
                btnConfirm.Text = "Set Location";
                btnCancel.TextColor = Color.Transparent;
                btnCancel.InputTransparent = true;
                searchLocationViewModel.CheckPermissions(false);
            }
			else if (type == "UpdateUserLocation")
			{
				lblEventLocation.IsVisible = false;
				lblUserLocation.IsVisible = true;
				headerTitle.Text = "Search Location";
				btnConfirm.Text = "Update Location";
				btnCancel.TextColor = Color.Transparent;
				btnCancel.InputTransparent = true;
                searchLocationViewModel.CheckPermissions(false);
			}
			else
			{
                lblEventLocation.IsVisible = true;
				lblUserLocation.IsVisible = false;
				headerTitle.Text = "Create an Event";
                btnConfirm.Text = IsEditPage ? "Set" : "Next";
                btnCancel.IsVisible = true;
                grdVenue.IsVisible = true;
                entryLocation.Placeholder = "Search City";
                entryLocation.TextColor = Color.FromHex("#fff");
                btnCancel.InputTransparent = false;
                // Splits a stored event location back into venue and city. For "Hall A,
                // Springfield, IL" the venue becomes "Hall A", the loop builds "Springfield,IL,"
                // and TrimEnd leaves "Springfield,IL".
                if (IsEditPage && !string.IsNullOrEmpty(createEventViewModel.EventLocation))
                {
                    var address = createEventViewModel.EventLocation.Split(new char[] { ',' });
                    entryVenueDetail.Text = address != null && address.Length > 0
                        ? address[0].ToString().Trim() : string.Empty;

                    if (address != null && address.Length > 1)
                    {
                        for (var i = 1; i < address.Length; i++)
                        {
                            entryLocation.Text += address[i].ToString().Trim() + ',';
						}
                        entryLocation.Text = entryLocation.Text.TrimEnd(',');
                        App.EventLocation = entryLocation.Text;
                        searchLocationViewModel.IsVisible = false;
                    }

                    // Set after the Text assignments above, because each assignment raises
                    // Handle_TextChanged, which clears this flag. With a single part there is no
                    // city, so Validate still fails.
                    IsSearchItemSelected = true;
                }
                searchLocationViewModel.CheckPermissions(true);
            }
            
            // Item taps are wired here in code rather than in XAML.
            lstPlaces.ItemTapped += lstPlacesItemTapped;
        }

        /// <summary>
        /// Closes the modal without keeping a pick: restores the location captured at construction
        /// and drops the profile's pending update.
        /// </summary>
        void Cross_Tapped(object sender, EventArgs e)
        {
            App.UserLocation = previousLocation;
			profileViewModel.UpdatedUserLocation = string.Empty;
            Navigation.PopModalAsync();
        }

        /// <summary>
        /// Reachable in event mode only, since other modes make the button input-transparent; it
        /// discards event fields and replaces MainPage outright instead of popping the modal.
        /// </summary>
        void Cancel_Clicked(object sender, EventArgs e)
        {
            App.UserLocation = previousLocation;
            createEventViewModel.ClearFields();
            Application.Current.MainPage = new NavigationPage(new MainPage(ActivePage.Create));
        }

        /// <summary>
        /// Needs venue text, a city (the entry in edit mode, App.EventLocation otherwise) and a
        /// tapped result. On success it stores "venue, city", e.g. "Hall A" and "Springfield,IL"
        /// give "Hall A, Springfield,IL". The alert is shown without awaiting, whichever check
        /// failed.
        /// </summary>
        bool Validate()
        {
            if (!string.IsNullOrEmpty(entryVenueDetail.Text) && !string.IsNullOrEmpty(IsEditPage ? entryLocation.Text : App.EventLocation))
            {
                if (IsSearchItemSelected)
                {
					createEventViewModel.EventLocation = entryVenueDetail.Text + ", " + (IsEditPage ? entryLocation.Text : App.EventLocation);
                    createEventViewModel.Organizer = SessionManager.UserName;

                    return true;
                }
            }
            DisplayAlert("Alert", "Please provide both Venue & City to proceed", "OK");
            return false;
        }

        async void Confirm_Clicked(object sender, EventArgs e)
        {
            if (_tapCount < 1)
            {
                _tapCount = 1;

                if (!CrossConnectivity.Current.IsConnected)
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    _tapCount = 0;
                }
                else
                {
                    // Event mode: the edit page returns to its caller, a new event moves on to
                    // EventNamePage.
                    if (btnConfirm.Text == "Next" || btnConfirm.Text == "Set")
                    {
                        if (Validate())
                        {
                            if (IsEditPage)
                            {
                                await Navigation.PopModalAsync();
                            }
                            else
                            {
                                await Navigation.PushModalAsync(new EventNamePage());
                            }
                        }
                        _tapCount = 0;
                    }

                    if (btnConfirm.Text == "Set Location" || btnConfirm.Text == "Confirm")
                    {
                        // isEdit is honoured in the user modes too; here the entry text, not
                        // App.UserLocation, decides.
                        if (IsEditPage)
                        {
                            if (!string.IsNullOrEmpty(entryLocation.Text))
                            {
                                await Navigation.PopModalAsync();
                            }
                            else
                            {
								await DisplayAlert("Alert", "Please select the location to proceed", "OK");
                            }
                            _tapCount = 0;
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(App.UserLocation))
                            {
                                searchLocationViewModel.IsLoading = true;
                                var updateUserModel = new UpdateUserLocation();
                                if (!string.IsNullOrEmpty(App.UserLocation))
                                {
                                    // Comma parts map to city, state and country. "Austin, Texas,
                                    // USA" gives all three; "Paris, France" gives Paris for city
                                    // and state and France for country; "Tokyo" fills all three
                                    // with Tokyo.
                                    var location = App.UserLocation.Split(new char[] { ',' });
                                    updateUserModel = new UpdateUserLocation
                                    {
                                        city = location[0].Trim(),
                                        state = location.Length > 2 ? location[1].Trim() : location[0].Trim(),
                                        country = location.Length > 2 ? location[2].Trim() :
                                            location.Length > 1 ? location[1].Trim() : location[0].Trim()
                                    };
                                }
                                else
                                {
                                    updateUserModel = new UpdateUserLocation
                                    {
                                        city = string.Empty,
                                        state = string.Empty,
                                        country = string.Empty
                                    };
                                }
								searchLocationViewModel.UpdateUserLocation(updateUserModel);
                                _tapCount = 0;
                            }
                            else
                            {
                                await DisplayAlert("Alert", "Please select the location to proceed", "OK");
                                _tapCount = 0;
                            }
                        }
                    }

					// The picked value travels back through profileViewModel.UpdatedUserLocation,
					// set in the item tap handler, so App.UserLocation is returned to its value
					// from construction.
					if (btnConfirm.Text == "Update Location")
					{
						if (!string.IsNullOrEmpty(entryLocation.Text))
						{
							App.UserLocation = previousLocation;
							await Navigation.PopModalAsync();
							_tapCount = 0;
						}
						else
						{
							await DisplayAlert("Alert", "Please select the location to proceed", "OK");
							_tapCount = 0;
						}
					}
                }
            }
        }

        /// <summary>
        /// Clearing the text also runs Handle_TextChanged, which drops IsSearchItemSelected;
        /// App.EventLocation keeps the old pick, but Validate fails until a result is tapped again.
        /// </summary>
        void EntryLocation_Focused(object sender, FocusEventArgs e)
        {
            entryLocation.Text = string.Empty;
        }

        void Cross_Icon_Tapped(object sender, EventArgs e)
        {
            entryLocation.Text = string.Empty;
            searchLocationViewModel.IsVisible = false;
        }

        /// <summary>
        /// Runs for programmatic changes too, such as the item tap handler's assignment and the
        /// focus clear, so each of those also triggers a search.
        /// </summary>
        void Handle_TextChanged(object sender, TextChangedEventArgs e)
        {
            searchLocationViewModel.Search(e);

            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                crossImage.IsVisible = false;
            }
            else
            {
                crossImage.IsVisible = true;
            }
             
            IsSearchItemSelected = false;
        }

        /// <summary>
        /// The "No Result found" row is ignored; any other tapped row is taken from SelectedItem
        /// rather than the event args.
        /// </summary>
        void lstPlacesItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (((SearchResultModel)lstPlaces.SelectedItem).Name != "No Result found")
            {
				entryLocation.Unfocus();
				searchLocationViewModel.ResultModel = (SearchResultModel)lstPlaces.SelectedItem;
				// Mode is read from the button label first; pageType only separates profile update
				// from the remaining user modes.
				if (btnConfirm.Text == "Next" || btnConfirm.Text == "Set")
				{
					// Name and Vicinity are joined with no separator. In event mode (any type the
					// constructor does not name) only App.EventLocation is written.
					entryLocation.Text = App.EventLocation = searchLocationViewModel.ResultModel.Name + 
                                         searchLocationViewModel.ResultModel.Vicinity;
				}
				else if (pageType == "UpdateUserLocation")
				{
					// Profile-update mode fills the entry and UpdatedUserLocation but leaves
					// App.UserLocation untouched.
					entryLocation.Text = searchLocationViewModel.ResultModel.Name + 
                                         searchLocationViewModel.ResultModel.Vicinity;
					profileViewModel.UpdatedUserLocation = entryLocation.Text;
				}
				else
				{
					entryLocation.Text = App.UserLocation = searchLocationViewModel.ResultModel.Name +
                                                            searchLocationViewModel.ResultModel.Vicinity;
					profileViewModel.UpdatedUserLocation = entryLocation.Text;
				}
				// Must follow the Text assignment above, whose TextChanged handler clears this
				// flag.
				IsSearchItemSelected = true;
				searchLocationViewModel.IsVisible = false;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// The floating venue label is hidden by a transparent colour while the entry is empty.
        /// </summary>
        void VenueEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                lblVenueDetail.TextColor = Color.Transparent;
            }
            else
            {
                lblVenueDetail.TextColor = Color.FromHex("#757A92");
            }
        }
    }
}
