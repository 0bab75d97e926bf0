/*
 * Loads the group detail screen and the signed-in user's privacy toggles into the profile view
 * model. SelectedGroupMemberDetail runs when a group cell is tapped and calls one of two
 * endpoints, chosen by groupsMenuType. RefreshGroupDetail reloads from the custom-group endpoint
 * only. Both build a new GroupUserList, fill GroupName, GroupId, GroupIcon, GroupInterestsLabel
 * and GroupInterestList from the response, and then point ListUsersOnDetail at the new list.
 * GetProfilePreference reads the user's email and mobile display flags. The three methods share
 * IsLoading, and because they are async void, errors are caught inside them and shown as modal
 * alerts.
 */
using System;
using IO.Swagger.Api;
using Xamarin.Forms;
using Plugin.Connectivity;
using System.Linq;
using System.Collections.ObjectModel;
using ZENLARIX.RENDATRO.Business.Entities;
using System.Text;

namespace ValleRo
{
    public partial class ProfileViewModel : BaseViewModel
    {
        #region Methods

        /// <summary>
        /// This method is called on TeamMember Cell's tap
        /// </summary>
        public async void SelectedGroupMemberDetail()
        {
            try
            {
                // Tap guard: while an earlier call is awaiting the network, the UI thread can
                // deliver another tap, and that tap returns here at once. TapCount goes back to 0
                // on the offline path, after any completed path and in the catch, so the next tap
                // is accepted again.
                if (TapCount >= 1)
                {
                    return;
                }

                // A new collection is created rather than clearing the old one, so the list still
                // bound to the screen is left as it is until ListUsersOnDetail is reassigned
                // below.
                GroupUserList = new ObservableCollection<UserInfo>();
                IsLoading = true;
                TapCount = TapCount + 1;

                if (!CrossConnectivity.Current.IsConnected)
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    TapCount = 0;
                    IsLoading = false;
                }
                else if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                {
                    // Custom groups are fetched through userService and return members wrapped in
                    // user_info. Any other menu type uses the similar-interest endpoint through
                    // MainServices, whose members arrive as flat objects.
                    if (this.groupsMenuType == GroupsMenu.CustomGroups)
                    {
                        var data = await userService.GetGroupDetail(App.ServerUrl + "/api/detailsgroup/" + TappedGroupId + "/");
                        if (data.Success && data.ResponseObject != null && data.ResponseObject.Data != null)
                        {
                            // If Data holds several items, each one overwrites GroupName, GroupId,
                            // GroupIcon and the label, so the last item wins. GroupUserList is not
                            // reset inside the loop, so it collects the members of every item.
                            foreach (var item in data.ResponseObject.Data)
                            {
                                GroupName = item.name;
                                GroupId = item.id;
                                // Without an image the group falls back to the bundled default
                                // profile picture.
                                GroupIcon = !string.IsNullOrEmpty(item.image) ? PageHelper.GetGroupImage(item.image) : "defaultProfileImage.png";

                                // Cleared for each item, so GroupInterestList ends up holding only
                                // the last item's interests.
                                GroupInterestList.Clear();
                                if (item.activities != null && item.activities.Count > 0)
                                {
                                    StringBuilder sb = new StringBuilder();

                                    foreach (var act in item.activities)
                                    {
                                        sb.Append(act.activity.title + ", ");
                                        GroupInterestList.Add(new InterestActivity()
                                        {
                                            id = act.activity.id,
                                            image = PageHelper.GetInterestImage(act.activity.image),
                                            title = act.activity.title,
                                            description = act.activity.description,
                                            is_active = act.activity.is_active,
                                        });
                                    }
                                    // Each title is followed by ", " and the trailing separator is
                                    // then trimmed. For example, Hiking and Chess build "Hiking,
                                    // Chess, ", Trim gives "Hiking, Chess," and TrimEnd(',') gives
                                    // "Hiking, Chess".
                                    GroupInterestsLabel = !string.IsNullOrEmpty(sb.ToString()) ? sb.ToString().Trim().TrimEnd(',') : string.Empty;
                                }
                                else
                                {
                                    // The label is set explicitly, so a group without activities
                                    // never keeps the previous group's text.
                                    GroupInterestsLabel = "No Interests";
                                }

                                if (!string.IsNullOrEmpty(item.image))
                                {
                                    // The groupImage field is written only when the response has
                                    // an image; otherwise it keeps whatever value it held before.
                                    groupImage = PageHelper.GetGroupImage(item.image);
                                }

                                if (item.users != null && item.users.Count > 0)
                                {
                                    foreach (var user in item.users)
                                    {
                                        string _useractivities = string.Empty;
                                        // Builds this member's interest text the same way as the
                                        // group label. A member without activities gets an empty
                                        // string rather than "No Interests".
                                        if (user.user_info.activities != null && user.user_info.activities.Count > 0)
                                        {
                                            StringBuilder sb = new StringBuilder();
                                            foreach (var act in user.user_info.activities)
                                            {
                                                sb.Append(act.activity.title + ", ");
                                            }
                                            _useractivities = !string.IsNullOrEmpty(sb.ToString()) ? sb.ToString().Trim().TrimEnd(',') : string.Empty;
                                        }
                                        // Missing parts of the location become empty strings in
                                        // the concatenation. A null state, for instance, yields
                                        // "city, , country".
                                        GroupUserList.Add(new UserInfo
                                        {
                                            UserName = user.user_info.firstname + " " + user.user_info.lastname,
                                            UserEmail = user.user_info.email,
                                            UserMobile = user.user_info.mobile,
                                            IsEmailVisible = user.user_info.is_email_display,
                                            IsMobileVisible = user.user_info.is_mobile_display,
                                            UserImage = !string.IsNullOrEmpty(user.user_info.image) ? PageHelper.GetUserImage(user.user_info.image) : "defaultProfileImage.png",
                                            UserId = user.user_info.id,
                                            UserIntrests = _useractivities,
                                            UserLocation = user.user_info.city + ", " + user.user_info.state + ", " + user.user_info.country,
                                            IsDeleteIconVisible = groupType == "My Groups" && user.user_info.id != SessionManager.UserId
                                        });
                                    }
                                }

                                // Assigned whether or not the item has members, so a group with no
                                // users shows an empty list, not the previous group's members.
                                ListUsersOnDetail = GroupUserList;
                            }
                        }
                        else
                        {
                            // Reached when the call reports failure or the body lacks Data. An
                            // empty Data list does not come here; it simply binds nothing new.
                            await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                        }
                    }
                    else
                    {
                        // The URL here is relative, unlike the custom-group call above, which
                        // prefixes App.ServerUrl itself.
                        var data = await new MainServices().Get<SimilarInterestGroupDetailResponse>("/api/similarinterestgroupdetails/" + TappedGroupId + "/");
                        // Success is judged by the status field equalling 200, not by a Success
                        // flag.
                        if (data != null && data.status == 200 && data.response != null)
                        {
                            foreach (var item in data.response)
                            {

                                GroupName = item.name;
                                GroupId = item.id;
                                // Similar-interest groups fall back to a different default icon
                                // than custom groups.
                                GroupIcon = !string.IsNullOrEmpty(item.image) ? PageHelper.GetGroupImage(item.image) : "smartGroup.png";
                                // The label shows the group's name, because this response carries
                                // no group-level activity list.
                                GroupInterestsLabel = item.name;
                                // The list is cleared and not refilled in this branch, so no
                                // interest tiles are shown for these groups.
                                GroupInterestList.Clear();
                                if (item.users != null && item.users.Count > 0)
                                {
                                    foreach (var user in item.users)
                                    {
                                        string _useractivities = string.Empty;
                                        if (user.activities != null && user.activities.Count > 0)
                                        {
                                            StringBuilder sb = new StringBuilder();
                                            foreach (var act in user.activities)
                                            {
                                                sb.Append(act.activity.title + ", ");
                                            }
                                            _useractivities = !string.IsNullOrEmpty(sb.ToString()) ? sb.ToString().Trim().TrimEnd(',') : string.Empty;
                                        }
                                        GroupUserList.Add(new UserInfo
                                        {
                                            UserName = user.firstname + " " + user.lastname,
                                            UserEmail = user.email,
                                            UserMobile = user.mobile,
                                            IsEmailVisible = user.is_email_display,
                                            IsMobileVisible = user.is_mobile_display,
                                            UserImage = !string.IsNullOrEmpty(user.image) ? PageHelper.GetUserImage(user.image) : "defaultProfileImage.png",
                                            UserId = user.id,
                                            UserIntrests = _useractivities,
                                            UserLocation = (user.city != null) && (user.state != null) && (user.country != null) ? user.city + ", " + user.state + ", " + user.country : string.Empty,
                                            IsDeleteIconVisible = false
                                        });
                                    }
                                }
                                // Rebinds the list after each item, so the screen reflects the
                                // members collected so far.
                                ListUsersOnDetail = GroupUserList;
                            }
                        }
                        else
                        {
                            await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                        }
                    }

                }
                else
                {
                    // With no access token, no request is sent.
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                }
                // Runs after every path that did not throw, including the offline branch, which
                // has already reset both values.
                TapCount = 0;
                IsLoading = false;

            }
            catch (Exception ex)
            {
                // Exceptions from the request or from reading the response land here. The guard
                // and spinner are released before the alert is awaited, so the screen is not left
                // locked while the dialog is open.
                IsLoading = false;
                TapCount = 0;
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }

        /// <summary>
        /// This method reloads the details and members of the tapped group
        /// </summary>
        public async void RefreshGroupDetail()
        {
            try
            {
                // Starts a new list, as on first load, so members are not duplicated on top of the
                // old ones.
                GroupUserList = new ObservableCollection<UserInfo>();
                IsLoading = true;

                if (!CrossConnectivity.Current.IsConnected)
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    // Also clears the tap guard of SelectedGroupMemberDetail, so a later cell tap
                    // is not blocked.
                    TapCount = 0;
                    IsLoading = false;
                }
                else if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                {
                    // Always uses the custom-group endpoint, whatever groupsMenuType is.
                    var data = await userService.GetGroupDetail(App.ServerUrl + "/api/detailsgroup/" + TappedGroupId + "/");
                    // Requires at least one item. An empty list is treated as a deleted group by
                    // the else-if below.
                    if (data.Success && data.ResponseObject != null && data.ResponseObject.Data != null && data.ResponseObject.Data.Count > 0)
                    {
                        foreach (var item in data.ResponseObject.Data)
                        {
                            GroupName = item.name;
                            GroupId = item.id;
                            GroupIcon = !string.IsNullOrEmpty(item.image) ? PageHelper.GetGroupImage(item.image) : "defaultProfileImage.png";

                            // As on first load, only the last item's interests survive the loop.
                            GroupInterestList.Clear();
                            if (item.activities != null && item.activities.Count > 0)
                            {
                                StringBuilder sb = new StringBuilder();

                                foreach (var act in item.activities)
                                {
                                    sb.Append(act.activity.title + ", ");
                                    GroupInterestList.Add(new InterestActivity()
                                    {
                                        id = act.activity.id,
                                        image = PageHelper.GetInterestImage(act.activity.image),
                                        title = act.activity.title,
                                        description = act.activity.description,
                                        is_active = act.activity.is_active,
                                    });
                                }
                                // Same trimming as on first load: "Art, Music, " becomes "Art,
                                // Music".
                                GroupInterestsLabel = !string.IsNullOrEmpty(sb.ToString()) ? sb.ToString().Trim().TrimEnd(',') : string.Empty;
                            }
                            else
                            {
                                GroupInterestsLabel = "No Interests";
                            }

                            if (!string.IsNullOrEmpty(item.image))
                            {
                                // Updated only when an image is present, so an image-less refresh
                                // keeps the earlier value.
                                groupImage = PageHelper.GetGroupImage(item.image);
                            }

                            if (item.users != null && item.users.Count > 0)
                            {
                                foreach (var user in item.users)
                                {
                                    string _useractivities = string.Empty;
                                    // Member interests are joined the same way as the group label;
                                    // without activities the text stays empty.
                                    if (user.user_info.activities != null && user.user_info.activities.Count > 0)
                                    {
                                        StringBuilder sb = new StringBuilder();
                                        foreach (var act in user.user_info.activities)
                                        {
                                            sb.Append(act.activity.title + ", ");
                                        }
                                        _useractivities = !string.IsNullOrEmpty(sb.ToString()) ? sb.ToString().Trim().TrimEnd(',') : string.Empty;
                                    }
                                    // Built with the same member mapping as the custom-group
                                    // branch of SelectedGroupMemberDetail, so a refresh shows
                                    // identical rows.
                                    GroupUserList.Add(new UserInfo
                                    {
                                        UserName = user.user_info.firstname + " " + user.user_info.lastname,
                                        UserEmail = user.user_info.email,
                                        UserMobile = user.user_info.mobile,
                                        IsEmailVisible = user.user_info.is_email_display,
                                        IsMobileVisible = user.user_info.is_mobile_display,
                                        UserImage = !string.IsNullOrEmpty(user.user_info.image) ? PageHelper.GetUserImage(user.user_info.image) : "defaultProfileImage.png",
                                        UserId = user.user_info.id,
                                        UserIntrests = _useractivities,
                                        UserLocation = user.user_info.city + ", " + user.user_info.state + ", " + user.user_info.country,
                                        IsDeleteIconVisible = groupType == "My Groups" && user.user_info.id != SessionManager.UserId
                                    });
                                }
                            }

                            // The same rule as on first load applies: with no members, an empty
                            // list is bound.
                            ListUsersOnDetail = GroupUserList;
                        }
                    }
                    else if (data.Success && data.ResponseObject != null && data.ResponseObject.Data != null && data.ResponseObject.Data.Count < 1)
                    {
                        // A successful response with zero items means the group is gone. A
                        // response with Success false matches neither branch, so it shows no alert
                        // and only clears the spinner.
                        await App.Instance.Alert("Group does not exist.", "Alert", "OK");
                    }
                }
                else
                {
                    // Without an access token, no request is sent and only the alert appears.
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                }
                // Unlike SelectedGroupMemberDetail, this method neither raises nor checks
                // TapCount, so refreshes are not guarded against overlapping calls.
                IsLoading = false;
            }
            catch (Exception)
            {
                IsLoading = false;
                // A refresh failure leaves the last bound member list on screen, because
                // ListUsersOnDetail was not reassigned.
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }

        /// <summary>
        /// This method is called for managing the privacy 
        /// </summary>
        public async void GetProfilePreference()
        {
            // The connectivity check runs before the try, so when offline the spinner is never
            // shown.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
            }
            else
            {
                try
                {
                    IsLoading = true;

                    // Only a null token is turned away here; the other methods also turn away an
                    // empty one.
                    if (SessionManager.AccessToken != null)
                    {
                        // Fetches the signed-in user's own details; only the two display flags are
                        // read from the result.
                        var IsShowProfileInGroupResponse = await userService.GetUserDetails(App.ServerUrl + "/api/detailsuser/");

                        if (IsShowProfileInGroupResponse.Success && IsShowProfileInGroupResponse.ResponseObject != null && IsShowProfileInGroupResponse.ResponseObject.Data != null)
                        {
                            foreach (var item in IsShowProfileInGroupResponse.ResponseObject.Data)
                            {
                                // If Data holds several records, the last one's flags are the ones
                                // kept.
                                IsDisplayEmailEnabled = item.is_email_display;
                                IsDisplayContactEnabled = item.is_mobile_display;
                            }
                        }
                        else
                        {
                            // Reached on a failed call or a missing body; both toggles keep their
                            // current values.
                            await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                        }
                    }
                    else
                    {
                        // No request is made without a token; the toggles are left unchanged.
                        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                    }
                }
                catch (Exception)
                {
                    // A failure leaves the toggles as they were and tells the user.
                    IsLoading = false;
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                }
            }
            // Runs on every path, including offline and after the catch, so the spinner is always
            // cleared.
            IsLoading = false;
        }

        #endregion
    }
}
