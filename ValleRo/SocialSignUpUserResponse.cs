namespace ValleRo
{
    /// <summary>
    /// Reply of /api/sociallogin/: the sign-in reply plus is_existing_user.
    /// </summary>
    public class SocialSignUpUserResponse : SignInUserResponse
    {
        public bool is_existing_user { get; set; }
    }
}
