/*
 * Names three social login choices as enum members, numbered zero to two.
 */
namespace ValleRo
{
    public enum SocialLogin
    {
        Facebook,
        Google,
        Meetup
    }
}
