using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using IO.Swagger.Client;
using IO.Swagger.Model;
using ValleRo;

namespace IO.Swagger.Api
{
    /// <summary>
    /// The app's generated-style backend client; each call goes to the same /api/ path as its
    /// MainServices twin (in the ProfileViewModel partial files) and maps the {status, response} reply to the
    /// shape its caller checks.
    /// </summary>
    public class UserApi
    {
        public ApiClient ApiClient { get; } = new ApiClient();

        /// <summary>
        /// First page of GET /api/searchuser/; null unless the backend answers status 200.
        /// </summary>
        public async Task<List<SearchUserObject>> UserSearchAsync(string searchTerm)
        {
            var reply = await ApiClient.CallAsync<ServiceResponse<List<SearchUserObject>>>(HttpMethod.Get,
                "/api/searchuser/?page=1&search_term=" + WebUtility.UrlEncode(searchTerm ?? string.Empty), null);
            return reply != null && reply.StatusCode == 200 ? reply.Data : null;
        }
    }

    public class ProfileApi
    {
        public ApiClient ApiClient { get; } = new ApiClient();

        /// <summary>
        /// POST /api/contactus/; StatusCode is the backend's status as a string.
        /// </summary>
        public async Task<StatusResponse> ContactUsAsync(ContactUsApi body)
        {
            var data = new Bodydata { Name = body.name, Email = body.email, Message = body.message };
            var reply = await ApiClient.CallAsync<ResponseWrapper>(HttpMethod.Post, "/api/contactus/", data);
            return ApiCalls.ToStatus(reply);
        }

        /// <summary>
        /// PUT /api/removegroupmember/{groupId} {user_id}. The group is the one the shared
        /// ProfileViewModel has open (TappedGroupId) unless given. Null unless status 200.
        /// </summary>
        public async Task<ResponseWrapper> DeleteUsersFromGroupAsync(int? userId, int? groupId = null)
        {
            int group = groupId ?? ServiceContainer.Resolve<ProfileViewModel>().TappedGroupId;
            var reply = await ApiClient.CallAsync<ResponseWrapper>(HttpMethod.Put, "/api/removegroupmember/" + group, new Bodydata { UserId = userId });
            return reply != null && reply.Status == 200 ? reply : null;
        }
    }

    public class EventsApi
    {
        public ApiClient ApiClient { get; } = new ApiClient();

        /// <summary>
        /// One page of the profile's event lists (PageType: "[MyEvents|RSVPEvents] Upcoming|Past").
        /// Null when the page is empty or the call failed.
        /// </summary>
        public Task<EventsResponse> GetEventsAsync(RequestEventsApi body)
        {
            return GetListAsync(body.PageType, body.PageNo ?? 1);
        }

        /// <summary>
        /// Same lists, by named arguments; pageType "MyGroups" reads /api/mygroups/. The backend
        /// takes only the page, so the other filters are not sent.
        /// </summary>
        public Task<EventsResponse> GetEventsAsync(int? pageNo = null, int? limit = null, string type = null, string interest = null,
            string subInterest = null, string user = null, string friendlyUser = null, string affinityGroup = null,
            string affinityType = null, string keyword = null, int? seed = null, string language = null, string location = null,
            double? lat = null, double? lng = null, double? radius = null, string startDate = null, string endDate = null,
            string sortBy = null, string sortOrder = null, int? popular = null, int? publish = null, bool? fetchTribePost = null,
            bool? showSignUps = null, int? eventId = null, string category = null, string profilePage = null, string pageType = null)
        {
            return GetListAsync(pageType, pageNo ?? 1);
        }

        /// <summary>
        /// PUT /api/cancelevent/{id}/ {comment}.
        /// </summary>
        public async Task<StatusResponse> CancelEventAsync(CancelEventReqApi body)
        {
            var reply = await ApiClient.CallAsync<ResponseWrapper>(HttpMethod.Put, "/api/cancelevent/" + body.eventID + "/", new Bodydata { Comment = body.cancelReason });
            return ApiCalls.ToStatus(reply);
        }

        private async Task<EventsResponse> GetListAsync(string pageType, int page)
        {
            string path;
            switch (pageType)
            {
                case "MyGroups": path = "/api/mygroups/"; break;
                case "MyEvents Past":
                case "Past": path = "/api/passedevents/"; break;
                case "RSVPEvents Upcoming": path = "/api/rsvpupcomingevents/"; break;
                case "RSVPEvents Past": path = "/api/rsvppassedevents/"; break;
                default: path = "/api/upcomingevents/"; break;
            }
            var reply = await ApiClient.CallAsync<ResponseArrayWrapper>(HttpMethod.Get, path + "?page=" + page, null);
            if (reply == null || reply.Status != 200 || reply.Response == null || reply.Response.Count == 0)
                return null;
            return new EventsResponse { ResponseArray = new ObservableCollection<ResponseArray>(reply.Response) };
        }
    }

    public class GroupsApi
    {
        public ApiClient ApiClient { get; } = new ApiClient();

        /// <summary>
        /// POST /api/group/ (group_type 0). OK on status 200, PartialContent otherwise.
        /// </summary>
        public Task<ApiResponse<object>> CreateGroupWithHttpInfoAsync(CreateGroupApi body)
        {
            return ApiCalls.SaveGroupAsync(ApiClient, HttpMethod.Post, "/api/group/", ApiCalls.GroupBody(body.name, 0, body.users, body.intrests, body.image));
        }

        /// <summary>
        /// PUT /api/updategroup/{id}/.
        /// </summary>
        public Task<ApiResponse<object>> UpdateGroupWithHttpInfoAsync(GroupDetail body)
        {
            return ApiCalls.SaveGroupAsync(ApiClient, HttpMethod.Put, "/api/updategroup/" + body.groupID + "/", ApiCalls.GroupBody(body.name, 0, body.users, body.intrests, body.image));
        }

        /// <summary>
        /// Deletes each listed group (PUT /api/cancelgroup/{id}/); OK when all succeeded.
        /// </summary>
        public async Task<ApiResponse<object>> GroupDelete2WithHttpInfoAsync(AddFavouriteApi body)
        {
            bool all = true;
            foreach (var id in body.favourites ?? new List<int>())
                all &= await ApiCalls.CancelGroupAsync(ApiClient, id) != string.Empty;
            return new ApiResponse<object>(all ? HttpStatusCode.OK : HttpStatusCode.PartialContent);
        }

        /// <summary>
        /// PUT /api/cancelgroup/{id}/; "" unless status 200.
        /// </summary>
        public Task<string> GroupDeleteAsync(int? id)
        {
            return ApiCalls.CancelGroupAsync(ApiClient, id);
        }
    }

    public class TribesApi
    {
        public ApiClient ApiClient { get; } = new ApiClient();

        /// <summary>
        /// POST /api/group/ (group_type 2).
        /// </summary>
        public Task<ApiResponse<object>> CreateTribeWithHttpInfoAsync(CreateTribeApi body)
        {
            return ApiCalls.SaveGroupAsync(ApiClient, HttpMethod.Post, "/api/group/", ApiCalls.GroupBody(body.name, 2, body.users, body.intrests, body.image));
        }

        public Task<ApiResponse<object>> UpdateTribeWithHttpInfoAsync(GroupDetail body)
        {
            return ApiCalls.SaveGroupAsync(ApiClient, HttpMethod.Put, "/api/updategroup/" + body.groupID + "/", ApiCalls.GroupBody(body.name, 2, body.users, body.intrests, body.image));
        }

        /// <summary>
        /// Tribes are deleted through the groups' cancelgroup path.
        /// </summary>
        public Task<string> TribeDeleteAsync(int? id)
        {
            return ApiCalls.CancelGroupAsync(ApiClient, id);
        }
    }

    /// <summary>
    /// Mapping shared by the Api classes.
    /// </summary>
    internal static class ApiCalls
    {
        internal static StatusResponse ToStatus(ResponseWrapper reply)
        {
            return reply == null ? null : new StatusResponse { StatusCode = reply.Status.ToString() };
        }

        /// <summary>
        /// The body the twins send: members, then the signed-in user.
        /// </summary>
        internal static Bodydata GroupBody(string name, int groupType, IList<UserInfo> users, List<InterestActivity> interests, string image)
        {
            var data = new Bodydata
            {
                Name = name,
                GroupType = groupType,
                Image = image ?? string.Empty,
                Interests = (interests ?? new List<InterestActivity>()).Select(i => new UserIntersts { ActivityId = i.id }).ToList(),
                Groupusers = (users ?? new List<UserInfo>()).Select(u => new Userid { _UserId = u.UserId }).ToList()
            };
            data.Groupusers.Add(new Userid { _UserId = SessionManager.UserId });
            return data;
        }

        internal static async Task<ApiResponse<object>> SaveGroupAsync(ApiClient client, HttpMethod method, string path, Bodydata data)
        {
            var reply = await client.CallAsync<ResponseWrapper>(method, path, data);
            bool ok = reply != null && reply.Status == 200 && reply.Response != null;
            return new ApiResponse<object>(ok ? HttpStatusCode.OK : HttpStatusCode.PartialContent);
        }

        internal static async Task<string> CancelGroupAsync(ApiClient client, int? id)
        {
            var reply = await client.CallAsync<ResponseWrapper>(HttpMethod.Put, "/api/cancelgroup/" + id + "/", new object());
            return reply != null && reply.Status == 200 ? reply.Status.ToString() : string.Empty;
        }
    }
}
