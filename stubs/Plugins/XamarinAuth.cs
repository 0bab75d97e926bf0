// Stand-in for Xamarin.Auth (+ Xamarin.Auth.Presenters): not the real library; no browser and no provider call.
// Presenting an authenticator completes it at once with an Account holding access_token (and, where the code is
// exchanged at a token URL, refresh_token) derived from the provider (authorize URL host) and the person who signs
// in (VALLERO_SOCIAL_ACCOUNT, default none), so each provider and person gives one distinct, stable user.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Auth
{
    public delegate Task<string> GetUsernameAsyncFunc(IDictionary<string, string> accountProperties);

    public class Account
    {
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account) { Account = account; }
        public Account Account { get; }
    }

    public class AuthenticatorErrorEventArgs : EventArgs
    {
        public string Message { get; } = "";
    }

    public abstract class Authenticator
    {
        public bool AllowCancel { get; set; }
        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;
        // The stand-in's sign-in never fails, so nothing is kept for the app's Error handlers.
        public event EventHandler<AuthenticatorErrorEventArgs> Error { add { } remove { } }

        public void OnSucceeded(Account account) => Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account));

        // What a finished sign-in hands back; the presenter stand-in uses it.
        internal abstract Account StandInAccount();
    }

    public class OAuth2Authenticator : Authenticator
    {
        readonly string clientId;
        readonly Uri authorizeUrl;
        readonly Uri accessTokenUrl;

        public OAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl,
            GetUsernameAsyncFunc getUsernameAsync = null, bool isUsingNativeUI = false)
        {
            this.clientId = clientId;
            this.authorizeUrl = authorizeUrl;
        }

        public OAuth2Authenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl, Uri redirectUrl,
            Uri accessTokenUrl, GetUsernameAsyncFunc getUsernameAsync = null, bool isUsingNativeUI = false)
            : this(clientId, scope, authorizeUrl, redirectUrl, getUsernameAsync, isUsingNativeUI)
        {
            this.accessTokenUrl = accessTokenUrl;
        }

        internal override Account StandInAccount()
        {
            // "accounts.google.com" -> "google", "www.facebook.com" -> "facebook", "secure.meetup.com" -> "meetup".
            var parts = (authorizeUrl?.Host ?? clientId ?? "provider").Split('.');
            var provider = parts.Length >= 2 ? parts[parts.Length - 2] : parts[0];
            var person = Environment.GetEnvironmentVariable("VALLERO_SOCIAL_ACCOUNT");
            if (!string.IsNullOrEmpty(person)) provider += "-" + person;
            var account = new Account();
            account.Properties["access_token"] = "standin-" + provider + "-access";
            // The implicit grant (no token URL, e.g. Facebook's) returns no refresh token.
            if (accessTokenUrl != null) account.Properties["refresh_token"] = "standin-" + provider + "-refresh";
            return account;
        }
    }
}

namespace Xamarin.Auth.Presenters
{
    public class OAuthLoginPresenter
    {
        public void Login(Xamarin.Auth.Authenticator authenticator) => authenticator.OnSucceeded(authenticator.StandInAccount());
    }
}
