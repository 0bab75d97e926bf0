/*
 * Drives a review screen for an event being created or updated. The user can edit details held in
 * a CreateEventViewModel and choose or remove an event picture. The view model comes from
 * ServiceContainer, and OnAppearing repaints the image, description, RSVP date, privacy switch,
 * headers and up to three group tiles every time the page shows, so edits made on pushed modal
 * pages appear on return. Picture data is kept between visits in App.ImageByteStream and
 * App.ImageStream; the photo handlers fill them and Delete_Photo_Tapped clears them. Navigation
 * handlers share _tapCount as a double-tap guard and check connectivity before moving, while
 * App.CurrentActivePageName picks create or update wording and back behavior.
 */
using System;
using System.IO;
using ImageCircle.Forms.Plugin.Abstractions;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValleRo
{
    public partial class EventReviewPage : BaseContentPage
    {
        /// <summary>
        /// View model resolved once in the constructor and also set as BindingContext, so XAML
        /// bindings and the code-behind handlers read and write the same instance.
        /// </summary>
        private readonly CreateEventViewModel createEventViewModel;
        /// <summary>
        /// Shared re-entry guard for the tap handlers: a handler runs only while it is below 1,
        /// raises it for the duration of its awaited work, and resets it with Constant.NumValue0 on
        /// every exit path it handles. OnAppearing also resets it, so returning to the page always
        /// reopens the guard.
        /// </summary>
        private int _tapCount;
        public EventReviewPage()
        {
            InitializeComponent();
            // Resolved before BindingContext is assigned, because any bindings in the XAML need
            // the view model to evaluate against.
            createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
            BindingContext = createEventViewModel;
            SetScreenDesign();
            // Picking a date in the picker refreshes the caption label through the same handler
            // that RSVPDate_Focused calls directly.
            dtPkrRsvpDate.DateSelected += RsvpDate_PropertyChanged;
            // The event name label gets 60% of the screen width; with App.ScreenWidth at 400, the
            // request is 240.
            lblEventName.WidthRequest = App.ScreenWidth * 0.6;
        }

        protected override void OnAppearing()
        {
            try
            {

                // Clears any guard left raised while a modal page was open, so taps work again
                // after returning.
                _tapCount = 0;
                // Picture precedence: bytes captured in this session come first, then an image
                // name stored on the view model, then the bundled default. A fresh MemoryStream
                // wraps the bytes because the stream source is consumed when the image loads.
                if (App.ImageByteStream != null && App.ImageByteStream.Length != 0)
                {
                    App.ImageStream = new MemoryStream(App.ImageByteStream);
                    eventImage.Source = ImageSource.FromStream(() => { return App.ImageStream; });
                }
                else if (!string.IsNullOrEmpty(createEventViewModel.eventImage))
                {
                    eventImage.Source = PageHelper.GetEventImage(createEventViewModel.eventImage);
                }
                else
                {
                    eventImage.Source = "eventDefaultImage.png"; 
                }
                if (!string.IsNullOrEmpty(createEventViewModel.Description))
                {
                    editorDetails.Text = createEventViewModel.Description;
                }
                // Only a close date later than now is treated as chosen. It then gets a visible
                // caption, the long form "weekday, month name, two-digit day, four-digit year",
                // and sets isRsvpDateSelected.
                dtPkrRsvpDate.Date = createEventViewModel.RsvpCloseDate;
                if (createEventViewModel.RsvpCloseDate > DateTime.Now)
                {
                    lblRsvpCloseDateSmall.TextColor = Color.FromHex("#757A92");
                    lblRsvpCloseDate.Text = createEventViewModel.RsvpCloseDate.ToString("dddd, MMMM dd, yyyy");
                    createEventViewModel.isRsvpDateSelected = true;
                }
                // Only the private case is set here; for a public event the switch images keep
                // whatever visibility they already had.
                if (!createEventViewModel.isPublicEvent)
                {
                    imgSwitchActive.IsVisible = true;
                    imgSwitchInActive.IsVisible = false;
                }
                SetHeaders();
                // Called on every appearance so that group changes made on the selection page are
                // redrawn.
                GetSelectedGroups();
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// In Profile mode the page reads as an update and hides Cancel; in every other mode it
        /// reads as a create with Cancel shown.
        /// </summary>
        private void SetHeaders()
        {
            if (App.CurrentActivePageName == ActivePage.Profile)
            {
                lblHeader.Text = "Update an Event";
                btnMain.Text = "Update";
                btnCancel.IsVisible = false;
            }
            else
            {
                lblHeader.Text = "Create an Event";
                btnMain.Text = "Create";
                btnCancel.IsVisible = true;
            }
        }

        private void SetScreenDesign()
        {
            // Corner radius of the image options frame is 3 on Android and 7 on other platforms.
            frameImageOptions.CornerRadius = Device.OS == TargetPlatform.Android ? 3 : 7;
        }

        /// <summary>
        /// Rebuilds the group preview row: the container is emptied, then a new three-column grid
        /// gets one tile per selected group in row 0.
        /// </summary>
        private void GetSelectedGroups()
        {
            try
            {
                grid.Children.Clear();
                Grid grd = new Grid()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                };
                // Star widths 33/34/33 split the row into near-equal thirds that together fill the
                // width.
                grd.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(33, GridUnitType.Star) });
                grd.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(34, GridUnitType.Star) });
                grd.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(33, GridUnitType.Star) });

                // Group i goes into column i. With five selected groups, groups 0 to 2 fill the
                // columns and the loop stops, so groups 3 and 4 are not shown here. With none, an
                // empty grid is still added.
                for (int i = 0; i < createEventViewModel.SelectedGroupList.Count; i++)
                {
                    StackLayout stackLayout = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        Spacing = 4,
                    };
                    // Every tile uses the same bundled group icon; only the two labels below it
                    // differ per group.
                    var circleImg = new CircleImage
                    {
                        HeightRequest = 50,
                        WidthRequest = 50,
                        Aspect = Aspect.AspectFill,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Start,
                        Source = "smartGroup.png",
                    };
                    var lblGroupName = new ExtendedLabel()
                    {
                        FontFace = FontFace.NewYork1960,
                        Text = createEventViewModel.SelectedGroupList[i].GroupName,
                        LineBreakMode = LineBreakMode.TailTruncation,
                        HorizontalOptions = LayoutOptions.Center,
                        FontSize = 11,
                        TextColor = Color.FromHex("#434343"),
                    };
                    var lblMemberCount = new ExtendedLabel()
                    {
                        FontFace = FontFace.London1960,
                        Text = createEventViewModel.SelectedGroupList[i].GroupMembers,
                        LineBreakMode = LineBreakMode.TailTruncation,
                        HorizontalOptions = LayoutOptions.Center,
                        FontSize = 9,
                        TextColor = Color.FromHex("#5e6580"),
                    };
                    stackLayout.Children.Add(circleImg);
                    stackLayout.Children.Add(lblGroupName);
                    stackLayout.Children.Add(lblMemberCount);
                    // Places the tile at column i, row 0 of the three-column grid.
                    grd.Children.Add(stackLayout, i, 0);

                    // Stops after the third tile because the grid defines only three columns.
                    if (i == 2)
                        break;

                }
                // The row of tiles is added to the container once, after all its columns are filled.
                grid.Children.Add(grd);

            }
            catch (Exception ex)
            {

            }
        }

        private void RSVPDate_Focused(object sender, FocusEventArgs e)
        {
            // Reuses the date handler directly. The constructed event args are ignored, because
            // the handler reads RsvpCloseDate from the view model.
            RsvpDate_PropertyChanged(dtPkrRsvpDate, new DateChangedEventArgs(DateTime.Now.AddDays(-1),createEventViewModel.RsvpCloseDate));
        }

        private async void Back_Tapped(object sender, EventArgs e)
        {
            try
            {
                // A second tap during the await is dropped, since the guard is already raised.
                if (_tapCount < 1)
                {
                    _tapCount = Constant.NumValue1;
                    // With no connection the page stays put, the alert is shown, and the guard is
                    // lowered so the user can retry.
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        await DisplayAlert("Alert", "Connection Problem", "OK");
                        _tapCount = Constant.NumValue0;
                        return;
                    }
                    // Both branches close this modal page; only the update path also clears the
                    // view model fields after returning.
                    if (App.CurrentActivePageName == ActivePage.Create)
                    {
                        await Navigation.PopModalAsync();
                        _tapCount = Constant.NumValue0;
                    }
                    else
                    {
                        await Navigation.PopModalAsync();
                        _tapCount = Constant.NumValue0;
                        createEventViewModel.ClearFields();
                    }
                }
            }
            catch (Exception ex)
            {
                
            }

        }

        /// <summary>
        /// Same guard and connectivity pattern as the other edit handlers; the guard is lowered
        /// once the date/time page has been pushed.
        /// </summary>
        private async void EditDateTime_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (_tapCount < 1)
                {
                    _tapCount = Constant.NumValue1;
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                        _tapCount = Constant.NumValue0;
                        return;
                    }
                    await Navigation.PushModalAsync(new EditEventDateTimePage());
                    _tapCount = Constant.NumValue0;
                }
            }
            catch (Exception ex)
            {
                _tapCount = Constant.NumValue0;
            }
        }

        private async void EditEventName_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (_tapCount < 1)
                {
                    _tapCount = Constant.NumValue1;
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                        _tapCount = Constant.NumValue0;
                        return;
                    }
                    // Opens the name page with true, and the guard is lowered after the push
                    // completes or, through the catch, if it throws.
                    await Navigation.PushModalAsync(new EventNamePage(true));
                    _tapCount = Constant.NumValue0;
                }
            }
            catch (Exception ex)
            {
                _tapCount = Constant.NumValue0;
            }
        }

        async void EditAddress_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (_tapCount < 1)
                {
                    _tapCount = Constant.NumValue1;
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                        _tapCount = Constant.NumValue0;
                        return;
                    }
                    // Opens the location search with the "Event" context and true, using the same
                    // guard pattern as the other edit handlers.
                    await Navigation.PushModalAsync(new SearchLocationPage("Event", true));
                    _tapCount = Constant.NumValue0;
                }
            }
            catch (Exception ex)
            {
                _tapCount = Constant.NumValue0;
            }
        }

        private async void EditInterests_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (_tapCount < 1)
                {
                    _tapCount = Constant.NumValue1;
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                        _tapCount = Constant.NumValue0;
                        return;
                    }
                    // Opens interest management with the "ManageEvents" context; changes come back
                    // through the shared view model.
                    await Navigation.PushModalAsync(new ManageInterestPage("ManageEvents"));
                    _tapCount = Constant.NumValue0;
                }
            }
            catch (Exception ex)
            {
                _tapCount = Constant.NumValue0;
            }
        }

        /// <summary>
        /// Shows the dimming overlay and the photo options popup. The take, pick, delete and cancel
        /// handlers each hide both again.
        /// </summary>
        private void Camera_Tapped(object sender, EventArgs e)
        {
            grdOverlayDialog.IsVisible = true;
            stackPopUp.IsVisible = true;
        }

        /// <summary>
        /// Floating caption: the small label goes transparent while the entry is empty and takes
        /// the caption color once it has text.
        /// </summary>
        private void RsvpEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                lblRsvpSmall.TextColor = Color.Transparent;
            }
            else
            {
                lblRsvpSmall.TextColor = Color.FromHex("#757A92");
            }
        }

        private void RsvpDate_Tapped(object sender, EventArgs e)
        {
            // Runs on the UI thread. Unfocusing first lets Focus open the picker again even when
            // it already has focus.
            Device.BeginInvokeOnMainThread(() =>
           {
               if (dtPkrRsvpDate.IsFocused)
               {
                   dtPkrRsvpDate.Unfocus();
               }
               dtPkrRsvpDate.Focus();
           });
        }

        /// <summary>
        /// Reads RsvpCloseDate from the view model rather than e.NewDate, marks the date as chosen
        /// and makes its caption visible.
        /// </summary>
        private void RsvpDate_PropertyChanged(object sender, DateChangedEventArgs e)
        {
            lblRsvpCloseDateSmall.TextColor = Color.FromHex("#757A92");
            lblRsvpCloseDate.Text = createEventViewModel.RsvpCloseDate.ToString("dddd, MMMM dd, yyyy");
            createEventViewModel.isRsvpDateSelected = true;
        }

        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                lblDetailsSmall.TextColor = Color.Transparent;
            }
            else
            {
                // Length cap: when the text grows past Constant.NumValue98 characters, the
                // previous text is restored. That assignment raises TextChanged again with text
                // that is within the limit.
                if(editorDetails.Text.Length>Constant.NumValue98)
                {
                    editorDetails.Text = e.OldTextValue;
                }
                else
                {
                    editorDetails.Text = e.NewTextValue; 
                }
                lblDetailsSmall.TextColor = Color.FromHex("#757A92");
            }

            // Runs on every change, including an emptied editor, so Description always mirrors the
            // editor text.
            createEventViewModel.Description = editorDetails.Text;
        }

        private void Switch_Tapped(object sender, EventArgs e)
        {
            // The two switch images are always toggled opposite to each other alongside the flag.
            // The active image means a private event, matching the check in OnAppearing.
            imgSwitchActive.IsVisible = !imgSwitchActive.IsVisible;
            imgSwitchInActive.IsVisible = !imgSwitchInActive.IsVisible;
            createEventViewModel.isPublicEvent = !createEventViewModel.isPublicEvent;
        }

        private void SeeAll_Tapped(object sender, EventArgs e)
        {
            try
            {
                // In create mode this returns to the previous modal page. Otherwise it opens group
                // selection in edit form and clears IsEditableEvent.
                if (App.CurrentActivePageName == ActivePage.Create)
                {
                    Navigation.PopModalAsync();
                }
                else
                {
                    Navigation.PushModalAsync(new SelectGroupForEventPage(true));
                    createEventViewModel.IsEditableEvent = false;
                }
            }
            catch (Exception ex)
            {
                
            }
        }

        private async void Take_Photo_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (_tapCount < 1)
                {
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        await DisplayAlert("Alert", "Connection Problem", "OK");
                        _tapCount = Constant.NumValue0;
                        return;
                    }
                    // IsLoading is raised before the camera opens, and every exit path below
                    // lowers it again.
                    createEventViewModel.IsLoading = true;
                    grdOverlayDialog.IsVisible = false;
                    stackPopUp.IsVisible = false;
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await DisplayAlert("No Camera", "No camera available.", "OK");
                        createEventViewModel.IsLoading = false;
                       _tapCount = Constant.NumValue0;
                        return;
                    }

                    // Returns null when the user cancels the camera, which the next check handles
                    // as a quiet exit.
                    var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        PhotoSize = PhotoSize.Small,
                        CustomPhotoSize = Constant.NumValue50,
                        CompressionQuality = Constant.NumValue50,

                    });

                    if (file == null)
                    {
                        createEventViewModel.IsLoading = false;
                       _tapCount = Constant.NumValue0;
                        return;
                    }
                    // The picture is kept in two forms on App: a live stream and a byte copy from
                    // ReadFully. OnAppearing rebuilds the image from the bytes on a later visit.
                    App.ImageStream = file.GetStream();
                    App.ImageByteStream = PageHelper.ReadFully(file.GetStream());                   
                    // The image source opens its own stream and then disposes the media file, so
                    // the file is released once the image has loaded.
                    eventImage.Source = ImageSource.FromStream(() =>
                    {
                        var stream = file.GetStream();
                        file.Dispose();
                        return stream;
                    });
                    // Clears the stored image name, so the view model no longer refers to an
                    // earlier picture; the new one exists only in App.ImageByteStream.
                    createEventViewModel.eventImage=string.Empty;
                    createEventViewModel.IsLoading = false;
                }
            }
            catch (Exception ex)
            {
                createEventViewModel.IsLoading = false;
                _tapCount = Constant.NumValue0;
                await DisplayAlert("No Camera", "No camera available.", "OK");
            }
        }

        /// <summary>
        /// Mirrors Take_Photo_Tapped but picks from the gallery: the same loading flag,
        /// null-on-cancel exit and App stream handling apply.
        /// </summary>
        private async void Pick_Photo_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (_tapCount < 1)
                {
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        await DisplayAlert("Alert", "Connection Problem", "OK");
                        _tapCount = Constant.NumValue0;
                        return;
                    }
                    createEventViewModel.IsLoading = true;
                    grdOverlayDialog.IsVisible = false;
                    stackPopUp.IsVisible = false;
                    if (!CrossMedia.Current.IsPickPhotoSupported)
                    {
                        await DisplayAlert("Not Allowed", "Not allowed to access gallery.", "OK");
                        createEventViewModel.IsLoading = false;
                        _tapCount = Constant.NumValue0;
                        return;
                    }
                    var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                    {
                        PhotoSize = PhotoSize.Small,
                        CustomPhotoSize = Constant.NumValue50,
                        CompressionQuality = Constant.NumValue50,
                    });
                    if (file == null)
                    {
                        createEventViewModel.IsLoading = false;
                        _tapCount = Constant.NumValue0;
                        return;
                    }
                    // Stores both stream forms on App so the picked picture survives the page
                    // disappearing and reappearing.
                    App.ImageStream = file.GetStream();
                    App.ImageByteStream = PageHelper.ReadFully(file.GetStream());
                    eventImage.Source = ImageSource.FromStream(() =>
                    {
                        var stream = file.GetStream();
                        file.Dispose();
                        return stream;
                    });
                    createEventViewModel.eventImage=string.Empty;
                    createEventViewModel.IsLoading = false;

                 }
            }
            catch (Exception ex)
            {
                createEventViewModel.IsLoading = false;
                _tapCount = Constant.NumValue0;
                await DisplayAlert("Not Allowed", "Not allowed to access gallery.", "OK");
            }
        }

        /// <summary>
        /// Resets the picture to the default image and drops the session copy. With
        /// App.ImageByteStream null and the name empty, OnAppearing also falls through to the
        /// default image.
        /// </summary>
        private void Delete_Photo_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (_tapCount < 1)
                {
                    grdOverlayDialog.IsVisible = false;
                    stackPopUp.IsVisible = false;
                    createEventViewModel.eventImage = string.Empty;
                    eventImage.Source = "eventDefaultImage.png"; 
                    if (App.ImageStream != null)
                    {
                        // Only disposes the live stream; the reference on App is left in place,
                        // and OnAppearing's check uses the byte copy instead.
                        App.ImageStream.Dispose();
                    }
                    if (App.ImageByteStream != null)
                    {
                        App.ImageByteStream = null;
                    }
                    _tapCount = Constant.NumValue0;
                }
                
            }
            catch (Exception ex)
            {
                
            }
        }

        private void Cancel_Popup_Clicked(object sender, EventArgs e)
        {
            grdOverlayDialog.IsVisible = false;
            stackPopUp.IsVisible = false;
        }

        /// <summary>
        /// Clears every view-model field, then replaces the whole root with a new navigation page
        /// on MainPage in create mode, discarding the modal stack.
        /// </summary>
        private void Cancel_Clicked(object sender, EventArgs e)
        {
            createEventViewModel.ClearFields();
            Application.Current.MainPage = new NavigationPage(new MainPage(ActivePage.Create));
        }
    }
}
