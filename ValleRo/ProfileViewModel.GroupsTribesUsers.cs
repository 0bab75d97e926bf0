/*
 * Loads, shows and changes the profile's groups, tribes and suggested users. Each call on
 * userService passes a path made of the session access token, a "/", and then either an id
 * (GroupId, TribeId, UserId) or a page number followed by a page size of 10. Most Get methods
 * check connectivity and the token, set IsLoading, and await the service. On status 200 they hand
 * the rows to SetGroupList, SetTribesList or SetSmartUsersList, which build display rows, advance
 * that list's page counter and clear IsLoading. On other statuses they pass an error text to
 * SetUserMessage and call the same Set method with false. Every method that calls userService
 * catches exceptions, and most of them end in a connection alert.
 */
using IO.Swagger.Api;
using IO.Swagger.Model;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using NSServiceManager;
using System.Collections.Generic;
using Plugin.Connectivity;
using System.Text;
using System;

namespace ValleRo
{
    public partial class ProfileViewModel : BaseViewModel
    {
        /// <summary>
        /// Turns a page of group rows into Groups items, appends them to tempGroupList and
        /// publishes them as GroupsListElements. The branches split on two things: whether rows
        /// arrived, and whether pageNoGroup is still below 2, which is treated as the first page.
        /// Rows on the first page switch the list on and the empty-message stack off. A failed
        /// first load does the reverse. A failed later load keeps what was already collected. Every
        /// branch clears IsLoading and resets TapCount to 0, so a tapped index does not outlive a
        /// reload.
        /// </summary>
        public void SetGroupList(bool isList, ObservableCollection<ResponseArray> list)
        {
            if (isList && pageNoGroup < 2)
            {
                IsGroupsListVisible = true;
                IsStackGroupMessageVisible = false;

                foreach (var item in list)
                {
                    string count = string.Empty;

                    // A MembersCount below 1 gives "No member". A count above 0 and below 2 (for a
                    // whole count, 1) gives "1 member". Any other count is printed before "
                    // members", so 12 becomes "12 members".
                    if (item.MembersCount < 1)
                        count = "No member";
                    else if (item.MembersCount > 0 && item.MembersCount < 2)
                        count = "1 member";
                    else
                        count = item.MembersCount + " members";


                    tempGroupList.Add(new Groups
                    {
                        GroupId = (int)item.Id,
                        GroupName = item.Name,
                        GroupIcon = string.IsNullOrEmpty(item.Image) == false ? PageHelper.GetGroupImage(item.Image) : "smartGroup.png",
                        IsGroupDeleteIconVisible = true,
                        GroupMembers = count
                    });
                }

                GroupsListElements = tempGroupList;
                // GroupsList is cleared after its rows are copied; DeleteMyGroup therefore indexes
                // GroupsListElements by TapCount.
                GroupsList.Clear();
                // The page counter moves only after rows have arrived. A failed request therefore
                // asks for the same page again on the next load.
                pageNoGroup++;
                IsLoading = false;
                TapCount = 0;
            }
            else if (isList)
            {
                IsGroupsListVisible = true;
                IsStackGroupMessageVisible = false;
                foreach (var item in list)
                {
                    string count = string.Empty;
                    if (item.MembersCount < 1)
                        count = "No member";
                    else if (item.MembersCount > 0 && item.MembersCount < 2)
                        count = "1 member";
                    else
                        count = item.MembersCount + " members";

                    // Here the icon depends on groupsMenuType. For SmartGroup, every row gets
                    // "smartGroup.png" whatever item.Image holds. Other menu types use the server
                    // image, as the first-page branch does. GetNotifiedGroupDetail sets
                    // groupsMenuType before it calls in.
                    if (groupsMenuType == GroupsMenu.SmartGroup)
                    {
                        tempGroupList.Add(new Groups
                        {
                            GroupId = (int)item.Id,
                            GroupName = item.Name,
                            GroupIcon = "smartGroup.png",
                            IsGroupDeleteIconVisible = true,
                            GroupMembers = count
                        });
                    }
                    else
                    {
                        tempGroupList.Add(new Groups
                        {
                            GroupId = (int)item.Id,
                            GroupName = item.Name,
                            GroupIcon = string.IsNullOrEmpty(item.Image) == false ? PageHelper.GetGroupImage(item.Image) : "smartGroup.png",
                            IsGroupDeleteIconVisible = true,
                            GroupMembers = count
                        });
                    }
                }

                GroupsListElements = tempGroupList;
                GroupsList.Clear();
                pageNoGroup++;
                IsLoading = false;
                TapCount = 0;
            }
            else if (isList == false && pageNoGroup < 2)
            {
                IsGroupsListVisible = false;
                IsStackGroupMessageVisible = true;
                IsLoading = false;
                TapCount = 0;
            }
            else
            {
                GroupsListElements = tempGroupList;
                IsLoading = false;
                TapCount = 0;
            }
		}

        /// <summary>
        /// Builds UserInfo rows in SuggestedUserList from suggested-user rows and publishes them as
        /// ListSuggestedUsers, advancing pageNoSuggestedGroups on success. Unlike the group and
        /// tribe setters, it changes no visibility flags.
        /// </summary>
        void SetSmartUsersList(bool isList, ObservableCollection<ResponseArray> list)
        {
            if (isList && pageNoSuggestedGroups < 2)
            {
                // One StringBuilder is reused for all users in the page.
                StringBuilder activitiesStringBuilder = new StringBuilder();
                foreach (var item in list)
                {
                    // Setting Length to 0 empties the builder for each user. Without it, the
                    // interests of earlier users would be carried into later ones.
                    activitiesStringBuilder.Length = 0;
                    if (item.Activities != null && item.Activities.Count > 0)
                    {
                        foreach (UserActivity userActivity in item.Activities)
                        {
                            // Each activity title is followed by ", ", so the titles "Hiking" and
                            // "Yoga" give "Hiking, Yoga, ". A user with no activities gets an
                            // empty string.
                            activitiesStringBuilder.Append(userActivity.Activity.Title + ", ");
                        }
                    }
                    SuggestedUserList.Add(new UserInfo
                    {
                        UserId = (int)item.Id,
                        UserName = item.Firstname + " " + item.Lastname,
                        UserImage = string.IsNullOrEmpty(item.Image) == false ? PageHelper.GetUserImage(item.Image) : "defaultProfileImage.png",
                        UserLocation = string.IsNullOrEmpty(item.State) == false ? item.City + "," + item.State + "," + item.Country : item.City + "," + item.Country,
                        UserIntrests = activitiesStringBuilder.ToString(),
                        IsTribeBtnVisible = true
                    });
                }

                ListSuggestedUsers = SuggestedUserList;
                // The callers pass SuggestedTribeUserList in as list. This Clear comes only after
                // the loop has read every row.
                SuggestedTribeUserList.Clear();
                // pageNoSuggestedGroups advances only when rows were built, so the next request
                // moves on to the following page.
                pageNoSuggestedGroups++;
                IsLoading = false;

            }
            else if (isList)
            {
                StringBuilder activitiesStringBuilder = new StringBuilder();
                foreach (ResponseArray item in list)
                {
                    activitiesStringBuilder.Length = 0;
                    if (item.Activities != null && item.Activities.Count > 0)
                    {
                        foreach (UserActivity userActivity in item.Activities)
                        {
                            activitiesStringBuilder.Append(userActivity.Activity.Title + ", ");
                        }
                    }
                    SuggestedUserList.Add(new UserInfo
                    {
                        UserId = (int)item.Id,
                        UserName = item.Firstname + " " + item.Lastname,
                        UserImage = string.IsNullOrEmpty(item.Image) == false ? PageHelper.GetGroupImage(item.Image) : "defaultProfileImage.png",
                        UserLocation = string.IsNullOrEmpty(item.State) == false ? item.City + "," + item.State + "," + item.Country : item.City + "," + item.Country,
                        UserIntrests = activitiesStringBuilder.ToString(),
                        IsTribeBtnVisible = true
                    });
                }

                ListSuggestedUsers = SuggestedUserList;
                SuggestedTribeUserList.Clear();
                pageNoSuggestedGroups++;
                IsLoading = false;
            }
            else if (isList == false && pageNoTribe < 2)
            {
                IsLoading = false;
            }
            else
            {
                ListSuggestedUsers = SuggestedUserList;
                IsLoading = false;

            }
        }


        /// <summary>
        /// Awaits GetProfileTribesListData and returns its result unchanged.
        /// </summary>
        private async Task<bool> GetTribes()
        {
            return await GetProfileTribesListData();
        }
        /// <summary>
        /// Has the same four-way split as SetGroupList. It uses tempTribeList, TribesListItems,
        /// pageNoTribe and the tribe visibility flags, and it does not touch TapCount. Each row
        /// becomes a TribeDetail with the same member-count wording, so 0 gives "No member".
        /// </summary>
        void SetTribesList(bool isList, ObservableCollection<ResponseArray> list)
        {
            if (isList && pageNoTribe < 2)
            {
                IsTribeListVisible = true;
                IsStackTribeMessageVisible = false;

                foreach (var item in list)
                {
                    string count = string.Empty;

                    if (item.MembersCount < 1)
                        count = "No member";
                    else if (item.MembersCount > 0 && item.MembersCount < 2)
                        count = "1 member";
                    else
                        count = item.MembersCount + " members";

                    tempTribeList.Add(new TribeDetail
                    {
                        TribeId = (int)item.Id,
                        TribeName = item.Name,
                        TribeImage = string.IsNullOrEmpty(item.Image) == false ? PageHelper.GetGroupImage(item.Image) : "smartGroup.png",
                        TribeMembersCount = count
                    });
                }

                TribesListItems = tempTribeList;
                // GetTribeDetail fills TribesList. It is emptied once a page has been turned into
                // rows. The rows on screen live in TribesListItems.
                TribesList.Clear();
                // pageNoTribe advances only after rows arrived. After a failed load, the same page
                // is asked for again.
                pageNoTribe++;
                IsLoading = false;
            }
            else if (isList)
            {
                IsTribeListVisible = true;
                IsStackTribeMessageVisible = false;
                foreach (var item in list)
                {
                    string count = string.Empty;

                    if (item.MembersCount < 1)
                        count = "No member";
                    else if (item.MembersCount > 0 && item.MembersCount < 2)
                        count = "1 member";
                    else
                        count = item.MembersCount + " members";

                    tempTribeList.Add(new TribeDetail
                    {
                        TribeId = (int)item.Id,
                        TribeName = item.Name,
                        TribeImage = string.IsNullOrEmpty(item.Image) == false ? PageHelper.GetGroupImage(item.Image) : "smartGroup.png",
                        TribeMembersCount = count
                    });
                }

                TribesListItems = tempTribeList;
                TribesList.Clear();
                pageNoTribe++;
                IsLoading = false;
            }
            else if (isList == false && pageNoTribe < 2)
            {
                IsTribeListVisible = false;
                IsStackTribeMessageVisible = true;
                IsLoading = false;
            }
            else
            {
                TribesListItems = tempTribeList;
                IsLoading = false;
            }
        }

        /// <summary>
        /// Deletes group GroupId on the server and, on status 200, removes the row at index
        /// TapCount from GroupsListElements. The caller must set GroupId and TapCount to the same
        /// row before calling. A non-200 status leaves the list alone and shows no message. Any
        /// exception, including an index outside the list, ends in the connection alert.
        /// </summary>
        public async Task DeleteMyGroup()
        {
            try
            {
                IsLoading = true;

                // The path is the token, a "/", and the group id, so GroupId 42 gives a path
                // ending in "/42".
                var response = await userService.DeleteGroup(SessionManager.AccessToken + "/" + GroupId);
                if (response.ResponseData.Response.StatusCode == 200)
                {
                    // The name is read before RemoveAt, because removal shifts the later rows down
                    // and the index would then point at a different group. The row is taken from
                    // GroupsListElements, the shown rows; GroupsList is emptied by SetGroupList.
                    string groupName = GroupsListElements[TapCount].GroupName;
                    GroupsListElements.RemoveAt(TapCount);
                    // TapCount goes back to 0, as SetGroupList also does after every load.
                    TapCount = 0;
                    // IsLoading is cleared before the alert is awaited, so the spinner is gone
                    // while the message is shown.
                    IsLoading = false;
                    await App.Instance.Alert("You have successfully removed " + groupName + ".", "Message", "OK");

                }
                else
                {
                    IsLoading = false;
                }
            }
            catch (Exception ex)
            {
                IsLoading = false;
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
            }
        }
        /// <summary>
        /// Asks the server, through LeaveSmartGroup, to take the user out of group GroupId. Only a
        /// 200 status brings a confirmation alert. Other statuses and exceptions just clear
        /// IsLoading, with no message. The local group lists are not changed here.
        /// </summary>
        public async Task LeaveSimilarInterestGroup()
        {
            try
            {
                IsLoading = true;

                var response = await userService.LeaveSmartGroup(SessionManager.AccessToken + "/" + GroupId);
                if (response.ResponseData.Response.StatusCode == 200)
                {
                    IsLoading = false;
                    await App.Instance.Alert("You have successfully left the group.", "Message", "OK");

                }
                else
                {
                    IsLoading = false;
                }
            }
            catch (Exception ex)
            {
                IsLoading = false;
            }
        }
        /// <summary>
        /// Works the same way as LeaveSimilarInterestGroup but goes through LeaveCustomGroup. On
        /// status 200 it confirms with an alert. On any other status or an exception, it only
        /// clears IsLoading.
        /// </summary>
        public async Task LeaveCustomGroup()
        {
            try
            {
                IsLoading = true;

                var response = await userService.LeaveCustomGroup(SessionManager.AccessToken + "/" + GroupId);
                if (response.ResponseData.Response.StatusCode == 200)
                {
                    IsLoading = false;
                    await App.Instance.Alert("You have successfully left the group.", "Message", "OK");

                }
                else
                {
                    IsLoading = false;
                }
            }
            catch (Exception ex)
            {
                IsLoading = false;
            }
        }
        /// <summary>
        /// Loads page pageNoGroup of the user's groups, 10 rows per page. Being async void, it
        /// cannot be awaited by callers, so its errors are handled only by its own catch. IsLoading
        /// is set only after the connectivity check. Offline, it stays untouched. Without a token,
        /// the method just clears it and shows no message.
        /// </summary>
        public async void GetGroupsList()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    IsLoading = true;
                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        ResponseWrapper response;


                        // On the second page the path ends in "/2/10", meaning page 2 with 10
                        // rows.
                        response = await userService.GetMygroups(SessionManager.AccessToken + "/" + pageNoGroup + "/10");


                        if (response.ResponseData.Response.StatusCode == 200)
                        {
                            // On success, empty text and an empty icon go to SetUserMessage, in
                            // place of the error text that a failure would set.
                            SetUserMessage("", "");

                            ObservableCollection<ResponseArray> list = new ObservableCollection<ResponseArray>();
                            list = response.ResponseData.Response.ResponseArray;
                            SetGroupList(true, list);
                        }
                        else
                        {
                            SetUserMessage("Something went wrong while loading your Group List. Please try again!", "AddGroup.png");
                            // Passing null is harmless, because the false branches of SetGroupList
                            // never read list.
                            SetGroupList(false, null);

                        }
                    }
                    else
                        IsLoading = false;
                }
                else
                {
                    // Offline, only the alert is shown. IsLoading was never raised, so it needs no
                    // reset.
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                }
            }
            catch (Exception ex)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                IsLoading = false;
            }
        }

        /// <summary>
        /// Fetches the detail of group GroupId and passes its rows to SetGroupList. They are
        /// appended to the same tempGroupList as the paged groups, and they advance pageNoGroup as
        /// well.
        /// </summary>
        public async void GetGroupDetail()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    IsLoading = true;
                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        ResponseWrapper response = await userService.GetGroupDetail(SessionManager.AccessToken + "/" + GroupId);
                        if (response.ResponseData.Response.StatusCode == 200)
                        {
                            SetUserMessage("", "");

                            ObservableCollection<ResponseArray> list = new ObservableCollection<ResponseArray>();
                            list = response.ResponseData.Response.ResponseArray;
                            SetGroupList(true, list);
                        }
                        else
                        {
                            SetUserMessage("Something went wrong while loading your Group List. Please try again!", "AddGroup.png");
                            SetGroupList(false, null);

                        }
                    }
                    else
                        IsLoading = false;
                }
                else
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                }
            }
            catch (Exception ex)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                IsLoading = false;
            }
        }

        /// <summary>
        /// Loads a single group, GroupId, through GetGroupByType. The group arrives as
        /// SecondaryResponse rather than as an array, so it is wrapped in a one-item list before
        /// SetGroupList.
        /// </summary>
        public async void GetNotifiedGroupDetail()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    IsLoading = true;
                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        ResponseWrapper response = await userService.GetGroupByType(SessionManager.AccessToken + "/" + GroupId);
                        if (response.ResponseData.Response.StatusCode == 200)
                        {
                            SetUserMessage("", "");
                            // Enum.Parse matches the Type text to a GroupsMenu name,
                            // case-sensitively. An unknown or null Type throws, and the catch
                            // shows the connection alert. The value is set before SetGroupList,
                            // whose later-page branch reads it to choose icons.
                            groupsMenuType = (GroupsMenu)Enum.Parse(typeof(GroupsMenu), response.ResponseData.Response.SecondaryResponse.Type);
                            ObservableCollection<ResponseArray> list = new ObservableCollection<ResponseArray>();
                            list.Add(response.ResponseData.Response.SecondaryResponse);
                            SetGroupList(true, list);
                        }
                        else
                        {
                            SetUserMessage("Something went wrong while loading your Group List. Please try again!", "AddGroup.png");
                            SetGroupList(false, null);

                        }
                    }
                    else
                        IsLoading = false;
                }
                else
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                }
            }
            catch (Exception ex)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                IsLoading = false;
            }
        }

        /// <summary>
        /// Fetches the privacy setting for group GroupId through GetFriendsPrivacyByGroupId.
        /// Connectivity, token and exception handling work as in the other loaders.
        /// </summary>
        public async void GetUserPrivacyDetails()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    IsLoading = true;
                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        ResponseWrapper response = await userService.GetFriendsPrivacyByGroupId(SessionManager.AccessToken + "/" + GroupId);

                        if (response.ResponseData.Response.StatusCode == 200)
                        {
                            // Enum.Parse throws when Privacy is null or is not a PrivacyType name.
                            // The catch then shows the connection alert and clears IsLoading.
                            var privacyType = (PrivacyType)Enum.Parse(typeof(PrivacyType), response.ResponseObject.Privacy);
                        }
                    }
                    else
                        IsLoading = false;
                }
                else
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                }
            }
            catch (Exception ex)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                IsLoading = false;
            }
        }
        /// <summary>
        /// Loads user UserId into the profile fields and the interest list. It returns false only
        /// when offline or when an exception is caught. A 200 status, any other status and a
        /// missing token all return true. The result therefore tells whether the request ran
        /// without error, not whether it succeeded.
        /// </summary>
        public async Task<bool> GetUserDetails()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    IsLoading = true;
                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        ResponseWrapper response = await userService.GetMyuser(SessionManager.AccessToken + "/" + UserId);

                        if (response.ResponseData.Response.StatusCode == 200)
                        {
                            SetUser(response.ResponseObject.Image, response.ResponseObject.Firstname, response.ResponseObject.Lastname,
                                response.ResponseObject.City, "", response.ResponseObject.Country, response.ResponseObject.Noofsmartbuddies);

                            # region Set User Intrests
                            // activitiesMenus gets a new collection on each call, so interests
                            // from an earlier load do not pile up.
                            activitiesMenus = new ObservableCollection<Help>();
                            if (response.ResponseObject.Activities != null && response.ResponseObject.Activities.Count > 0)
                            {
                                foreach (var intrest in response.ResponseObject.Activities)
                                {
                                    var intrestHelp = new Help
                                    {
                                        Id = int.Parse(intrest.Activityid),
                                        IconUrl = intrest.Activity.Image,
                                        IsSelected = true,
                                        Title = intrest.Activity.Title
                                    };
                                    activitiesMenus.Add(intrestHelp);
                                }

                                // UserInterests is rebuilt only when at least one activity came
                                // back. With none, it keeps its earlier value while
                                // activitiesMenus is left empty.
                                UserInterests = PageHelper.BindIntrest(activitiesMenus, 10);
                            }
                            # endregion

                            SetUserMessage("", "");
                            IsLoading = false;
                            return true;

                        }
                        else
                        {
                            // On a non-200 status, an error message is set, but the activities in
                            // the response are still read and bound. If ResponseObject is null
                            // here, the access throws and the catch returns false.
                            SetUserMessage("There was a problem connecting. Please try again", "mood");

                            # region Set User Intrests
                            activitiesMenus = new ObservableCollection<Help>();
                            if (response.ResponseObject.Activities != null && response.ResponseObject.Activities.Count > 0)
                            {
                                foreach (var intrest in response.ResponseObject.Activities)
                                {
                                    var intrestHelp = new Help
                                    {
                                        Id = int.Parse(intrest.Activityid),
                                        IconUrl = intrest.Activity.Image,
                                        IsSelected = true,
                                        Title = intrest.Activity.Title
                                    };
                                    activitiesMenus.Add(intrestHelp);
                                }

                                UserInterests = PageHelper.BindIntrest(activitiesMenus, 10);
                            }
                            # endregion

                            IsLoading = false;
                            return true;
                        }
                    }
                    else
                    {
                        // With no token, the method sets an error message without an icon and
                        // still returns true.
                        IsLoading = false;
                        SetUserMessage("There was a problem connecting. Please try again", "");
                        return true;
                    }
                }
                else
                {
                    // Offline, IsLoading was never raised. Only the alert is shown before
                    // returning false.
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    return false;
                }
            }
            catch (Exception ex)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                IsLoading = false;
                return false;
            }
        }

        /// <summary>
        /// Sends firstNameUser, lastNameUser and mobileUser to the server and reports the outcome
        /// in an alert. Unlike DeleteMyGroup, it clears IsLoading only after the alert's task has
        /// finished, so the spinner stays up while the alert is open.
        /// </summary>
        public async void UpdateUser()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    IsLoading = true;
                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        var bodyData = new Bodydata();
                        bodyData.Firstname = firstNameUser;
                        bodyData.Lastname = lastNameUser;
                        bodyData.Mobile = mobileUser;
                        // The body carries the edited names and mobile, sent to the path "token/UserId".
                        var updateResponse = await userService.UpdateUser(SessionManager.AccessToken + "/" + this.UserId, bodyData);
                        // Only status 200 counts as a successful update. Any other status shows
                        // the same connection text that the catch uses.
                        if (updateResponse.ResponseData.Response.StatusCode == 200)
                        {
                            await App.Instance.Alert("Yout info has been updated successfully.!", "Message", "OK");
                        }
                        else
                        {
                            await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                        }
                        IsLoading = false;
                    }
                    else
                        IsLoading = false;
                }
                else
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                }
            }
            catch (Exception ex)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                IsLoading = false;
            }
        }

        /// <summary>
        /// Fetches rows for TribeId through GetGroupDetail and feeds them to SetTribesList, which
        /// advances pageNoTribe. A non-200 status sets an error message and calls SetTribesList
        /// with false and null. The null is never read there.
        /// </summary>
        public async void GetTribesList()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    IsLoading = true;
                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        ResponseWrapper response = await userService.GetGroupDetail(SessionManager.AccessToken + "/" + TribeId);
                        if (response.ResponseData.Response.StatusCode == 200)
                        {
                            SetUserMessage("", "");

                            ObservableCollection<ResponseArray> list = new ObservableCollection<ResponseArray>();
                            list = response.ResponseData.Response.ResponseArray;
                            SetTribesList(true, list);
                        }
                        else
                        {
                            SetUserMessage("Something went wrong while loading your Group List. Please try again!", "AddGroup.png");
                            SetTribesList(false, null);
                        }
                    }
                    else
                        IsLoading = false;
                }
                else
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                }
            }
            catch (Exception ex)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                IsLoading = false;
            }
        }
        /// <summary>
        /// Loads page pageNoSuggestedGroups of suggested users, 10 per page. It is async void, so
        /// callers cannot wait for the rows. Use GetSmartUsersViaService when the caller needs to
        /// know the outcome.
        /// </summary>
        public async void GetSmartUsersList()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    IsLoading = true;
                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        ResponseWrapper response = await userService.GetSuggestedUsers(SessionManager.AccessToken + "/" + pageNoSuggestedGroups + "/10");


                        if (response.ResponseData.Response.StatusCode == 200)
                        {
                            SetUserMessage("", "");

                            ObservableCollection<ResponseArray> list = new ObservableCollection<ResponseArray>();
                            list = response.ResponseData.Response.ResponseArray;

                            // A new SuggestedUserList is made before each successful page, so
                            // ListSuggestedUsers shows only this page. Page 2 therefore replaces
                            // page 1's rows instead of adding to them.
                            SuggestedUserList = new ObservableCollection<UserInfo>();
                            // The raw rows are kept in SuggestedTribeUserList, and that property
                            // is what gets passed on for building.
                            SuggestedTribeUserList = list;
                            SetSmartUsersList(true, SuggestedTribeUserList);
                        }
                        else
                        {
                            SetUserMessage("Something went wrong while loading Users List. Please try again!", "AddGroup.png");
                            // On failure, SuggestedUserList is not replaced. SetSmartUsersList's
                            // fallback branch then shows the previous page's rows again.
                            SetSmartUsersList(false, null);
                        }

                    }
                    else
                        IsLoading = false;
                }
                else
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                }
            }
            catch (Exception ex)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                IsLoading = false;
            }
        }
        /// <summary>
        /// Runs the same request and row building as GetSmartUsersList but can be awaited. It
        /// returns true only after a 200 status has built the rows. It returns false on any other
        /// status, a missing token, no connection, or an exception.
        /// </summary>
        public async Task<bool> GetSmartUsersViaService()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    IsLoading = true;
                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        ResponseWrapper response = await userService.GetSuggestedUsers(SessionManager.AccessToken + "/" + pageNoSuggestedGroups + "/10");


                        if (response.ResponseData.Response.StatusCode == 200)
                        {
                            SetUserMessage("", "");

                            ObservableCollection<ResponseArray> list = new ObservableCollection<ResponseArray>();
                            list = response.ResponseData.Response.ResponseArray;

                            SuggestedUserList = new ObservableCollection<UserInfo>();
                            SuggestedTribeUserList = list;
                            SetSmartUsersList(true, SuggestedTribeUserList);
                            return true;

                        }
                        else
                        {
                            SetUserMessage("Something went wrong while loading Users List. Please try again!", "AddGroup.png");
                            SetSmartUsersList(false, null);
                            return false;

                        }

                    }
                    else
                    {
                        IsLoading = false;
                        return false;
                    }
                }
                else
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    return false;
                }
            }
            catch (Exception ex)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                IsLoading = false;
                return false;

            }
        }
        /// <summary>
        /// Loads tribe TribeId and stores its raw rows in TribesList. It builds no display rows.
        /// SetTribesList empties TribesList again whenever it turns a page into rows.
        /// </summary>
        public async void GetTribeDetail()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    IsLoading = true;
                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        var response = await userService.GetTribeDetail(SessionManager.AccessToken + "/" + TribeId);
                        if (response.ResponseData.Response.StatusCode == 200)
                        {
                            SetUserMessage("", "");

                            TribesList = response.ResponseData.Response.ResponseArray;
                            IsLoading = false;

                        }
                        else
                        {
                            // On failure the error text is passed to SetUserMessage with "Alert"
                            // as its second argument, and the spinner is cleared. TribesList keeps
                            // its earlier content.
                            SetUserMessage("Something went wrong while loading the Tribe. Please try again!", "Alert");
                            IsLoading = false;
                        }

                    }
                    else
                        IsLoading = false;
                }
                else
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                }
            }
            catch (Exception ex)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                IsLoading = false;
            }
        }
        public async Task AddMemberToTribeViaService(List<Tribe> tribeList, int userId)
        {
        }
        /// <summary>
        /// Returns true when the row's UserId equals TappedUserToRemoveId. Its shape fits a
        /// Predicate&lt;UserInfo&gt;, so it can be passed to collection search or removal methods.
        /// </summary>
        bool IsTappedUserToRemove(UserInfo item)
        {
            return item.UserId == TappedUserToRemoveId;
        }
    }
}
