/*
 * Screen for creating a new group or editing an existing one, chosen by the constructor's page
 * argument. "Update" preloads the group's name, members, interests and icon into the shared view
 * models, and any other value clears them. Each time the page appears, it rebuilds the member and
 * interest summary labels from the current selection lists. Tap handlers open member and interest
 * pickers modally or close the page, guarded by a shared tap counter. A pop-up offers taking,
 * picking or removing a group photo, which is shown in imgGroup and also kept in App.ImageStream.
 */
using System;
using System.Text;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValleRo
{
    public partial class CreateGroupPage : BaseContentPage
    {
        /// <summary>
        /// Bound as the page's BindingContext; holds the group being edited and the user and
        /// interest selection lists that the labels summarize.
        /// </summary>
        readonly ProfileViewModel profileViewModel;
        readonly CreateEventViewModel createEventViewModel;
        /// <summary>
        /// Zero when idle and one while a guarded navigation is awaited; the guarded handlers do
        /// nothing while it is one.
        /// </summary>
        int _tapCount;
        /// <summary>
        /// "Update" selects edit mode in SetValues; any other string, including null, gives create
        /// mode.
        /// </summary>
        readonly string pageType;

        /// <summary>
        /// SetValues runs here, once, after InitializeComponent, because it writes to controls such
        /// as imgGroup and btnCreateGroup that exist only after the XAML is loaded.
        /// </summary>
        public CreateGroupPage(string page)
        {
            InitializeComponent();
            profileViewModel = ServiceContainer.Resolve<ProfileViewModel> ();
            createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel> ();
            BindingContext = profileViewModel;
            pageType = page;
            SetValues ();
        }

        /// <summary>
        /// Labels are rebuilt here rather than in the constructor so that they also reflect
        /// selections changed while a modal picker was on top of this page.
        /// </summary>
        protected override void OnAppearing ()
        {
            SetLabelUserText ();
            SetLabelIntrestText ();
        }

        private void SetValues()
        {
            // Each branch clears the selection lists first, so selections left from an earlier
            // visit do not carry over; in edit mode they are then refilled from the group's
            // current members and interests.
            if (pageType == "Update") {
                profileViewModel.NewGroupName = profileViewModel.GroupName;
                profileViewModel.SelectedUsersList.Clear ();
                createEventViewModel.listSelectedInterest.Clear ();
                profileViewModel.SelectedIntrestsList.Clear ();
                foreach (var user in profileViewModel.GroupUserList) {
                    profileViewModel.SelectedUsersList.Add (user);
                }
                imgGroup.Source = PageHelper.GetGroupImage (profileViewModel.GroupIcon);
                // Each interest goes into both the event view model's list and the profile view
                // model's list, keeping the two with the same content and order.
                foreach (var interest in profileViewModel.GroupInterestList) {
                    createEventViewModel.listSelectedInterest.Add (interest);
                    profileViewModel.SelectedIntrestsList.Add (interest);
                }
                btnCreateGroup.Text = "Update Group";
                lblHeader.Text = "Update a Group";
            } else {
                profileViewModel.NewGroupName = string.Empty;
                profileViewModel.SelectedUsersList.Clear ();
                createEventViewModel.listSelectedInterest.Clear ();
                profileViewModel.SelectedIntrestsList.Clear ();
                btnCreateGroup.Text = "Create Group";
                lblHeader.Text = "Create a Group";        
            }
        }

        private void SetLabelUserText()
        {
            // Builds a comma-separated list of user names. For example, "Ann" and "Bo" give "Ann,
            // Bo, ", Trim gives "Ann, Bo," and removing the last character gives "Ann, Bo". The
            // list is not empty here, so the trimmed string always has at least the comma to
            // remove.
            if (profileViewModel.SelectedUsersList != null && profileViewModel.SelectedUsersList.Count > 0) {
                string users = string.Empty;
                StringBuilder strb = new StringBuilder ();
                foreach (var user in profileViewModel.SelectedUsersList) {
                    strb.Append (user.UserName + ", ");
                }
                users = strb.ToString ().Trim ();
                lblUsers.Text = users.Remove (users.Length - 1);
                profileViewModel.LabelSmallUserTextColor = Color.FromHex ("#5e6580");
            } else {
                // With no users selected, the small caption is made transparent and the main label
                // shows the prompt instead.
                profileViewModel.LabelSmallUserTextColor = Color.Transparent;            
                lblUsers.Text = "Add People";
            }
        }

        private void SetLabelIntrestText()
        {
            // Same joining as SetLabelUserText, using each interest's title; here the caption
            // colour is set on the control directly instead of through the view model.
            if (profileViewModel.SelectedIntrestsList != null && profileViewModel.SelectedIntrestsList.Count > 0) {
                string intrests = string.Empty;
                StringBuilder strb = new StringBuilder ();
                foreach (var interest in profileViewModel.SelectedIntrestsList) {
                    strb.Append (interest.title + ", ");
                }
                intrests = strb.ToString ().Trim ();
                lblInterests.Text = intrests.Remove (intrests.Length - 1);
                lblSmallInterests.TextColor = Color.FromHex ("#5e6580");
            } else {
                lblSmallInterests.TextColor = Color.Transparent;              
                lblInterests.Text = "Interests";
            }
        }

        async void Intrests_Tapped (object sender, EventArgs e)
        {
            // The counter is reset only after the push completes, so a second tap during the
            // transition does not open a second picker.
            if (_tapCount < 1) {
                _tapCount = 1;
                await Navigation.PushModalAsync (new ManageInterestPage("GroupPage"));
                _tapCount = 0;
            }
        }

        async void Users_Tapped (object sender, EventArgs e)
        {
            if (_tapCount < 1) {
                _tapCount = 1;
                await Navigation.PushModalAsync (new AddUserPage ());
                _tapCount = 0;
            }
        }

        async void Cancel_Tapped (object sender, EventArgs e)
        {
            if (_tapCount < 1) {
                _tapCount = 1;
                await Navigation.PopModalAsync ();
                _tapCount = 0;
            }
        }

        /// <summary>
        /// Unlike Cancel_Tapped, this also clears the event view model's fields, and only after the
        /// pop has finished.
        /// </summary>
        async void Back_Tapped (object sender, EventArgs e)
        {
            if (_tapCount < 1) {
                _tapCount = 1;
                await Navigation.PopModalAsync ();
                createEventViewModel.ClearFields();              
                _tapCount = 0;
            }
        }

        /// <summary>
        /// Only shows the photo pop-up; each of its buttons hides it again.
        /// </summary>
        void Camera_Clicked (object sender, EventArgs e)
        {
            grdOverlayCamera.IsVisible = true;
            stackCameraPopUp.IsVisible = true;
        }

        void CameraCancel_Clicked (object sender, EventArgs e)
        {
            grdOverlayCamera.IsVisible = false;
            stackCameraPopUp.IsVisible = false;
        }

        /// <summary>
        /// Checks connectivity first, then hides the pop-up and shows loading before checking for a
        /// camera. Each path that sets IsLoading to true sets it back to false, including a
        /// cancelled capture, which returns a null file.
        /// </summary>
        async void Take_Photo_Tapped (object sender, EventArgs e)
        {
            try {
                if (_tapCount < 1) {
                    if (CrossConnectivity.Current.IsConnected) {

                        profileViewModel.IsLoading = true;
                        grdOverlayCamera.IsVisible = false;
                        stackCameraPopUp.IsVisible = false;
                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported) {
                            await this.DisplayAlert ("No Camera", "No camera available.", "OK");
                            profileViewModel.IsLoading = false;
                            _tapCount = 0;
                            return;
                        } else {
                            var cameraFile =  await CrossMedia.Current.TakePhotoAsync (new StoreCameraMediaOptions {
                                PhotoSize = PhotoSize.Small,
                                CustomPhotoSize = 50,
                                CompressionQuality = 50
                            });
                            if (cameraFile is null) {
                                profileViewModel.IsLoading = false;
                                _tapCount = 0;
                                return;
                            }
                            // App.ImageStream keeps one stream of the photo, while the image
                            // source opens a separate stream when it loads and disposes the media
                            // file at that point.
                            App.ImageStream = cameraFile.GetStream();
                            imgGroup.Source = ImageSource.FromStream (() => {
                                var stream = cameraFile.GetStream ();
                                cameraFile.Dispose ();

                                return stream;
                            });
                            profileViewModel.IsLoading = false;                                                                                                                                           
                        }
                    } else {
                        await this.DisplayAlert ("Alert", "Connection Problem", "OK");
                        _tapCount = 0;
                    }  
                }
            } catch (Exception) {
                // Any exception in the sequence resets the loading flag and the counter before the
                // alert is shown.
                profileViewModel.IsLoading = false;
                _tapCount = 0;           
                await this.DisplayAlert ("Alert", "Something went wrong, please try again after some time.", "OK");
            }
        }

        /// <summary>
        /// Same flow as Take_Photo_Tapped, but selects an existing photo from the gallery; a null
        /// result means the picker was closed without a choice.
        /// </summary>
        async void Pick_Photo_Tapped (object sender, EventArgs e)
        {
            try {
                if (_tapCount < 1) {
                    if (CrossConnectivity.Current.IsConnected) {
                        
                        profileViewModel.IsLoading = true;
                        grdOverlayCamera.IsVisible = false;
                        stackCameraPopUp.IsVisible = false;
                        if (!CrossMedia.Current.IsPickPhotoSupported) {
                            await this.DisplayAlert ("Not Allowed", "Not allowed to access gallery.", "OK");
                            profileViewModel.IsLoading = false;
                            _tapCount = 0;
                            return;
                        } else {
                            var galleryFile = await CrossMedia.Current.PickPhotoAsync (new PickMediaOptions {
                                PhotoSize = PhotoSize.Small,
                                CustomPhotoSize = 50,
                                CompressionQuality = 50
                            });
                            if (galleryFile is null) {
                                profileViewModel.IsLoading = false;                         
                                _tapCount = 0;
                                return;
                            }
                            App.ImageStream = galleryFile.GetStream ();
                            imgGroup.Source = ImageSource.FromStream (() => {
                                var stream = galleryFile.GetStream ();
                                galleryFile.Dispose ();
                                return stream;
                            });
                            profileViewModel.IsLoading = false;                                                                  
                        }
                    } else {
                        await this.DisplayAlert ("Alert", "Connection Problem", "OK");
                        _tapCount = 0;
                    }
                }
            } catch (Exception) {
                profileViewModel.IsLoading = false;
                _tapCount = 0;           
                await this.DisplayAlert ("Alert", "Something went wrong, please try again after some time.", "OK");
            }
        }

        /// <summary>
        /// Clears the stored image name, shows the bundled default picture and disposes any stream
        /// held in App.ImageStream.
        /// </summary>
        void Delete_Photo_Tapped (object sender, EventArgs e)
        {
            try {
                if (_tapCount < 1) {
                    grdOverlayCamera.IsVisible = false;
                    stackCameraPopUp.IsVisible = false;
                    profileViewModel.groupImage = string.Empty;
                    imgGroup.Source = "eventDefaultImage.png";
                    if (App.ImageStream != null) {
                        App.ImageStream.Dispose ();
                    }
                    _tapCount = 0;
                }
            } catch (Exception) {
                _tapCount = 0;           
            }  
        }

        void Cancel_Popup_Clicked (object sender, EventArgs e)
        {
            grdOverlayCamera.IsVisible = false;
            stackCameraPopUp.IsVisible = false;
        }     
    }
}
