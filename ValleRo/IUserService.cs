/*
 * Declares the backend calls for sign-up, sign-in, passwords, events, interests, groups, users and
 * notifications. Most methods take a URL, plus a request model when they send data, and return a
 * ResponseData wrapping a ServiceResponse of the typed result. The members after the summary
 * comment instead take a path and return ResponseWrapper. SaveLoginStateAsync takes only a login
 * flag and yields a plain Task with no result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NSServiceManager;

namespace ValleRo
{
    public interface IUserService
    {
        Task<ResponseData<ServiceResponse<CustonSignUpUserResponse>>> CustomSignUpService(string URL, User user);

        Task<ResponseData<ServiceResponse<SocialSignUpUserResponse>>> SocialSignUpService(string URL, User user);

        Task<ResponseData<ServiceResponse<SignInUserResponse>>> SignInService(string URL, User user);

        Task<ResponseData<ServiceResponse<string>>> SignOutService(string URL);

        Task<ResponseData<ServiceResponse<ForgotPasswordResponse>>> ForgotPasswordService(string URL, User user);

        Task<ResponseData<ServiceResponse<VerifyUserResponse>>> VerifyUserService(string URL, VerifyingUser user);

        /// <summary>
        /// Returns the same VerifyUserResponse type as VerifyUserService, so callers read both
        /// results the same way.
        /// </summary>
        Task<ResponseData<ServiceResponse<VerifyUserResponse>>> ResetPasswordservice(string URL, ResetPasswordUser user);

        Task<ResponseData<ServiceResponse<EventResponse>>> CreateEventService(string URL, Event userEvent);

        Task<ResponseData<ServiceResponse<List<Interest>>>> GetAllInterests(string URL);

        Task<ResponseData<ServiceResponse<List<SetInterestResponse>>>> SetUserInterest(string URL, SetInterestData createInterest);

        Task<ResponseData<ServiceResponse<UpdateUserLocation>>> UpdateUserLocation(string URL, UpdateUserLocation userLocation);

        Task<ResponseData<ServiceResponse<List<UserInterestResponse>>>> GetUserInterests(string URL);

        Task<ResponseData<ServiceResponse<List<EventListing>>>> GetEventListing(string URL);

        Task<ResponseData<ServiceResponse<FreeTimeEventResponse>>> SetFreeTimeEventService(string URL, FreeTimeEvent freeTimeEvent);

        /// <summary>
        /// Takes the same FreeTimeEvent request and FreeTimeEventResponse result as
        /// SetFreeTimeEventService; the two differ only by method and the URL passed.
        /// </summary>
        Task<ResponseData<ServiceResponse<FreeTimeEventResponse>>> UpdateFreeTimeEventService(string URL, FreeTimeEvent freeTimeEvent);

        /// <summary>
        /// The parameter is named email but typed as a full User.
        /// </summary>
        Task<ResponseData<ServiceResponse<CheckUserResponse>>> CheckUserExistService(string URL, User email);

        Task<ResponseData<ServiceResponse<List<GroupsResponse>>>> GetAllGroups(string URL);

        /// <summary>
        /// Returns the same List&lt;EventListing&gt; payload as GetEventListing; with no other
        /// parameter, any search terms have to be carried inside the URL.
        /// </summary>
        Task<ResponseData<ServiceResponse<List<EventListing>>>> SearchEvents(string URL);

        Task<ResponseData<ServiceResponse<CustomServiceResponse>>> AddMemberToTribe(string URL, AddTribeMember tribeMember);

        /// <summary>
        /// Overloads LeaveCustomGroup below: a call with a string and a Bodydata picks this URL
        /// form, while a single string picks the path form returning ResponseWrapper.
        /// </summary>
        Task<ResponseData<ServiceResponse<LeaveCustomGroupResponse>>> LeaveCustomGroup(string URL, IO.Swagger.Model.Bodydata user);

        Task<ResponseData<ServiceResponse<UpdateUserResponse>>> UpdateUserInfo(string URL, UserInfoUpdate user);

        Task<ResponseData<ServiceResponse<List<UserDetailObject>>>> GetUserDetails(string URL);

        Task<ResponseData<ServiceResponse<List<SearchUserObject>>>> SearchUsers(string URL);

        Task<ResponseData<ServiceResponse<List<NotificationResponseObject>>>> GetNotificationList(string URL);

        Task<ResponseData<ServiceResponse<List<GroupDetailObject>>>> GetGroupDetail(string URL);

        Task<ResponseData<ServiceResponse<List<SimilarGroupDetailObject>>>> GetSimilarGroupDetail(string URL);

        /// <summary>
        /// These take a "{token}/{id}" or "{token}/{page}/{size}" path, not a URL, and return the
        /// ResponseData/ResponseObject shape of ResponseWrapper.
        /// </summary>
        Task<IO.Swagger.Model.ResponseWrapper> DeleteGroup(string path);

        Task<IO.Swagger.Model.ResponseWrapper> LeaveSmartGroup(string path);

        Task<IO.Swagger.Model.ResponseWrapper> LeaveCustomGroup(string path);

        Task<IO.Swagger.Model.ResponseWrapper> GetMygroups(string path);

        Task<IO.Swagger.Model.ResponseWrapper> GetGroupByType(string path);

        Task<IO.Swagger.Model.ResponseWrapper> GetFriendsPrivacyByGroupId(string path);

        Task<IO.Swagger.Model.ResponseWrapper> GetMyuser(string path);

        /// <summary>
        /// The only path-based member that also sends a request body.
        /// </summary>
        Task<IO.Swagger.Model.ResponseWrapper> UpdateUser(string path, IO.Swagger.Model.Bodydata body);

        Task<IO.Swagger.Model.ResponseWrapper> GetSuggestedUsers(string path);

        Task<IO.Swagger.Model.ResponseWrapper> GetTribeDetail(string path);

        Task SaveLoginStateAsync(bool isLoggedIn);
    }
}
