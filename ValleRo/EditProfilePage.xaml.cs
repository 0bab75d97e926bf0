/*
 * Shows and edits the signed-in user's profile. The constructor resolves the shared
 * ProfileViewModel and AuthenticationViewModel, binds the page to the profile view model and fills
 * the entries from the first item of its UserDetailsList. Tap handlers share the _tapCount field
 * as a busy guard: each handler does its work only while the field is zero, and resets it when
 * done or on most failures. The location shown comes from the view model's UpdatedUserLocation,
 * falling back to App.UserLocation, and is read again in OnAppearing. Saving sends an OTP when the
 * mobile number changed and stores the details otherwise; the photo handlers put the chosen image
 * into App.ImageStream and the preview.
 */
using System;
using System.Text;
using Plugin.Connectivity;
using Plugin.Media;
using Xamarin.Forms;

namespace ValleRo
{
    public partial class EditProfilePage : BaseContentPage
    {
        /// <summary>
        /// Busy guard shared by the tap handlers; zero means idle, and a handler skips its work
        /// while the field is one or more.
        /// </summary>
        int _tapCount;
        readonly ProfileViewModel profileViewModel;
        readonly AuthenticationViewModel authenticationViewModel;

        /// <summary>
        /// Copies the first entry of UserDetailsList into the form; when the list is null or empty
        /// it does nothing, leaving the entries as the layout defines them.
        /// </summary>
        void GetUserDetails()
        {
            if (profileViewModel.UserDetailsList != null && profileViewModel.UserDetailsList.Count > 0)
            {
                txtFirstName.Text = !string.IsNullOrEmpty(profileViewModel.UserDetailsList[0].Firstname)
                                          ? profileViewModel.UserDetailsList[0].Firstname
                                          :
                                          string.Empty;

                txtLastName.Text = !string.IsNullOrEmpty(profileViewModel.UserDetailsList[0].Lastname)
                                         ? profileViewModel.UserDetailsList[0].Lastname
                                         :
                                         string.Empty;

                // A location held in UpdatedUserLocation but not yet saved takes priority over the
                // app-wide App.UserLocation.
                lblLocation.Text = !string.IsNullOrEmpty(profileViewModel.UpdatedUserLocation)
                                        ? profileViewModel.UpdatedUserLocation
                                        : App.UserLocation;

                // The small captions are hidden by a transparent colour, not by IsVisible, so they
                // keep their place in the layout while the field is empty.
                lblSmallLocation.TextColor = string.IsNullOrEmpty(lblLocation.Text) ? Color.Transparent : Color.FromHex("#5e6580");
                lblSmall.TextColor = string.IsNullOrEmpty(profileViewModel.UserDetailsList[0].Mobile) ? Color.Transparent : Color.FromHex("#5e6580");

                imgProfile.Source = !string.IsNullOrEmpty(profileViewModel.UserDetailsList[0].Image)
                                            ? PageHelper.GetUserImage(profileViewModel.UserDetailsList[0].Image)
                                            : "defaultProfileImage.png";

                // Stored numbers use the form +code-number: "+44-7911123456" splits into "+44" and
                // "7911123456", and trimming the plus gives country code 44. Only the first two
                // parts are used. A stored number without a dash leaves both entries as they were;
                // an empty one sets code 1 and clears the mobile entry.
                if (!string.IsNullOrEmpty(profileViewModel.UserDetailsList[0].Mobile))
                {
                    if (profileViewModel.UserDetailsList[0].Mobile.Contains("-"))
                    {
                        var countryInfo = profileViewModel.UserDetailsList[0].Mobile.Split('-');
                        if (countryInfo != null)
                        {
                            txtMobile.Text = countryInfo[1];
                            // An empty part before the dash, as in "-5551234567", falls back to
                            // country code 1.
                            txtCountryCode.Text = !string.IsNullOrEmpty(countryInfo[0])
                                                      ? countryInfo[0].TrimStart('+')
                                                      : "1";
                        }
                    }

                }
                else
                {
                    txtCountryCode.Text = "1";
                    txtMobile.Text = string.Empty;
                }

                // The email entry is hidden entirely when no email is stored.
                if (!string.IsNullOrEmpty(profileViewModel.UserDetailsList[0].Email))
                {
                    txtEmail.IsVisible = true;
                    txtEmail.Text = profileViewModel.UserDetailsList[0].Email;
                    
                }
                else
                {
                    txtEmail.IsVisible = false;   
                }
            }
        }

        /// <summary>
        /// Reads the location again each time the page reappears, so a value put into
        /// UpdatedUserLocation while another page was on top shows here.
        /// </summary>
        protected override void OnAppearing()
        {
			base.OnAppearing();
            lblLocation.Text = !string.IsNullOrEmpty(profileViewModel.UpdatedUserLocation)
                                       ? profileViewModel.UpdatedUserLocation
                                       : App.UserLocation;

            lblSmallLocation.TextColor = string.IsNullOrEmpty(lblLocation.Text) ? Color.Transparent : Color.FromHex("#5e6580");
            
        }

		/// <summary>
		/// The view models are resolved before GetUserDetails runs, because that method reads
		/// profileViewModel.
		/// </summary>
		public EditProfilePage()
        {
            InitializeComponent();
			profileViewModel = ServiceContainer.Resolve<ProfileViewModel>();
            authenticationViewModel = ServiceContainer.Resolve<AuthenticationViewModel>();
            BindingContext = profileViewModel;
			GetUserDetails();
        }

        /// <summary>
        /// Discards the unsaved location choice and closes this modal page; when offline it alerts
        /// and stays open. PopModalAsync is not awaited, so the guard and the loading flag are
        /// reset right away.
        /// </summary>
        void Cancel_Tapped(object sender, EventArgs e)
        {
            // The loading flag is set before the connectivity check and cleared at the end on both
            // branches.
            profileViewModel.IsLoading = true;
            if (CrossConnectivity.Current.IsConnected)
            {
                if (_tapCount < 1)
                {
                    _tapCount = 1;

                    profileViewModel.IsLoading = true;
                    profileViewModel.UpdatedUserLocation = string.Empty;
                    Navigation.PopModalAsync();
                    profileViewModel.IsLoading = false;

                    _tapCount = 0;
                }
            }
            else
            {
                App.Instance.Alert("Connection Problem", "Alert", "OK");
                _tapCount = 0;
            }
            profileViewModel.IsLoading = false;
        }

        /// <summary>
        /// Checks first name, country code, mobile and mobile length, in that order. The first
        /// check that fails resets the guard, shows an alert and hides the overlay, and the later
        /// checks are skipped.
        /// </summary>
        async void Save_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (_tapCount < 1)
                {
                    grdOverlayDialog.IsVisible = true;
                    _tapCount = _tapCount + 1;
                    if (string.IsNullOrEmpty(txtFirstName.Text))
                    {
                        _tapCount = 0;
                        await App.Instance.Alert("Please enter first name", "Alert", "OK");
                        grdOverlayDialog.IsVisible = false;
                    }
                    else if (string.IsNullOrEmpty(txtCountryCode.Text))
                    {
                        _tapCount = 0;
                        await App.Instance.Alert("Please enter country code", "Alert", "OK");
                        grdOverlayDialog.IsVisible = false;
                    }
                    else if (string.IsNullOrEmpty(txtMobile.Text))
                    {
                        _tapCount = 0;
                        await App.Instance.Alert("Please enter mobile number", "Alert", "OK");
                        grdOverlayDialog.IsVisible = false;
                    }
                    else if (txtMobile.Text.Length < 10)
                    {
                        _tapCount = 0;
                        await App.Instance.Alert("Invalid Mobile No.", "Alert", "OK");
                        grdOverlayDialog.IsVisible = false;
                    }
                    else
                    {
                        grdOverlayDialog.IsVisible = true;
                        var mobileNo = new StringBuilder();
                        profileViewModel.firstNameUser = txtFirstName.Text;
                        profileViewModel.lastNameUser = txtLastName.Text;
                        // The pending location becomes the app-wide one before the save path is
                        // chosen, on both paths.
                        App.UserLocation = !string.IsNullOrEmpty(profileViewModel.UpdatedUserLocation)
                                                     ? profileViewModel.UpdatedUserLocation
                                                     : App.UserLocation;

                        // The stored number is compared with the entries rebuilt as +code-number:
                        // code "1" and mobile "5551234567" give "+1-5551234567". A different
                        // stored number goes to OTP sending through authenticationViewModel
                        // instead of being saved here. A null stored number skips this branch and
                        // saves directly.
                        if (profileViewModel.UserDetailsList[0].Mobile != null && !profileViewModel.UserDetailsList[0].Mobile.Equals("+" + txtCountryCode.Text + "-" + txtMobile.Text))
                        {
                            authenticationViewModel.Mobile = txtMobile.Text;
                            authenticationViewModel.CountryCode = txtCountryCode.Text;
                            authenticationViewModel.SendOtp();
                            grdOverlayDialog.IsVisible = false;
                            _tapCount = 0;
                           
                        }
                        else
                        {
                            
                            // The view model gets the number in the same +code-number form that
                            // GetUserDetails parses.
                            profileViewModel.mobileUser = mobileNo.Append("+" + txtCountryCode.Text + "-" + txtMobile.Text).ToString();
                            profileViewModel.SaveUserDetails();
                            grdOverlayDialog.IsVisible = false;
                            _tapCount = 0;
                            
                        }
                    }
                }
            }
            catch (Exception)
            {
                _tapCount = 0;
                grdOverlayDialog.IsVisible = false;
            }
        }

        /// <summary>
        /// Keeps the mobile caption in step with typing, matching what GetUserDetails sets on load.
        /// </summary>
        void Mobile_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            lblSmall.TextColor = string.IsNullOrEmpty(e.NewTextValue) ? Color.Transparent : Color.FromHex("#5e6580");
        }

        /// <summary>
        /// Opens the location search modally when online; the guard is reset once the push
        /// completes.
        /// </summary>
        async void Location_Tapped(object sender, EventArgs e)
        {
            try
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
                        await Navigation.PushModalAsync(new SearchLocationPage("UpdateUserLocation", true));
                        _tapCount = 0;
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Shows the overlay and the photo options popup; the photo and cancel handlers below hide
        /// both again.
        /// </summary>
        void EditIcon_Tapped(object sender, EventArgs e)
        {
            grdOverlayDialog.IsVisible = true;
            stackPopUp.IsVisible = true;
        }

        /// <summary>
        /// Takes a camera photo resized with CustomPhotoSize 50 and CompressionQuality 50. When
        /// offline it only alerts and leaves the popup open.
        /// </summary>
        async void Take_Photo_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (_tapCount < 1)
                {
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        await DisplayAlert("Alert", "Connection Problem", "OK");
                        _tapCount = 0;
                    }
                    else
                    {
                        // The overlay and popup close before the camera opens, and IsLoading
                        // covers the wait.
                        profileViewModel.IsLoading = true;
                        grdOverlayDialog.IsVisible = false;
                        stackPopUp.IsVisible = false;
                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                        {
                            await DisplayAlert("No Camera", "No camera available.", "OK");
                            profileViewModel.IsLoading = false;
                            _tapCount = 0;
                        }
                        else
                        {
                            var editProfileFile = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                            {
                                PhotoSize = Plugin.Media.Abstractions.PhotoSize.Custom,
                                CustomPhotoSize = 50,
                                CompressionQuality = 50
                            });

                            // Plugin.Media returns null when the user cancels, so only the loading
                            // state and the guard are cleared.
                            if (editProfileFile == null)
                            {
                                profileViewModel.IsLoading = false;
                                _tapCount = 0;
                                return;
                            }

                            // Two streams are opened. App.ImageStream keeps one for other code to
                            // read, and the image source factory opens its own and then disposes
                            // the media file.
                            App.ImageStream = editProfileFile.GetStream();
                            imgProfile.Source = ImageSource.FromStream(() => { var stream = editProfileFile.GetStream(); editProfileFile.Dispose(); return stream; });
                            profileViewModel.IsLoading = false;
                        }
                    }
                }

            }
            catch (Exception)
            {
                profileViewModel.IsLoading = false;
                _tapCount = 0;
                await DisplayAlert("Alert", "Cannot fetch the data now. Please try again after some time", "OK");
            }
        }

        /// <summary>
        /// Follows the same flow as Take_Photo_Tapped but picks from the gallery, so it needs pick
        /// support rather than a camera.
        /// </summary>
        async void Pick_Photo_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (_tapCount < 1)
                {
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        await DisplayAlert("Alert", "Connection Problem", "OK");
                        _tapCount = 0;
                    }
                    else
                    {
                        grdOverlayDialog.IsVisible = false;
                        profileViewModel.IsLoading = true;
                        stackPopUp.IsVisible = false;
                        if (!CrossMedia.Current.IsPickPhotoSupported)
                        {
                            await DisplayAlert("Not Allowed", "Not allowed to access gallery.", "OK");
                            profileViewModel.IsLoading = false;
                            _tapCount = 0;
                        }
                        else
                        {

                            var editProfilePickedFile = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
                            {
                                PhotoSize = Plugin.Media.Abstractions.PhotoSize.Custom,
                                CustomPhotoSize = 50,
                                CompressionQuality = 50
                            });
                            // A null result from the picker, when the user cancels, clears only
                            // the loading state and the guard.
                            if (editProfilePickedFile == null)
                            {
                                profileViewModel.IsLoading = false;
                                _tapCount = 0;
                                return;
                            }

                            App.ImageStream = editProfilePickedFile.GetStream();
                            imgProfile.Source = ImageSource.FromStream(() => { var stream = editProfilePickedFile.GetStream(); editProfilePickedFile.Dispose(); return stream; });
                            profileViewModel.IsLoading = false;
                        }
                    }
                }
            }
            catch (Exception)
            {
                profileViewModel.IsLoading = false;
                _tapCount = 0;
                await DisplayAlert("Alert", "Cannot fetch the data now. Please try again after some time", "OK");
            }
        }

		/// <summary>
		/// Clears the stored image name, shows the default picture and disposes any stream left in
		/// App.ImageStream by a photo taken or picked earlier. Exceptions are swallowed.
		/// </summary>
		void Delete_Photo_Tapped(object sender, EventArgs e)
		{
            try
            {
				if (_tapCount < 1)
				{
					grdOverlayDialog.IsVisible = false;
					stackPopUp.IsVisible = false;
					profileViewModel.userImage = string.Empty;
                    imgProfile.Source = "defaultProfileImage.png";

                    if (App.ImageStream != null)
                    {
                        App.ImageStream.Dispose();
                    }
                    _tapCount = 0;
				}
            }
            catch (Exception)
            {
                // ignored
            }
		}

        /// <summary>
        /// Closes the photo popup and overlay without changing the image.
        /// </summary>
        void Cancel_Popup_Clicked(object sender, EventArgs e)
        {
			grdOverlayDialog.IsVisible = false;
			stackPopUp.IsVisible = false;
        }
    }
}
