namespace ValleRo
{
    /// <summary>
    /// Reply of the OAuth password grant (POST /api/o/token/).
    /// </summary>
    public class Token
    {
        public string access_token { get; set; }
    }
}
