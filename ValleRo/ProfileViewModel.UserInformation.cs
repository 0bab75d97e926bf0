/*
 * Loads the signed-in user's profile, saves edits back to the server, and fills the suggested-user
 * and tribe lists for the profile view model. GetUserInformation sets userImage and
 * UpdatedUserLocation, and SaveUserDetails reads both, so details should be loaded before saving
 * if an unchanged image and the current location are to be resent. Server calls go through
 * MainServices only when SessionManager holds an access token, and a 401 status calls SignOut. The
 * public entry points check connectivity first, while GetSmartUsers relies on its caller for that
 * and for catching exceptions.
 */
#region using
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Share;
using Plugin.Share.Abstractions;
using IO.Swagger.Model;
using Plugin.Connectivity;
using Xamarin.Forms;
#endregion

namespace ValleRo
{
    /// <summary>
    /// Profile view model.
    /// </summary>
    public partial class ProfileViewModel : BaseViewModel
    {
        /// <summary>
        /// Returns true only when the details request answers 200 with at least one item; every
        /// other path, including exceptions, returns false.
        /// </summary>
        public async Task<bool> GetUserInformation()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                // Returns before IsLoading is set, so an offline attempt leaves the loading state
                // untouched.
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                return false;
            }
            try {
                IsLoading = true;
                // The list is replaced before the request, so any failed fetch leaves it empty
                // rather than holding earlier details.
                UserDetailsList = new List<ResponseArray>();
                if (SessionManager.AccessToken != null)
                {
                    var responseData = await new MainServices().Get<ResponseArrayWrapper>("/api/detailsuser/");
                    if (responseData.Status == 200 && responseData.Response != null && responseData.Response.Count > 0)
                    {
                        foreach (var item in responseData.Response)
                        {
                            UserDetailsList.Add(item);
                            // The image always comes from the first returned item, while
                            // notification status and location are overwritten on each pass, so
                            // the last item decides those two values.
                            if (!string.IsNullOrEmpty(UserDetailsList[0].Image))
                            {
                                userImage = UserDetailsList[0].Image;
                                createEventViewModel.UserImage = PageHelper.GetUserImage(userImage);
                            }
                            IsNotificationEnabled = (bool)item.NotificationStatus;
                            // The state part is left out when empty: City "Springfield", State
                            // "Ohio", Country "USA" gives "Springfield,Ohio,USA", and an empty
                            // state gives "Springfield,USA".
                            UpdatedUserLocation = string.IsNullOrEmpty(item.State) ? (item.City + "," + item.Country) : (item.City + "," + item.State + "," + item.Country);
                            App.UserLocation = UpdatedUserLocation;

                        }
                        return true;
                    }
                    else if (responseData != null && responseData.Status == 401)
                    {
                        // A 401 means the token is no longer accepted, so the session is ended
                        // instead of showing the generic alert.
                        SignOut();
                        return false;
                    }
                    else
                    {
                        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                        return false;
                    }
                }
                else
                {
                    // With no access token, no request is made.
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                    return false;
                }
            }
            catch(Exception e){
                // Exceptions are swallowed without an alert, unlike SaveUserDetails, and the
                // caller sees only false.
                IsLoading = false;
                return false;
            }

        }

        /// <summary>
        /// Being async void, callers cannot await it or see its exceptions, so every failure is
        /// handled here with an alert.
        /// </summary>
        public async void SaveUserDetails()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
            }
            else
            {
                try
                {
                    IsLoading = true;

                    // Parse the user entered data
                    Bodydata newDataUserProcessed = new Bodydata();
                    newDataUserProcessed.Firstname = firstNameUser;
                    newDataUserProcessed.Lastname = lastNameUser;
                    newDataUserProcessed.Mobile = mobileUser;
                    if (!string.IsNullOrEmpty(UpdatedUserLocation))
                    {
                        // The location string is split back into parts: "A,B,C" gives City A,
                        // State B, Country C; "A,C" gives City A, State A, Country C; a single
                        // part fills all three; parts past the third are ignored.
                        string[] location = UpdatedUserLocation.Split(',');

                        newDataUserProcessed.City = location[0].Trim();
                        newDataUserProcessed.State = location.Length > 2 ? location[1].Trim() : location[0].Trim();
                        newDataUserProcessed.Country = location.Length > 2 ? location[2].Trim() : (location.Length > 1 ? location[1].Trim() : location[0].Trim());
                    }
                    else
                    {
                        // Falls back to the stored location; if App.UserLocation is null, Split
                        // throws and the catch shows the generic alert.
                        string[] location = App.UserLocation.Split(',');

                        newDataUserProcessed.City = location[0].Trim();
                        newDataUserProcessed.State = location.Length > 2 ? location[1].Trim() : location[0].Trim();
                        newDataUserProcessed.Country = location.Length > 2 ? location[2].Trim() : (location.Length > 1 ? location[1].Trim() : location[0].Trim());
                    }

                    // Upload the image to the server if it has been changed
                    if (App.ImageStream != null && App.ImageStream.CanSeek && App.ImageStream.CanRead && App.ImageStream.Length > 0)
                    {
                        // A new GUID's 32 hex digits form the file name, and ".png" is
                        // appended when it is sent to the server.
                        uniqueImageName = Guid.NewGuid().ToString("N");
                        // The upload finishes before the update request, so the image name sent in
                        // the body already refers to an uploaded file.
                        await new AWSServices().UploadAWSFile(App.ImageStream, App.AWSCurrentDetails.response.images_path.user_profile, uniqueImageName);
                        // uniqueImageName was just set from a GUID, so the stored name is that
                        // name plus ".png".
                        newDataUserProcessed.Image = !string.IsNullOrEmpty(uniqueImageName) ? uniqueImageName + ".png" : string.Empty;
                    }
                    else
                    {
                        
                        // If the user did not change the image and already has an image, then send the same image name again.
                        // This will ensure that the image is not overwritten.
                        if (!string.IsNullOrEmpty(userImage))
                        {
                            // Resends the name loaded by GetUserInformation or kept from the last
                            // save.
                            newDataUserProcessed.Image = userImage;
                        }
                        else
                        {
                            // If the user has no image and does not upload one, send an empty image name. The image will be set to null.
                            uniqueImageName = string.Empty;
                            newDataUserProcessed.Image = string.Empty;
                        }

                    }

                    // Update the new user data(profile.)
                    if (SessionManager.AccessToken != null)
                    {
                        // The PUT body carries name, mobile, location and image name together, so
                        // every field is sent on each save.
                        var result = await new MainServices().Put<ResponseWrapper>("/api/updateuser/", newDataUserProcessed);
                        if (result.Status == 200 && result.Response != null)
                        {
                            // Save the data and redirect the user to the profile page
                            SessionManager.UserName = result.Response.Firstname + " " + result.Response.Lastname;
                            await App.Instance.Alert("Updated Successfully", "Success", "OK");
                            // The main page is replaced before the fields below are updated; those
                            // updates still apply to this view model and createEventViewModel.
                            Application.Current.MainPage = new NavigationPage(new MainPage(ActivePage.Profile));

                            // Update the page with the new information.
                            userImage = result.Response.Image;
                            // Uses the image name the server returned, not the one sent.
                            createEventViewModel.UserImage = PageHelper.GetUserImage(userImage);
                            // The location is stored only when the user supplied one; otherwise
                            // the saved location is kept.
                            App.UserLocation = !string.IsNullOrEmpty(UpdatedUserLocation) ? UpdatedUserLocation : App.UserLocation;
                            // IsLoading is cleared on each branch explicitly because the method
                            // has no finally block.
                            IsLoading = false;
                        }
                        else if (result != null && result.Status == 401)
                        {
                            SignOut();
                            IsLoading = false;
                        }
                        else
                        {
                            IsLoading = false;
                            await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                        }
                    }
                    else
                    {
                        IsLoading = false;
                        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                    }
                }
                catch (Exception e)
                {
                    IsLoading = false;
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                }
            }

        }
        /// <summary>
        /// Appends one page of suggested users; returns true only for a 200 answer with items, so
        /// an empty page also yields false.
        /// </summary>
        public async Task<bool> GetSmartUsers()
        {
			if (!string.IsNullOrEmpty(SessionManager.AccessToken))
			{
				// The page number comes from pageNoSuggestedGroups; this method does not change
				// it.
				var responseData = await new MainServices().Get<ResponseArrayWrapper>("/api/suggestedusers/?page=" + pageNoSuggestedGroups);
				if (responseData.Status == 200 && responseData.Response != null && responseData.Response.Count > 0)
				{
					foreach (var item in responseData.Response)
					{
						// Items are appended without clearing, so successive pages accumulate in
						// SuggestedTribeUserList.
						SuggestedTribeUserList.Add(item);
					}
					return true;
				}
				else if (responseData != null && responseData.Status == 401)
				{
                    SignOut();
					return false;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

        /// <summary>
        /// Sets IsLoading for the whole fetch and resets TapCount on every exit, including the
        /// offline and exception paths.
        /// </summary>
        public async void LoadSmartUsers()
        {
            try
            {
                IsLoading = true;
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    TapCount = 0;
                }
                else
                {
                    // Exceptions from GetSmartUsers, which has no try block of its own, land in
                    // the catch below.
                    SetSmartUsersList(await GetSmartUsers(), SuggestedTribeUserList);
                }
                IsLoading = false;
                TapCount = 0;
            }
            catch (Exception e)
            {
                IsLoading = false;
                TapCount = 0;
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }

        public async void LoadTribes()
        {
            try
            {
                IsLoading = true;
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    TapCount = 0;
                }
                else
                {
                    // Same flow as LoadSmartUsers, applied to the tribes list.
                    SetTribesList(await GetTribes(), TribesList);
                }
                IsLoading = false;
                TapCount = 0;
            }
            catch (Exception e)
            {
                // Covers exceptions raised by GetTribes or SetTribesList as well, resetting the
                // same state as the normal path.
                IsLoading = false;
                TapCount = 0;
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }
    }
}
