/*
 * Sends Nexmo Verify requests as form-encoded POSTs and reads each JSON reply into its Nexmo reply
 * class. Each of the four public methods copies the fields it needs from one Nexmo object into a
 * form. They all share Post, which turns any exception into a null result, so callers must test
 * for null before reading status or request_id.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ValleRo
{
    /// <summary>
    /// Nexmo Verify client: send a PIN, check it, search and control a request. Form-encoded
    /// POSTs to {BaseUrl}/verify/...; returns null when the call fails.
    /// </summary>
    public class NexmoManager : INexmoService
    {
        /// <summary>
        /// Each path starts with a slash and is appended as is, so this value must not end with
        /// one. It is public and static, so it can be changed before calls are made.
        /// </summary>
        public static string BaseUrl = "https://api.nexmo.com";

        private readonly HttpClient client;

        public NexmoManager()
        {
            // iOS gets the default handler and other platforms the native one. The choice is made
            // once per manager, and the same client serves every request it sends.
            client = Device.OS == TargetPlatform.iOS
                    ? new HttpClient() : new HttpClient(new ModernHttpClient.NativeMessageHandler());
        }

        public Task<Nexmo.MobileVerificationResponse> SendSMS(Nexmo nexmo)
        {
            // Only this call sends number and brand without a request_id. The other three calls
            // send request_id along with the same api_key and api_secret.
            return Post<Nexmo.MobileVerificationResponse>("/verify/json", new Dictionary<string, string>
            {
                { "api_key", nexmo.api_key },
                { "api_secret", nexmo.api_secret },
                { "number", nexmo.number },
                { "brand", nexmo.brand }
            });
        }

        public Task<Nexmo.RequestValidationresponse> ValidatePin(Nexmo nexmo)
        {
            return Post<Nexmo.RequestValidationresponse>("/verify/check/json", new Dictionary<string, string>
            {
                { "api_key", nexmo.api_key },
                { "api_secret", nexmo.api_secret },
                { "request_id", nexmo.request_id },
                { "code", nexmo.code }
            });
        }

        public Task<Nexmo.RequestStatusResponse> RequestStatus(Nexmo nexmo)
        {
            // RequestStatusResponse declares no properties, so a successful call gives an empty
            // object. Only null versus non-null tells success from failure, and the same holds for
            // ControlRequest.
            return Post<Nexmo.RequestStatusResponse>("/verify/search/json", new Dictionary<string, string>
            {
                { "api_key", nexmo.api_key },
                { "api_secret", nexmo.api_secret },
                { "request_id", nexmo.request_id }
            });
        }

        public Task<Nexmo.RequestControlResponse> ControlRequest(Nexmo nexmo)
        {
            return Post<Nexmo.RequestControlResponse>("/verify/control/json", new Dictionary<string, string>
            {
                { "api_key", nexmo.api_key },
                { "api_secret", nexmo.api_secret },
                { "request_id", nexmo.request_id }
            });
        }

        private async Task<T> Post<T>(string path, Dictionary<string, string> fields) where T : class
        {
            try
            {
                var content = new FormUrlEncodedContent(fields);
                // The HTTP status is not checked. An error reply's JSON body is still read into T,
                // with fields it lacks left at their defaults, and an empty body gives null.
                var response = await client.PostAsync(new Uri(BaseUrl + path), content);
                var body = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<T>(body);
            }
            catch (Exception)
            {
                // Network failures and JSON that does not fit T both end here; the exception is
                // discarded.
                return null;
            }
        }
    }
}
