namespace ValleRo
{
    /// <summary>
    /// Google userinfo (oauth2/v2/userinfo): only id and name are used.
    /// </summary>
    public class GooglelUserDetails
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Meetup members/self; Meetup sends the id as a number.
    /// </summary>
    public class MeetupLoggedInUser
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Facebook Graph /me?fields=id,name.
    /// </summary>
    public class SocialUserDetails
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
