using Newtonsoft.Json;

namespace ValleRo
{
    /// <summary>
    /// The backend's envelope {"status":N,"message":{...},"response":T}; the app status is the
    /// body's status, not the HTTP one. Same keys as ResultWrapperSingle&lt;T&gt;.
    /// </summary>
    public class ServiceResponse<T>
    {
        [JsonProperty("status")]
        public int StatusCode { get; set; }

        [JsonProperty("message")]
        public MessageError Message { get; set; }

        [JsonProperty("response")]
        public T Data { get; set; }
    }
}
