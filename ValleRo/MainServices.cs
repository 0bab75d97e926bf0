/*
 * Sends HTTP requests to App.ServerUrl and turns the JSON replies into typed objects. Each
 * instance builds one HttpClient and every call shares it. GetToken posts a password-grant form
 * and stores the returned access token in SessionManager.AccessToken. Post, Put and Get send that
 * value as a Bearer header, so the token must be fetched first for authorized calls. Because the
 * header is set on the shared client's defaults, each call overwrites it for all later requests.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Plugin.Geolocator;
using Xamarin.Forms;

namespace ValleRo
{
    public class MainServices
    {
        private readonly HttpClient client;

        public MainServices()
        {
            // iOS gets the default handler; every other platform gets ModernHttpClient's native
            // message handler.
            client = Device.OS == TargetPlatform.iOS
                    ? new HttpClient() : new HttpClient(new ModernHttpClient.NativeMessageHandler());
            // A response body larger than 256000 bytes makes the client throw while buffering;
            // only GetToken catches exceptions.
            client.MaxResponseContentBufferSize = 256000;
        }

        public async Task<Token> GetToken()
        {
            Token token = new Token();

            // The "{0}" format leaves the concatenation unchanged, so the endpoint is ServerUrl
            // followed directly by /api/o/token/.
            var uri = new Uri(string.Format("{0}", App.ServerUrl + "/api/o/token/"));

            var content = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "username", "app-user@app.example" },
                { "password", "YOUR_PASSWORD" },
                { "grant_type", "password" },
                { "client_id", "YOUR_CLIENT_ID" },
                { "client_secret", "YOUR_CLIENT_SECRET" }
            });

            // Every failure path, including a thrown exception, blanks the stored token, so later
            // Bearer headers carry an empty value, and the caller gets back the empty Token
            // created above.
            try
            {
                var response = await client.PostAsync(uri, content);
                if (response.IsSuccessStatusCode)
                {
                    token = JsonConvert.DeserializeObject<Token>(await response.Content.ReadAsStringAsync());
                    SessionManager.AccessToken = token.access_token;
                }
                else
                {
                    // A 401 is handled quietly by reading and discarding the body; any other
                    // failing status shows an alert instead.
                    if (Convert.ToInt32(response.StatusCode) == 401)
                    {
                        SessionManager.AccessToken = "";
                        await response.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        SessionManager.AccessToken = "";
                        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                    }
                }
            }
            catch (Exception)
            {
                SessionManager.AccessToken = "";
            }
            return token;
        }

        public async Task<T> Post<T>(string methodName, object postData)
        {
            T result;

            // methodName is appended with no separator inserted, so it must supply any slash that
            // ServerUrl lacks.
            var uri = new Uri(string.Format("{0}{1}", App.ServerUrl, methodName));
            var postDataString = JsonConvert.SerializeObject(postData);

            var requestMessage = new StringContent(postDataString, Encoding.UTF8, "application/json");

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", SessionManager.AccessToken);

            var response = await client.PostAsync(uri, requestMessage);
            // Both branches deserialize the body, so an error status produces T parsed from the
            // server's error JSON rather than an exception; a body that is not JSON makes
            // DeserializeObject throw.
            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                result = JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }

            return result;
        }

        public async Task<T> Put<T>(string methodName, object postData)
        {
            T result;

            var uri = new Uri(string.Format("{0}{1}", App.ServerUrl, methodName));
            var postDataString = JsonConvert.SerializeObject(postData);

            var requestMessage = new StringContent(postDataString, Encoding.UTF8, "application/json");

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", SessionManager.AccessToken);

            // Same flow as Post, but sent with PUT, and an error body is likewise deserialized
            // into T.
            var response = await client.PutAsync(uri, requestMessage);
            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                result = JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }

            return result;
        }

        public async Task<T> Get<T>(string methodName)
        {
            T result;

            var uri = new Uri(string.Format("{0}{1}", App.ServerUrl, methodName));

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", SessionManager.AccessToken);

            var response = await client.GetAsync(uri);
            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                // Unlike Post and Put, a failing status discards the body; deserializing an empty
                // string yields null for a reference-type T, so callers must check the result.
                result = JsonConvert.DeserializeObject<T>(string.Empty);
            }

            return result;
        }
    }
}
