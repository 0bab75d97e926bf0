namespace ValleRo
{
    /// <summary>
    /// Parameters of a Nexmo Verify request (request: number, brand; check: request_id, code) and
    /// the replies, in Nexmo's JSON names. Nexmo sends status as a string ("0"); Json.NET reads it
    /// into the int.
    /// </summary>
    public class Nexmo
    {
        public string api_key { get; set; }
        public string api_secret { get; set; }
        public string number { get; set; }
        public string brand { get; set; }
        public string request_id { get; set; }
        public string code { get; set; }
        /// <summary>
        /// Control command ("cancel" or "trigger_next_event").
        /// </summary>
        public string cmd { get; set; }

        /// <summary>
        /// Reply of verify/json.
        /// </summary>
        public class MobileVerificationResponse
        {
            public string request_id { get; set; }
            public int status { get; set; }
            public string error_text { get; set; }
        }

        /// <summary>
        /// Reply of verify/check/json.
        /// </summary>
        public class RequestValidationresponse
        {
            public string request_id { get; set; }
            public string event_id { get; set; }
            public int status { get; set; }
            public string error_text { get; set; }
        }

        /// <summary>
        /// Reply of verify/search/json; status is a word here ("IN PROGRESS", "SUCCESS", ...).
        /// </summary>
        public class RequestStatusResponse
        {
            public string request_id { get; set; }
            public string status { get; set; }
            public string error_text { get; set; }
        }

        /// <summary>
        /// Reply of verify/control/json.
        /// </summary>
        public class RequestControlResponse
        {
            public int status { get; set; }
            public string command { get; set; }
            public string error_text { get; set; }
        }
    }
}
