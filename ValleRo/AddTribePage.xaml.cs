/*
 * Sets up a page that creates a new tribe or, when built with "Update", edits an existing one,
 * working on the shared ProfileViewModel resolved from the service container. The constructor
 * fills the view model's new-tribe fields and the captions. Each appearance rebuilds the member
 * label from SelectedUsersList, so members chosen on the modal AddUserPage show on return. A
 * camera pop-up lets the user take, pick or clear a tribe photo. A chosen photo's stream is kept
 * in App.ImageStream and also shown in tribeImage, while _tapCount acts as a one-at-a-time guard
 * shared by the tap handlers.
 */
namespace ValleRo
{
	using System;
	using System.Text;
	using Plugin.Connectivity;
	using Plugin.Media;
	using Plugin.Media.Abstractions;
	using Xamarin.Forms;

	public partial class AddTribePage : BaseContentPage
	{
		/// <summary>
		/// This is a shared instance, so edits made here and on AddUserPage land in the same lists.
		/// </summary>
		private readonly ProfileViewModel profileViewModel;
		/// <summary>
		/// Zero means no guarded tap is running, and handlers act only while it is below 1.
		/// </summary>
		private int _tapCount ;
		/// <summary>
		/// Only the exact value "Update" selects edit mode; any other value, null included, gives a
		/// fresh create form.
		/// </summary>
		private readonly string pageType;

		public AddTribePage(string page)
		{
			this.InitializeComponent();
			this.profileViewModel = ServiceContainer.Resolve<ProfileViewModel>();
			this.BindingContext = this.profileViewModel;
			this.pageType = page;
			// This runs after InitializeComponent because SetValues writes to named controls.
			this.SetValues();
		}

		protected override void OnAppearing()
		{
			// This runs on every appearance, not once, so the label shows users added on the modal
			// AddUserPage after it is popped.
			this.SetLabelUserText();
			if (Device.OS == TargetPlatform.Android)
			{
				this.stackBanner.Padding = new Thickness(0, 20, 20, 20);
			}
		}

		private void SetValues()
		{
			if (this.pageType == "Update")
			{
				// The name is cleared first because the loop below appends to it.
				this.profileViewModel.NewTribeName = string.Empty;
				// Drops the text before the first '-' and keeps the rest as it is; e.g.
				// "My Tribe-Run-Club" gives "Run-Club".
				if (this.profileViewModel.TribeName.Contains("My Tribe-"))
				{
					var splitTribeName = this.profileViewModel.TribeName.Split(new char[] { '-' }, 2);
					for (int i = 0; i < splitTribeName.Length; i++)
					{
						if (i >= 1)
						{
							this.profileViewModel.NewTribeName = this.profileViewModel.NewTribeName + splitTribeName[i];
						}                      
					}
				}
				else
				{
					// Names without the "My Tribe-" text are copied whole.
					this.profileViewModel.NewTribeName = this.profileViewModel.TribeName;
				}

				// The current members are copied into the selection, so the edit starts from them.
				this.profileViewModel.SelectedUsersList.Clear();

				foreach (UserInfo user in this.profileViewModel.TribeUserList)
				{
					this.profileViewModel.SelectedUsersList.Add(user);
				}
				
				///// Update Details
				this.tribeImage.Source = this.profileViewModel.TribeIcon;
				this.btnCreateTribe.Text = "Update Tribe";
				this.newTribeText.Text = "Update Tribe";
			}
			else
			{
				///////Clear Tribe Details
				this.profileViewModel.NewTribeName = string.Empty;
				// Create mode clears both selections, so leftovers from an earlier tribe do not
				// carry over.
				this.profileViewModel.SelectedUsersList.Clear();
				this.profileViewModel.SelectedIntrestsList.Clear();
				this.btnCreateTribe.Text = "Create Tribe";
				this.newTribeText.Text = "New Tribe";
			}
		}

		private void SetLabelUserText()
		{
			if (this.profileViewModel.SelectedUsersList != null && this.profileViewModel.SelectedUsersList.Count > 0)
			{
				string updateUsers = string.Empty;
				StringBuilder sb = new StringBuilder();
				foreach (UserInfo user in this.profileViewModel.SelectedUsersList)
				{
					sb.Append(user.UserName + ", ");
				}

				// Each name is followed by ", ", so Trim removes the final space and Remove drops
				// the trailing comma; e.g. users Ann and Bob give "Ann, Bob, ", then "Ann, Bob,",
				// then "Ann, Bob".
				updateUsers = sb.ToString().Trim();
				this.lblUsers.Text = updateUsers.Remove(updateUsers.Length - 1);
				// The small caption is coloured only when there are members and made transparent
				// otherwise, the same rule Tribe_TextChanged uses.
				this.lblSmallUsers.TextColor = Color.FromHex("#5e6580");
			}
			else
			{
				this.lblSmallUsers.TextColor = Color.Transparent;
				this.lblUsers.Text = "Add People";
			}
		}

		private async void Back_Tapped(object sender, EventArgs e)
		{
			// The guard keeps a double tap from popping twice, and it is reset after the pop
			// completes.
			if (this._tapCount < 1)
			{
				this._tapCount = 1;
				await this.Navigation.PopModalAsync();
				this._tapCount = 0;
			}
		}

		private async void Tribe_Users_Tapped(object sender, EventArgs e)
		{
			if (this._tapCount < 1)
			{
				this._tapCount = 1;
				// Awaited, so the guard stays set until the page is open and a second tap cannot
				// open another.
				await this.Navigation.PushModalAsync(new AddUserPage());
				this._tapCount = 0;
			}
		}

		private void Camera_Clicked(object sender, EventArgs e)
		{
			this.grdOverlayCamera.IsVisible = true;
			this.stackCameraPopUp.IsVisible = true;
		}

		private void CameraCancel_Clicked(object sender, EventArgs e)
		{
			this.grdOverlayCamera.IsVisible = false;
			this.stackCameraPopUp.IsVisible = false;
		}

		private async void Take_Photo_Tapped(object sender, EventArgs e)
		{
			try
			{
				if (this._tapCount < 1)
				{
					// The offline check comes before the loading flag is set, so nothing needs
					// undoing on this path.
					if (!CrossConnectivity.Current.IsConnected)
					{
						await this.DisplayAlert("Alert", "Connection Problem", "OK");
						this._tapCount = 0;
					}
					else
					{
						this.profileViewModel.IsLoading = true;
						this.grdOverlayCamera.IsVisible = false;
						this.stackCameraPopUp.IsVisible = false;
						if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
						{
							var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
							{
								PhotoSize = PhotoSize.Small,
								CustomPhotoSize = 50,
								CompressionQuality = 50                   
							});

							if (file != null)
							{
								// GetStream is called twice: one stream goes to App.ImageStream,
								// which Delete_Photo_Tapped disposes, and the lambda opens another
								// for the image.
								App.ImageStream = file.GetStream();
								this.tribeImage.Source = ImageSource.FromStream(() =>
								{
									var stream = file.GetStream();
									// The MediaFile is disposed after it has opened the stream the
									// lambda returns.
									file.Dispose();
									return stream;
								});
							}
							else
							{
								// A null file means the user backed out, so loading is turned off
								// and the guard is reset.
								this.profileViewModel.IsLoading = false;
								this._tapCount = 0;
								return;
							}
						}
						else
						{
							await this.DisplayAlert("No Camera", "No camera available.", "OK");
							this.profileViewModel.IsLoading = false;
							this._tapCount = 0;
							return;
						}
						this.profileViewModel.IsLoading = false;
					}
				}
			}
			catch (Exception)
			{
				// Any failure in the media or alert calls ends here, with loading turned off and
				// the guard reset before the message.
				this.profileViewModel.IsLoading = false;
				this._tapCount = 0;
				await this.DisplayAlert("Alert", "Something went wrong, please try again after some time.", "OK");
			}
		}

		private async void Pick_Photo_Tapped(object sender, EventArgs e)
		{
			try
			{
				if (this._tapCount < 1)
				{
					if (!CrossConnectivity.Current.IsConnected)
					{
						await this.DisplayAlert("Alert", "Connection Problem", "OK");
						this._tapCount = 0;
					}
					else
					{
						this.profileViewModel.IsLoading = true;
						this.grdOverlayCamera.IsVisible = false;
						this.stackCameraPopUp.IsVisible = false;
						// Unlike taking a photo, only picking support is checked here, not whether
						// a camera exists.
						if (CrossMedia.Current.IsPickPhotoSupported)
						{
							var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
							{
								PhotoSize = PhotoSize.Small,
								CustomPhotoSize = 50,
								CompressionQuality = 50
							});

							if (file != null)
							{
								App.ImageStream = file.GetStream();
								
								this.tribeImage.Source = ImageSource.FromStream(() =>
								{
									var stream = file.GetStream();
									file.Dispose();
									return stream;
								});
							}
							else
							{
								this.profileViewModel.IsLoading = false;
								this._tapCount = 0;
								return;
							}
						}
						else
						{
							await this.DisplayAlert("Not Allowed", "Not allowed to access gallery.", "OK");
							this.profileViewModel.IsLoading = false;
							this._tapCount = 0;
							return;
						}

						this.profileViewModel.IsLoading = false;
					}
				}
			}
			catch (Exception)
			{
				this.profileViewModel.IsLoading = false;
				this._tapCount = 0;
				await this.DisplayAlert("Alert", "Something went wrong, please try again after some time.", "OK");
			}
		}

		private void Delete_Photo_Tapped(object sender, EventArgs e)
		{
			try
			{
				if (this._tapCount < 1)
				{
					this.grdOverlayCamera.IsVisible = false;
					this.stackCameraPopUp.IsVisible = false;
					// The stored image value is cleared and the default picture is shown in its
					// place.
					this.profileViewModel.tribeImage = string.Empty;
					this.tribeImage.Source = "eventDefaultImage.png";
					if (App.ImageStream != null)
					{
						App.ImageStream.Dispose();
					}

					this._tapCount = 0;
				}
			}
			catch (Exception)
			{
			}
		}

		private void Tribe_TextChanged(object sender, TextChangedEventArgs e)
		{
			// The caption is hidden when the entry is null or empty.
			this.lblSmallTribeName.TextColor = string.IsNullOrEmpty(e.NewTextValue) ? Color.Transparent : Color.FromHex("#5e6580");
		}
	}
}
