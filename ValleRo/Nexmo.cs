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
        /// Reply of verify/json.
        /// </summary>
        public class MobileVerificationResponse
        {
            public string request_id { get; set; }
            public int status { get; set; }
        }

        /// <summary>
        /// Reply of verify/check/json.
        /// </summary>
        public class RequestValidationresponse
        {
            public int status { get; set; }
        }

        /// <summary>
        /// Reply of verify/search/json.
        /// </summary>
        public class RequestStatusResponse
        {
        }

        /// <summary>
        /// Reply of verify/control/json.
        /// </summary>
        public class RequestControlResponse
        {
        }
    }
}
