namespace ValleRo
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using IO.Swagger.Model;
    using Newtonsoft.Json.Linq;
    using NSServiceManager;

    /// <summary>
    /// The calls that take a "{token}/{id}" or "{token}/{page}/{size}" path (ProfileViewModel.GroupsTribesUsers.cs).
    /// Each goes to the same backend path as its MainServices twin; the token itself is sent as the
    /// usual Authorization item.
    /// </summary>
    public partial class UserService
    {
        /// <summary>
        /// A full URL is kept; a token path becomes App.ServerUrl + format filled with its last
        /// count segments.
        /// </summary>
        private static string TokenPathToUrl(string path, string format, int count)
        {
            if (path.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                return path;
            var parts = path.Split('/');
            return App.ServerUrl + string.Format(format, parts.Skip(Math.Max(0, parts.Length - count)).ToArray<object>());
        }

        private async Task<ResponseWrapper> GetWrapper(string url)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            return ToWrapper(await this.webServiceManager.Get<ServiceResponse<JToken>>(url, headers));
        }

        private async Task<ResponseWrapper> PutWrapper(string url, object body)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            return ToWrapper(await this.webServiceManager.Put<ServiceResponse<JToken>, object>(url, body, headers));
        }

        private static ResponseWrapper ToWrapper(ResponseData<ServiceResponse<JToken>> reply)
        {
            bool ok = reply.Success && reply.ResponseObject != null;
            return ResponseWrapper.FromReply(ok ? reply.ResponseObject.StatusCode : 0, ok ? reply.ResponseObject.Data : null);
        }

        /// <summary>
        /// PUT /api/cancelgroup/{id}/.
        /// </summary>
        public Task<ResponseWrapper> DeleteGroup(string path)
        {
            return PutWrapper(TokenPathToUrl(path, "/api/cancelgroup/{0}/", 1), new object());
        }

        /// <summary>
        /// Leaving is removing the signed-in user from the group: PUT /api/removegroupmember/{id} {user_id}.
        /// </summary>
        public Task<ResponseWrapper> LeaveSmartGroup(string path)
        {
            return PutWrapper(TokenPathToUrl(path, "/api/removegroupmember/{0}", 1), new Bodydata { UserId = SessionManager.UserId });
        }

        public Task<ResponseWrapper> LeaveCustomGroup(string path)
        {
            return PutWrapper(TokenPathToUrl(path, "/api/removegroupmember/{0}", 1), new Bodydata { UserId = SessionManager.UserId });
        }

        /// <summary>
        /// GET /api/mygroups/?page={page} (the backend's page size is fixed).
        /// </summary>
        public Task<ResponseWrapper> GetMygroups(string path)
        {
            return GetWrapper(TokenPathToUrl(path, "/api/mygroups/?page={0}", 2));
        }

        /// <summary>
        /// The group's detail row (GET /api/detailsgroup/{id}/) as SecondaryResponse.
        /// </summary>
        public Task<ResponseWrapper> GetGroupByType(string path)
        {
            return GetWrapper(TokenPathToUrl(path, "/api/detailsgroup/{0}/", 1));
        }

        /// <summary>
        /// The signed-in user's row (GET /api/detailsuser/), whose display flags are the privacy.
        /// </summary>
        public Task<ResponseWrapper> GetFriendsPrivacyByGroupId(string path)
        {
            return GetWrapper(App.ServerUrl + "/api/detailsuser/");
        }

        /// <summary>
        /// GET /api/detailsuser/ (the user is the one the token belongs to).
        /// </summary>
        public Task<ResponseWrapper> GetMyuser(string path)
        {
            return GetWrapper(App.ServerUrl + "/api/detailsuser/");
        }

        /// <summary>
        /// PUT /api/updateuser/ (the signed-in user).
        /// </summary>
        public Task<ResponseWrapper> UpdateUser(string path, Bodydata body)
        {
            return PutWrapper(App.ServerUrl + "/api/updateuser/", body);
        }

        /// <summary>
        /// GET /api/suggestedusers/?page={page}.
        /// </summary>
        public Task<ResponseWrapper> GetSuggestedUsers(string path)
        {
            return GetWrapper(TokenPathToUrl(path, "/api/suggestedusers/?page={0}", 2));
        }

        /// <summary>
        /// GET /api/detailsgroup/{id}/ (tribes are groups).
        /// </summary>
        public Task<ResponseWrapper> GetTribeDetail(string path)
        {
            return GetWrapper(TokenPathToUrl(path, "/api/detailsgroup/{0}/", 1));
        }

        /// <summary>
        /// Keeps or forgets the stored user token that the next start signs in with.
        /// </summary>
        public Task SaveLoginStateAsync(bool isLoggedIn)
        {
            Settings.AppSettings.AddOrUpdateValue<string>("CustomUserAccessToken", isLoggedIn ? SessionManager.AccessToken : string.Empty);
            return Task.CompletedTask;
        }
    }
}
