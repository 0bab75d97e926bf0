using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace NSServiceManager
{
    /// <summary>
    /// Where a request item belongs. Every item is sent as an HTTP header whatever its type; the
    /// callers tag the Authorization item as Body.
    /// </summary>
    public enum HeaderItemType
    {
        Body
    }

    public class RequestHeaderItem
    {
        public HeaderItemType HeaderItemType { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Success means a body came back and was parsed into ResponseObject, whatever the HTTP status;
    /// the app's own status is inside the body. Message says why when Success is false.
    /// </summary>
    public class ResponseData<T>
    {
        public bool Success { get; set; }
        public T ResponseObject { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Sends JSON requests to full URLs and parses the JSON reply. Never returns null.
    /// </summary>
    public class WebServiceManager
    {
        private readonly HttpClient client;

        public WebServiceManager()
        {
            client = new HttpClient(new ModernHttpClient.NativeMessageHandler());
        }

        public Task<ResponseData<TResponse>> Get<TResponse>(string url, List<RequestHeaderItem> headers)
        {
            return Send<TResponse>(HttpMethod.Get, url, null, headers);
        }

        public Task<ResponseData<TResponse>> Post<TResponse, TBody>(string url, TBody body, List<RequestHeaderItem> headers)
        {
            return Send<TResponse>(HttpMethod.Post, url, JsonConvert.SerializeObject(body), headers);
        }

        /// <summary>
        /// A null body is sent as the JSON literal null.
        /// </summary>
        public Task<ResponseData<TResponse>> Put<TResponse, TBody>(string url, TBody body, List<RequestHeaderItem> headers)
        {
            return Send<TResponse>(HttpMethod.Put, url, JsonConvert.SerializeObject(body), headers);
        }

        private async Task<ResponseData<TResponse>> Send<TResponse>(HttpMethod method, string url, string json, List<RequestHeaderItem> headers)
        {
            var result = new ResponseData<TResponse>();
            try
            {
                using (var request = new HttpRequestMessage(method, url))
                {
                    if (json != null)
                        request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    if (headers != null)
                        foreach (var item in headers)
                            request.Headers.TryAddWithoutValidation(item.Key, item.Value);

                    using (var response = await client.SendAsync(request))
                    {
                        var text = await response.Content.ReadAsStringAsync();
                        result.ResponseObject = JsonConvert.DeserializeObject<TResponse>(text);
                        result.Success = result.ResponseObject != null;
                        if (!result.Success)
                            result.Message = "No reply body (HTTP " + (int)response.StatusCode + ")";
                    }
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.ResponseObject = default(TResponse);
                result.Message = ex.Message;
            }
            return result;
        }
    }
}
