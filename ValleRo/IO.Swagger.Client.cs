using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace IO.Swagger.Client
{
    /// <summary>
    /// StatusCode is an HttpStatusCode (callers compare it with OK and PartialContent).
    /// </summary>
    public class ApiResponse<T>
    {
        public ApiResponse(HttpStatusCode statusCode)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; private set; }
    }

    public class Configuration
    {
        /// <summary>
        /// Extra headers sent with every call. Authorization is not kept here: it is added per
        /// request from SessionManager.AccessToken, so clearing this does not sign calls out.
        /// </summary>
        public IDictionary<string, string> DefaultHeader { get; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// Sends the Api classes' calls to the app's backend at App.ServerUrl.
    /// </summary>
    public class ApiClient
    {
        private static readonly HttpClient client = new HttpClient(new ModernHttpClient.NativeMessageHandler());

        public Configuration Configuration { get; } = new Configuration();

        /// <summary>
        /// Sends body (if any) as JSON to App.ServerUrl + path and parses the reply as T, whatever
        /// the HTTP status (the backend's status is in the body). Transport errors throw.
        /// </summary>
        internal async Task<T> CallAsync<T>(HttpMethod method, string path, object body)
        {
            using (var request = new HttpRequestMessage(method, ValleRo.App.ServerUrl + path))
            {
                if (body != null)
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                foreach (var header in Configuration.DefaultHeader)
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", ValleRo.SessionManager.AccessToken);

                using (var response = await client.SendAsync(request))
                {
                    return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}
