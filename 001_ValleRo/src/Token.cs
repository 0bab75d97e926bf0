namespace ValleRo
{
    /// <summary>
    /// Reply of the OAuth password grant (POST /api/o/token/).
    /// </summary>
    public class Token
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }
        public string refresh_token { get; set; }
        public string scope { get; set; }
    }
}
