using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NSServiceManager;
using Xamarin.Auth;
using Xamarin.Forms;

namespace ValleRo
{
    /// <summary>
    /// App token plus the social providers' profile calls made after an OAuth sign-in. Each
    /// provider's host is a settable static so it can be pointed elsewhere.
    /// </summary>
    public class CommonService : ICommonService
    {
        public static string GoogleApiUrl = "https://www.googleapis.com";
        public static string MeetupApiUrl = "https://api.meetup.com";
        public static string FacebookApiUrl = "https://graph.facebook.com";

        private readonly HttpClient client;

        public CommonService()
        {
            // Same handler choice as MainServices.
            client = Device.OS == TargetPlatform.iOS
                    ? new HttpClient() : new HttpClient(new ModernHttpClient.NativeMessageHandler());
        }

        public async Task<ResponseData<Token>> GetAccessToken()
        {
            Token token = await new MainServices().GetToken();
            return new ResponseData<Token>
            {
                Success = token != null && !string.IsNullOrEmpty(token.access_token),
                ResponseObject = token
            };
        }

        /// <summary>
        /// Google userinfo with the provider token the sign-in page stored in Settings.AccessToken.
        /// </summary>
        public Task<ResponseData<GooglelUserDetails>> GetGoogleProfile()
        {
            return GetProfile<GooglelUserDetails>(GoogleApiUrl + "/oauth2/v2/userinfo", Settings.AccessToken);
        }

        /// <summary>
        /// Meetup's signed-in member, same token source as Google.
        /// </summary>
        public Task<ResponseData<MeetupLoggedInUser>> GetMeetupMember()
        {
            return GetProfile<MeetupLoggedInUser>(MeetupApiUrl + "/members/self", Settings.AccessToken);
        }

        /// <summary>
        /// Facebook's /me with the account's own token (SignInPage stores none); null on failure.
        /// </summary>
        public async Task<SocialUserDetails> GetFacebookMember(Account account)
        {
            string accessToken = null;
            if (account == null || account.Properties == null || !account.Properties.TryGetValue("access_token", out accessToken))
            {
                return null;
            }
            var result = await GetProfile<SocialUserDetails>(FacebookApiUrl + "/me?fields=id,name&access_token=" + Uri.EscapeDataString(accessToken ?? string.Empty), null);
            return result.Success ? result.ResponseObject : null;
        }

        private async Task<ResponseData<T>> GetProfile<T>(string url, string bearerToken) where T : class
        {
            var result = new ResponseData<T> { Success = false };
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                if (bearerToken != null)
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);
                }
                var response = await client.SendAsync(request);
                var body = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    result.ResponseObject = JsonConvert.DeserializeObject<T>(body);
                    result.Success = result.ResponseObject != null;
                }
                else
                {
                    result.Message = "Profile request failed (" + (int)response.StatusCode + ")";
                }
            }
            catch (Exception ex)
            {
                result.Message = ex.Message;
            }
            return result;
        }
    }
}
