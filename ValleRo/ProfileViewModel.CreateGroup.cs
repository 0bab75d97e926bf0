/*
 * Validates the group form, builds a request body from the group name, the selected interests and
 * the selected members plus the signed-in user, and optionally uploads a picked image to AWS
 * storage under a fresh GUID name. It then posts a new group or puts an update, depending on
 * isUpdateGroup. A tap counter blocks re-entry while the async work is pending and is reset on
 * every path past that guard. On success the fields of this view model and of createEventViewModel
 * are cleared and the main page is replaced with the groups page. A 401 signs the user out, and
 * status 111 is reported as a duplicate group name.
 */
using IO.Swagger.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.DeviceInfo;
using Plugin.Connectivity;
using Plugin.Calendars;

namespace ValleRo
{
    public partial class ProfileViewModel : BaseViewModel
    {
        /// <summary>
        /// Being async void, callers cannot await this method, so any exception has to be handled
        /// by the catch below rather than reaching the caller.
        /// </summary>
        public async void CreateGroup()
        {
            // The counter is set before the first await, so a second tap arriving while a run is
            // pending returns here without changing any state.
            if (_tapCount >= 1)
            {
                return;
            }
            _tapCount = 1;

            // This check sits outside the try, so this path resets the counter and the loading
            // flag itself; the finally block does not cover it.
            if (!CrossConnectivity.Current.IsConnected)
            {
                _tapCount = 0;
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                IsLoading = false;
                _tapCount = 0;
                return;
            }

            try
            {
                // These validation returns sit inside the try, so the finally block also resets
                // IsLoading and the counter after the alert.
                if (string.IsNullOrEmpty(this.NewGroupName))
                {
                    _tapCount = 0;
                    await App.Instance.Alert("Please enter Group Name", "Alert", "OK");
                    return;
                }

                // Only the chosen members are counted; the current user is appended separately
                // below and does not satisfy this check.
                if (SelectedUsersList.Count <= 0)
                {
                    _tapCount = 0;
                    await App.Instance.Alert("Please add members", "Alert", "OK");
                    return;
                }

                IsLoading = true;
                // Clears any name left from an earlier run so that it cannot end up in the
                // request's Image.
                this.uniqueImageName = string.Empty;

                var data = new Bodydata()
                {
                    Name = NewGroupName,
                    GroupType = 0,
                    Interests = new List<UserIntersts>(),
                    Groupusers = new List<Userid>()
                };

                foreach (var item in SelectedIntrestsList)
                {
                    data.Interests.Add(new UserIntersts() { ActivityId = item.id });
                }

                foreach (var item in SelectedUsersList)
                {
                    data.Groupusers.Add(new Userid() { _UserId = item.UserId });
                }
                // The signed-in user is always added as a member, after the selected users.
                data.Groupusers.Add(new Userid() { _UserId = SessionManager.UserId });

                if (!isUpdateGroup)
                {
                    // The && chain checks CanSeek before Length is read, so Length is never read
                    // from a stream that cannot seek.
                    if (App.ImageStream != null && App.ImageStream.CanSeek && App.ImageStream.CanRead && App.ImageStream.Length > 0)
                    {
                        // The stored name is a new GUID's 32 hex digits, for example
                        // "3f2a9c1e...". The ".png" extension is added further down.
                        this.uniqueImageName = System.Guid.NewGuid().ToString("N");
                        await new AWSServices().UploadAWSFile(App.ImageStream, App.AWSCurrentDetails.response.images_path.groups, this.uniqueImageName);
                    }
                    else
                    {
                        this.uniqueImageName = string.Empty;
                    }
                }
                else
                {
                    if (App.ImageStream != null && App.ImageStream.CanSeek && App.ImageStream.CanRead && App.ImageStream.Length > 0)
                    {
                        this.uniqueImageName = System.Guid.NewGuid().ToString("N");
                        await new AWSServices().UploadAWSFile(App.ImageStream, App.AWSCurrentDetails.response.images_path.groups, this.uniqueImageName);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(groupImage))
                        {
                            data.Image = groupImage;
                        }
                        else
                        {
                            this.uniqueImageName = string.Empty;
                        }
                    }
                }

                // With an upload, Image becomes the 32-digit GUID plus ".png"; without one, it is
                // an empty string.
                data.Image = !string.IsNullOrEmpty(this.uniqueImageName) ? this.uniqueImageName + ".png" : string.Empty;

                // Without an access token no request is sent, and only the generic alert is shown.
                if (SessionManager.AccessToken != null)
                {
                    if (!isUpdateGroup)
                    {
                        var _result = await new MainServices().Post<ResponseWrapper>("/api/group/", data);
                        // Success needs both status 200 and a non-null Response; any other
                        // combination falls through to the status checks.
                        if (_result.Status == 200 && _result.Response != null)
                        {
                            this.createEventViewModel.ClearFields();

                            await App.Instance.Alert("Group Created Successfully", "Success", "OK");
                            this.ClearFields();

                            // Replacing MainPage discards the current navigation stack and starts
                            // a new one rooted at the groups tab.
                            Application.Current.MainPage = new NavigationPage(new MainPage(ActivePage.Groups));
                        }
                        else
                        {
                            if (_result != null && _result.Status == 401)
                            {
                                // A 401 is treated as an expired session, so the user is signed
                                // out.
                                SignOut();
                            }
                            else if (_result != null && _result.Status == 111)
                            {
                                await App.Instance.Alert("Group with same name already exists.", "Alert", "OK");
                            }
                            else
                            {
                                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                            }
                        }
                    }
                    else
                    {
                        // The group id is placed between slashes; for example, an id of 42 gives
                        // "/api/updategroup/42/".
                        var _result = await new MainServices().Put<ResponseWrapper>("/api/updategroup/" + TappedGroupId + "/", data);
                        if (_result.Status == 200 && _result.Response != null)
                        {
                            this.createEventViewModel.ClearFields();
                            this.ClearFields();
                            // The flag is reset so that the next call to this method creates a
                            // group instead of updating this one.
                            this.isUpdateGroup = false;

                            await App.Instance.Alert("Group Updated Successfully", "Success", "OK");
                            Application.Current.MainPage = new NavigationPage(new MainPage(ActivePage.Groups));
                        }
                        else
                        {
                            if (_result != null && _result.Status == 401)
                            {
                                SignOut();
                            }
                            else if (_result != null && _result.Status == 111)
                            {
                                await App.Instance.Alert("Group with same name already exists.", "Alert", "OK");
                            }
                            else
                            {
                                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                            }
                        }
                    }
                }
                else
                {
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                }
            }
            catch (Exception ex)
            {
                // The generic alert covers upload, network and response failures alike; the
                // finally block then resets the same flags again.
                IsLoading = false;
                _tapCount = 0;
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
            finally
            {
                IsLoading = false;
                _tapCount = 0;
            }
        }
    }
}
