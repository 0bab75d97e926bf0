namespace ValleRo
{
    /// <summary>
    /// Outcome of a provider profile fetch: Status true on success, IsError when it threw.
    /// </summary>
    public class ResultCustom
    {
        public bool Status { get; set; }
        public bool IsError { get; set; }
        public string Message { get; set; }
    }
}
