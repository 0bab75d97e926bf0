/*
 * Static holder for one OAuth2 authenticator, shared app-wide.
 */
using Xamarin.Auth;

namespace ValleRo
{
    public static class AuthenticationState
    {
        public static OAuth2Authenticator Authenticator { get; set; }
    }
}
