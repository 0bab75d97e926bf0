namespace ValleRo
{
    /// <summary>
    /// A group's privacy as the server names it (parsed from its text).
    /// </summary>
    public enum PrivacyType
    {
        Public,
        Private
    }
}
