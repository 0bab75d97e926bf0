/*
 * Runs the confirm actions of a profile screen (deleting a group or tribe, removing a group
 * member, cancelling an event) as PUT calls, and pages group and tribe lists in with GET calls.
 * The tapped ids, page counters, lists and UI flags such as IsLoading, TapCount and
 * IsDeleteOptionVisible are shared view-model state. After a successful change, the affected page
 * counter goes back to 1 and its lists are cleared before reloading, so fresh results do not
 * append to stale ones. A 401 status on any call goes to SignOut instead of showing an alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.Connectivity;
using Plugin.Permissions;
using System.Net.Http;
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Auth;

using System.Net.Http.Headers;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Geolocator;
using Plugin.Permissions.Abstractions;
using IO.Swagger.Model;

namespace ValleRo
{
    public partial class ProfileViewModel : BaseViewModel
    {
        /// <summary>
        /// Groups and tribes are both sent to the same cancelgroup endpoint; only the id placed in
        /// the URL differs.
        /// </summary>
        public async Task ConfirmToDeleteBtnClick()
        {
            // If the active page is Groups, the group id is used; on any other page, the tribe id
            // is used. For example, on Tribes with TappedTribeId 7 the request path is
            // "/api/cancelgroup/7/".
            int Id = App.CurrentActivePageName == ActivePage.Groups ? TappedGroupId : TappedTribeId;
            try
            {
                IsLoading = true;
                if (CrossConnectivity.Current.IsConnected)
                {
                    // An empty object goes as the body, since the URL id alone names the item to
                    // cancel.
                    LikeEventResponse postObj = new LikeEventResponse();
                    var res = await new MainServices().Put<ResponseWrapper>("/api/cancelgroup/" + Id + "/", postObj);

                    // Success needs status 200 and a non-null Response together; a 200 with a null
                    // Response falls through to the error branch.
                    if (res != null && res.Status == 200 && res.Response != null)
                    {
                        IsDeleteOptionVisible = false;
                        await App.Instance.Alert("Deleted Successfully", "Alert", "OK");
                        if (App.CurrentActivePageName == ActivePage.Groups)
                        {
                            // The page counter resets and both the temporary and the shown lists
                            // are cleared before reloading, so page 1 is fetched again into empty
                            // lists.
                            pageNoGroup = 1;
                            tempGroupList.Clear();
                            GroupsList.Clear();
                            LoadMoreGroups.Execute(null);
                        }
                        else
                        {
                            pageNoTribe = 1;
                            tempTribeList.Clear();
                            TribesList.Clear();
                            LoadTribes();
                        }
                    }
                    else
                    {
                        // On a 401, IsDeleteOptionVisible is left unchanged and no alert is shown;
                        // only SignOut runs.
                        if (res != null && res.Status == 401)
                        {
                            SignOut();
                        }
                        else
                        {
                            IsDeleteOptionVisible = false;
                            await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                        }
                    }
                    res = null;
                }
                else
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    // TapCount is also reset below, so this reset is repeated on the offline path.
                    TapCount = 0;
                }
                // These resets run after both the connected and offline branches, and the catch
                // block repeats them, so TapCount returns to 0 on every path out of the method.
                IsLoading = false;
                TapCount = 0;
            }
            catch (Exception e)
            {
                IsLoading = false;
                TapCount = 0;
                IsDeleteOptionVisible = false;
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }
        /// <summary>
        /// Declared async void, so callers cannot await it or see its exceptions; the try block
        /// catches any failure and shows the generic alert instead.
        /// </summary>
        public async void ConfirmToDeleteMemberBtnClick()
        {
            try
            {
                IsLoading = true;
                if (CrossConnectivity.Current.IsConnected)
                {
                    // All 31 constructor arguments are null, and only UserId is set afterwards, so
                    // the request body carries just the member to remove.
                    var reqObj = new Bodydata(null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
                        null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
                    reqObj.UserId = TappedUserToRemoveId;
                    // Unlike the delete call above, this URL has no trailing slash after the group
                    // id.
                    var res = await new MainServices().Put<ResponseWrapper>("/api/removegroupmember/" + TappedGroupId, reqObj);

                    if (res != null && res.Status == 200 && res.Response != null)
                    {
                        IsDeleteOptionVisible = false;
                        await App.Instance.Alert("User Removed Successfully", "Alert", "OK");
                        // The removed user is dropped from GroupUserList locally by matching
                        // UserId instead of reloading the member list from the server.
                        var first = GroupUserList.Where(item => item.UserId == TappedUserToRemoveId).FirstOrDefault();
                        GroupUserList.Remove(first);
                    }
                    else
                    {
                        if (res != null && res.Status == 401)
                        {
                            // On a 401, the flags are reset before SignOut, and they are reset
                            // again after the branch.
                            IsLoading = false;
                            TapCount = 0;
                            SignOut();
                        }
                        else
                        {
                            IsDeleteOptionVisible = false;
                            await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                        }
                    }
                    res = null;
                }
                else
                {
                    // This alert is not awaited, so the flags below are reset while it is still
                    // showing.
                    App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    TapCount = 0;
                }
                IsLoading = false;
                TapCount = 0;
            }
            catch (Exception e)
            {
                IsLoading = false;
                TapCount = 0;
                IsDeleteOptionVisible = false;
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }

        /// <summary>
        /// Has no connectivity check and does not set IsLoading; any failure, offline included,
        /// reaches the catch block and its generic alert.
        /// </summary>
        public async void ConfirmToCancelEvent()
        {
            try
            {
                Bodydata reqObj = new Bodydata(null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
                    null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
                // The user's cancellation reason is the only field sent in the body.
                reqObj.Comment = ReasonToCancelMessage;
                var res = await new MainServices().Put<ResponseWrapper>("/api/cancelevent/" + TappedEventToCancelId + "/", reqObj);

                if (res != null && res.Status == 200 && res.Response != null)
                {
                    await App.Instance.Alert("Cancelled Successfully", "Alert", "OK");
                    // Clearing both lists and setting the page back to "MyEvents Upcoming" page 1
                    // makes GetEventList rebuild the upcoming list from its first page.
                    templist.Clear(); MyEventsList.Clear();
                    pageType = "MyEvents Upcoming";
                    pageNo = 1;
                    GetEventList();
                    // The reason panel is hidden only after the reload call has started, and only
                    // on success; on failure it stays open.
                    IsReasonToCancelVisible = false;
                }
                else
                {
                    if (res != null && res.Status == 401)
                    {
                        SignOut();
                    }
                    else
                        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                }
            }
            catch (Exception e)
            {
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }
        /// <summary>
        /// Picks the endpoint from the menu state. Joined uses similarinterestgroup, a groupType of
        /// "My Groups" uses mygroups, and anything else uses customgroups. It returns true only
        /// when the page held at least one item. An empty page, missing token, non-200 status or
        /// exception all return false.
        /// </summary>
        public async Task<bool> GetProfileGroupsListData()
        {
            try
            {
                // groupsMenuType is checked first, so Joined wins even when groupType is "My
                // Groups".
                if (groupsMenuType == GroupsMenu.Joined)
                {
                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        // The page number goes into the query string; with pageNoGroup 2 the path
                        // is "/api/similarinterestgroup/?page=2".
                        var res = await new MainServices().Get<ResponseArrayWrapper>("/api/similarinterestgroup/?page=" + pageNoGroup);

                        if (res != null && res.Status == 200 && res.Response != null && res.Response.Count > 0)
                        {
                            foreach (var item in res.Response)
                            {
                                // GroupMembersCount is overwritten for each item, so it ends up
                                // holding the last item's count. If an item's MembersCount is
                                // null, .Value throws, the catch returns false, and any items
                                // already added stay in GroupsList.
                                GroupMembersCount = item.MembersCount.Value;
                                GroupsList.Add(item);
                            }
                            return true;
                        }
                        else
                        {
                            if (res != null && res.Status == 401)
                            {
                                SignOut();
                                return false;
                            }
                            else
                                return false;
                        }
                    }
                    else return false;
                }
                else if (groupType == "My Groups")
                {
                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        var res = await new MainServices().Get<ResponseArrayWrapper>("/api/mygroups/?page=" + pageNoGroup);

                        if (res != null && res.Status == 200 && res.Response != null && res.Response.Count > 0)
                        {
                            foreach (var item in res.Response)
                            {
                                GroupMembersCount = item.MembersCount.Value;
                                GroupsList.Add(item);
                            }
                            return true;
                        }
                        else
                        {
                            if (res != null && res.Status == 401)
                            {
                                SignOut();
                                return false;
                            }
                            else
                                return false;
                        }
                    }
                    else return false;
                }
                else
                {
                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        var res = await new MainServices().Get<ResponseArrayWrapper>("/api/customgroups/?page=" + pageNoGroup);

                        if (res != null && res.Status == 200 && res.Response != null && res.Response.Count > 0)
                        {
                            foreach (var item in res.Response)
                            {
                                GroupMembersCount = item.MembersCount.Value;
                                GroupsList.Add(item);
                            }
                            return true;
                        }
                        else
                        {
                            if (res != null && res.Status == 401)
                            {
                                SignOut();
                                return false;
                            }
                            else
                                return false;
                        }
                    }
                    else return false;
                }
            }
            catch (Exception e)
            {
                // Every exception becomes false, so a caller cannot tell a failed request apart
                // from an empty page.
                return false;
            }
        }
        /// <summary>
        /// Follows the same return rules as the group loader, but without a try block, so network
        /// or parsing exceptions reach the caller.
        /// </summary>
        public async Task<bool> GetProfileTribesListData()
        {
            if (!string.IsNullOrEmpty(SessionManager.AccessToken))
            {
                var res = await new MainServices().Get<ResponseArrayWrapper>("/api/mytribes/?page=" + pageNoTribe);

                if (res != null && res.Status == 200 && res.Response != null && res.Response.Count > 0)
                {
                    foreach (var tribe in res.Response)
                    {
                        // Tribes are appended to the shown list, so page 2 adds to page 1 unless
                        // the caller cleared TribesList first, as the delete path does.
                        TribesList.Add(tribe);
                    }
                    return true;
                }
                else
                {
                    if (res != null && res.Status == 401)
                    {
                        SignOut();
                        return false;
                    }
                    else
                        return false;
                }
            }
            else return false;
        }
    }
}
