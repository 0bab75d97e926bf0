/*
 * Sends authenticated HTTP requests for user accounts, events, interests, groups, notifications
 * and search, each public method being a thin async wrapper over a WebServiceManager taken from
 * ServiceContainer. Every method follows the same two steps. First it empties the instance's
 * shared headers list and adds a single Authorization entry built from SessionManager.AccessToken.
 * Then it awaits a Get, Post or Put on the manager with the caller's URL, an optional body and
 * that list. Callers build the full URL themselves, and of the methods here only GetGroupDetail
 * rewrites it first. Results come back as ResponseData wrapping ServiceResponse of the endpoint's
 * payload type, just as the manager returns them.
 */
namespace ValleRo
{
    using NSServiceManager;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// User service.
    /// </summary>
    public partial class UserService : IUserService
    {
        /// <summary>
        /// The WMS.
        /// </summary>
        private readonly WebServiceManager webServiceManager;
        /// <summary>
        /// One list is shared by every request method rather than created per call, so at any
        /// moment it holds the entries of the latest call that filled it. The list object is
        /// created once in the constructor and passed by reference to the manager on each request.
        /// </summary>
        private List<RequestHeaderItem> headers;

        /// <summary>
        /// Resolves the manager through ServiceContainer once, at construction. Because the field
        /// is readonly, whatever the container hands back at that moment is used by every later
        /// call on this instance.
        /// </summary>
        public UserService()
        {
            this.webServiceManager = ServiceContainer.Resolve<WebServiceManager>();
            this.headers = new List<RequestHeaderItem>();
        }

        /// <summary>
        /// Customs the sign up service.
        /// </summary>
        /// <returns>The sign up service.</returns>
        /// <param name="URL">URL.</param>
        /// <param name="user">User.</param>
        public async Task<ResponseData<ServiceResponse<CustonSignUpUserResponse>>> CustomSignUpService(string URL, ValleRo.User user)
        {
            // Clearing first keeps exactly one Authorization entry per request. Without it each
            // call would append another, so the second request from the same instance would carry
            // two Authorization entries and the tenth would carry ten.
            if (headers != null)
                headers.Clear();
            // The token is read from SessionManager at call time, not cached in this class, so a
            // token stored after sign-in is used by the very next request. With AccessToken "abc"
            // the value is "Bearer abc". A null token yields "Bearer " alone, since C# string
            // concatenation treats null as empty.
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            // Posts the User as the body and returns the manager's typed result unchanged. Because
            // the same list object is reused, the next call on this instance clears and refills
            // it.
            return await this.webServiceManager.Post<ServiceResponse<CustonSignUpUserResponse>, User>(URL, user, headers);
        }

        /// <summary>
        /// Signs the in service.
        /// </summary>
        /// <returns>The in service.</returns>
        /// <param name="URL">URL.</param>
        /// <param name="user">User.</param>
        public async Task<ResponseData<ServiceResponse<SignInUserResponse>>> SignInService(string URL, ValleRo.User user)
        {
            // Sign-in sends the same Bearer header as every other call, so whatever token
            // SessionManager holds beforehand, possibly none, goes along with the credentials.
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer "  + SessionManager.AccessToken });
            return await this.webServiceManager.Post<ServiceResponse<SignInUserResponse>, User>(URL, user, headers);
        }

        /// <summary>
        /// Socials the sign up service.
        /// </summary>
        /// <returns>The sign up service.</returns>
        /// <param name="URL">URL.</param>
        /// <param name="user">User.</param>
        public async Task<ResponseData<ServiceResponse<SocialSignUpUserResponse>>> SocialSignUpService(string URL, ValleRo.User user)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            return await this.webServiceManager.Post<ServiceResponse<SocialSignUpUserResponse>, User>(URL, user, headers);
        }

        /// <summary>
        /// Signs the out service.
        /// </summary>
        /// <returns>The out service.</returns>
        /// <param name="URL">URL.</param>
        public async Task<ResponseData<ServiceResponse<string>>> SignOutService(string URL)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            // Sign-out is a Put with no payload. The User type argument only fills the generic
            // slot, and null is handed to the manager as the body, leaving the URL and the
            // Authorization entry as the only request data supplied here.
            return await this.webServiceManager.Put<ServiceResponse<string>, User>(URL, null, headers);
        }

        /// <summary>
        /// Forgots the password service.
        /// </summary>
        /// <returns>The password service.</returns>
        /// <param name="URL">URL.</param>
        /// <param name="user">User.</param>
        public async Task<ResponseData<ServiceResponse<ForgotPasswordResponse>>> ForgotPasswordService(string URL, ValleRo.User user)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            return await this.webServiceManager.Post<ServiceResponse<ForgotPasswordResponse>, User>(URL, user, headers);
        }

        /// <summary>
        /// Verifies the user service.
        /// </summary>
        /// <returns>The user service.</returns>
        /// <param name="URL">URL.</param>
        /// <param name="user">User.</param>
        public async Task<ResponseData<ServiceResponse<VerifyUserResponse>>> VerifyUserService(string URL, ValleRo.VerifyingUser user)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            // Verification is sent with Put and a VerifyingUser body, unlike the sign-up and
            // sign-in calls, which Post a User.
            return await this.webServiceManager.Put<ServiceResponse<VerifyUserResponse>, VerifyingUser>(URL, user, headers);
        }

        public async Task<ResponseData<ServiceResponse<VerifyUserResponse>>> ResetPasswordservice(string URL, ResetPasswordUser user)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            // Reuses VerifyUserResponse as the result type, so a password reset is read back in
            // the same shape as a verification.
            return await this.webServiceManager.Put<ServiceResponse<VerifyUserResponse>, ResetPasswordUser>(URL, user, headers);
        }

        public async Task<ResponseData<ServiceResponse<EventResponse>>> CreateEventService(string URL, Event userEvent)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken});
            // Creating an event is a Post with the Event as the body. The server's reply is typed
            // as EventResponse rather than echoing the Event type.
            return await this.webServiceManager.Post<ServiceResponse<EventResponse>, Event>(URL, userEvent, headers);
        }

        public async Task<ResponseData<ServiceResponse<List<ValleRo.Interest>>>> GetAllInterests(string URL)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " +  SessionManager.AccessToken });
            // Get calls pass no body, so any query string or identifier must already be part of
            // URL; the manager receives only the URL and the headers.
            return await this.webServiceManager.Get<ServiceResponse<List<ValleRo.Interest>>>(URL, headers);
        }

        public async Task<ResponseData<ServiceResponse<List<SetInterestResponse>>>> SetUserInterest(string URL, SetInterestData createInterest)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            // The reply is typed as a list of SetInterestResponse, so one request can report
            // several interests at once.
            return await this.webServiceManager.Post<ServiceResponse<List<SetInterestResponse>>, SetInterestData>(URL, createInterest, headers);
        }

        public async Task<ResponseData<ServiceResponse<UpdateUserLocation>>> UpdateUserLocation(string URL, UpdateUserLocation userLocation)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            // The same UpdateUserLocation type serves as both the Put body and the response
            // payload type.
            return await this.webServiceManager.Put<ServiceResponse<UpdateUserLocation>, UpdateUserLocation>(URL, userLocation, headers);
        }

        public async Task<ResponseData<ServiceResponse<List<UserInterestResponse>>>> GetUserInterests(string URL)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            return await this.webServiceManager.Get<ServiceResponse<List<UserInterestResponse>>>(URL, headers);
        }

        public async Task<ResponseData<ServiceResponse<List<EventListing>>>> GetEventListing(string URL)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            return await this.webServiceManager.Get<ServiceResponse<List<EventListing>>>(URL, headers);
        }

        public async Task<ResponseData<ServiceResponse<FreeTimeEventResponse>>> SetFreeTimeEventService(string URL, FreeTimeEvent freeTimeEvent)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            // Creating and updating a free-time event share the same body and result types and
            // differ only in the verb: Post here, Put in UpdateFreeTimeEventService.
            return await this.webServiceManager.Post<ServiceResponse<FreeTimeEventResponse>, FreeTimeEvent>(URL, freeTimeEvent, headers);
        }

        public async Task<ResponseData<ServiceResponse<FreeTimeEventResponse>>> UpdateFreeTimeEventService(string URL, FreeTimeEvent freeTimeEvent)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            return await this.webServiceManager.Put<ServiceResponse<FreeTimeEventResponse>, FreeTimeEvent>(URL, freeTimeEvent, headers);
        }

        public async Task<ResponseData<ServiceResponse<CheckUserResponse>>> CheckUserExistService(string URL, ValleRo.User user)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            // Checking whether a user exists is a Post of the full User, not a Get, so the lookup
            // data travels in the body instead of the URL.
            return await this.webServiceManager.Post<ServiceResponse<CheckUserResponse>, User>(URL, user, headers);
        }

        public async Task<ResponseData<ServiceResponse<List<GroupsResponse>>>> GetAllGroups(string URL)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            return await this.webServiceManager.Get<ServiceResponse<List<GroupsResponse>>>(URL, headers);
        }

        public async Task<ResponseData<ServiceResponse<List<EventListing>>>> SearchEvents(string URL)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            // Makes the same Get with the same result type as GetEventListing; only the URL the
            // caller builds tells the two apart.
            return await this.webServiceManager.Get<ServiceResponse<List<EventListing>>>(URL, headers);
        }


        public async Task<ResponseData<ServiceResponse<CustomServiceResponse>>> AddMemberToTribe(string URL, AddTribeMember tribeMember)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            // Adding a tribe member posts an AddTribeMember body and reads back a
            // CustomServiceResponse payload.
            return await this.webServiceManager.Post<ServiceResponse<CustomServiceResponse>, AddTribeMember>(URL, tribeMember, headers);
        }

        public async Task<ResponseData<ServiceResponse<LeaveCustomGroupResponse>>> LeaveCustomGroup(string URL, IO.Swagger.Model.Bodydata user)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            // The body type is named by its full IO.Swagger.Model path, while every other request
            // body in this class is a ValleRo type.
            return await this.webServiceManager.Put<ServiceResponse<LeaveCustomGroupResponse>, IO.Swagger.Model.Bodydata>(URL, user, headers);
        }

        public async Task<ResponseData<ServiceResponse<UpdateUserResponse>>> UpdateUserInfo(string URL, UserInfoUpdate user)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            // Profile changes are sent with Put using a UserInfoUpdate body, separate from the
            // User type used at sign-up.
            return await this.webServiceManager.Put<ServiceResponse<UpdateUserResponse>, UserInfoUpdate>(URL, user, headers);
        }

        /// <summary>
        /// Gets the user details.
        /// </summary>
        /// <returns>The user details.</returns>
        /// <param name="URL">URL.</param>
        public async Task<ResponseData<ServiceResponse<List<UserDetailObject>>>> GetUserDetails(string URL)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            // Details come back as a list even though a single user's details are requested,
            // because List of UserDetailObject is the type argument given to Get.
            return await this.webServiceManager.Get<ServiceResponse<List<UserDetailObject>>>(URL, headers);
        }

        /// <summary>
        /// Searches the users.
        /// </summary>
        /// <returns>The users.</returns>
        /// <param name="URL">URL.</param>
        public async Task<ResponseData<ServiceResponse<List<SearchUserObject>>>> SearchUsers(string URL)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            // Search terms must already be encoded in URL by the caller, because this call adds
            // nothing to the address.
            return await this.webServiceManager.Get<ServiceResponse<List<SearchUserObject>>>(URL, headers);
        }

        public async Task<ResponseData<ServiceResponse<List<NotificationResponseObject>>>> GetNotificationList(string URL)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            // Notifications are fetched with the same header handling as every other Get, so an
            // expired or missing token affects this list like any other call.
            return await this.webServiceManager.Get<ServiceResponse<List<NotificationResponseObject>>>(URL, headers);
        }

        /// <summary>
        /// Gets the group detail.
        /// </summary>
        /// <returns>The group detail.</returns>
        /// <param name="URL">URL.</param>
        public async Task<ResponseData<ServiceResponse<List<GroupDetailObject>>>> GetGroupDetail(string URL)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            // Of the methods here, only this one changes the address before sending.
            // TokenPathToUrl is called with the caller's URL, the pattern "/api/detailsgroup/{0}/"
            // and 1, and its return value replaces URL, so the Get goes to whatever address it
            // produces. The headers are filled before this step, and the order does not matter
            // because neither step reads the other's result.
            URL = TokenPathToUrl(URL, "/api/detailsgroup/{0}/", 1);
            return await this.webServiceManager.Get<ServiceResponse<List<GroupDetailObject>>>(URL, headers);
        }

        public async Task<ResponseData<ServiceResponse<List<SimilarGroupDetailObject>>>> GetSimilarGroupDetail(string URL)
        {
            if (headers != null)
                headers.Clear();
            headers.Add(new RequestHeaderItem { HeaderItemType = HeaderItemType.Body, Key = "Authorization", Value = "Bearer " + SessionManager.AccessToken });
            // Unlike GetGroupDetail, the similar-groups request sends the caller's URL unchanged,
            // with no TokenPathToUrl step.
            return await this.webServiceManager.Get<ServiceResponse<List<SimilarGroupDetailObject>>>(URL, headers);
        }
    }
}
