using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ValleRo.Host;
using Xunit;

namespace ValleRo.Tests
{
    /// <summary>Start, sign in, sign up with a texted PIN, forgot/reset password, social sign-in, sign out.</summary>
    public class AuthTests : AppTest, IDisposable
    {
        /// <summary>
        /// The app started by Restart. Restart stops the base Driver, so every step after a restart
        /// must go through this one (see Again). Dispose stops it.
        /// </summary>
        AppDriver again;

        public AuthTests()
        {
            // Environment variables are process-wide. Clearing the social account here and in
            // Dispose keeps a value set by one social test from reaching the next.
            Environment.SetEnvironmentVariable("VALLERO_SOCIAL_ACCOUNT", null);
        }

        /// <summary>
        /// "55" plus eight random digits makes a ten-digit number, e.g. 5512345678. The sign-up
        /// tests count texts by mobile, so each wants a number unlikely to repeat.
        /// </summary>
        static string UniqueMobile() => "55" + new Random().Next(10000000, 99999999);

        /// <summary>Closes the app and starts it again, with the same stored settings or none (a new install); returns the first screen.</summary>
        string Restart(bool newInstall = false)
        {
            // The first app is stopped before its static state is reset below.
            Driver.Stop();
            // A new settings file name means no stored token or settings. Dispose deletes only the
            // file the variable names at the end.
            if (newInstall) Environment.SetEnvironmentVariable("VALLERO_SETTINGS_FILE", Path.Combine(Path.GetTempPath(), "vallero-test-" + Guid.NewGuid().ToString("N") + ".json"));
            // Clears ServiceContainer's private static instance cache so the new app builds its
            // services afresh. The field is found by name through reflection: if it is renamed,
            // GetField gives null and this line throws.
            var instances = typeof(ServiceContainer).GetField("instances", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            ((IDictionary)instances).Clear();
            // This static would otherwise carry the old signed-in user into the new app. Only what
            // the settings file holds should survive a restart.
            SessionManager.UserId = 0;
            again = new AppDriver();
            again.Start(Server.Url);
            return again.Run("screen");
        }

        /// <summary>
        /// Stops the restarted app, clears the social account and deletes the settings file, then
        /// runs the base cleanup. The unqualified Dispose call cannot reach this explicit
        /// implementation.
        /// </summary>
        void IDisposable.Dispose()
        {
            again?.Stop();
            Environment.SetEnvironmentVariable("VALLERO_SOCIAL_ACCOUNT", null);
            // File.Delete ignores a missing file, so a test that never wrote one still cleans up.
            File.Delete(Environment.GetEnvironmentVariable("VALLERO_SETTINGS_FILE"));
            Dispose();
        }

        /// <summary>
        /// Runs each line on the restarted app and joins the outputs one per line, so a single
        /// assertion can search them all.
        /// </summary>
        string Again(params string[] lines) => string.Concat(lines.Select(l => again.Run(l) + "\n"));

        /// <summary>
        /// A null confirm repeats the password. Pass a different one to test the mismatch.
        /// </summary>
        string[] FillSignUp(string email, string mobile, string password = "abc123", string confirm = null) => new[]
        {
            "type \"First Name\" Sue", "type \"Last Name\" Newman", "type Email " + email, "type entry " + mobile,
            "type Password " + password, "type \"Confirm Password\" " + (confirm ?? password), "tap \"Sign Up\""
        };

        // ---- 1. start -------------------------------------------------------------------------------

        [Fact]
        public void A_stored_sign_in_with_interests_but_no_city_opens_the_location_picker()
        {
            SignedInUser(location: false);
            Start();
            Assert.Contains("== SearchLocationPage", Run("screen"));
        }

        [Fact]
        public void A_stored_sign_in_without_interests_opens_the_interest_picker()
        {
            SignedInUser(interests: false);
            Start();
            Assert.Contains("== SelectInterestPage", Run("screen"));
        }

        [Fact]
        public void A_stored_sign_in_the_server_no_longer_knows_stays_on_the_start_page()
        {
            // A stored token the server never issued: the app must drop it and stay on the start
            // page without any alert.
            File.WriteAllText(Environment.GetEnvironmentVariable("VALLERO_SETTINGS_FILE"), "{\"CustomUserAccessToken\":\"revoked-token\"}");
            Start();
            var screen = Run("screen");
            Assert.Contains("== StartPage", screen);
            Assert.DoesNotContain("ALERT", screen);
        }

        // ---- 2. sign in -----------------------------------------------------------------------------

        [Fact]
        public void Sign_in_with_email_and_password_lands_on_the_main_page_and_the_next_start_signs_in_again()
        {
            var email = Server.NewUser("Sam", "secret12", true, true, out _);
            Start();
            Assert.Contains("== MainPage", Run("tap Sign In", "type Email " + email, "type txtPassword secret12", "tap Login", "screen"));
            // Restart keeps the settings file, so the stored sign-in must take the app straight
            // back to the main page.
            Assert.Contains("== MainPage", Restart());
        }

        [Fact]
        public void Sign_in_with_a_wrong_password_is_refused()
        {
            var email = Server.NewUser("Wes", "secret12", true, true, out _);
            Start();
            var text = Run("tap Sign In", "type Email " + email, "type txtPassword secret13", "tap Login", "answer OK", "screen");
            Assert.Contains("ALERT Alert: Invalid Credentials. Please try again [OK]", text);
            Assert.Contains("== SignInPage", text);
        }

        [Fact]
        public void Sign_in_refuses_an_empty_field_a_malformed_email_and_a_short_password()
        {
            Start();
            Run("tap Sign In");
            Assert.Contains("ALERT Alert: All fields are required", Run("type Email someone@example.com", "tap Login"));
            Assert.Contains("ALERT Alert: Invalid email ID", Run("answer OK", "type Email someone", "type txtPassword secret12", "tap Login"));
            Assert.Contains("ALERT Alert: Password should be atleast 6 and less than 15 characters",
                Run("answer OK", "type Email someone@example.com", "type txtPassword abc", "tap Login"));
        }

        // ---- 3. sign up with email ------------------------------------------------------------------

        [Fact]
        public void Sign_up_with_email_and_the_texted_pin_makes_the_account_and_goes_through_the_terms_to_onboarding()
        {
            var email = Unique("sue.") + "@example.com";
            var mobile = UniqueMobile();
            Start();
            var otp = Run(new[] { "tap Sign Up", "tap \"Sign up with Email\"" }.Concat(FillSignUp(email, mobile)).Append("screen").ToArray());
            Assert.Contains("== OTPPage", otp);
            Assert.Contains("lblPhoneNo Label: +1-" + mobile, otp);
            // Pin reads the PIN texted to this mobile. The right PIN leads on to the terms page.
            Assert.Contains("== WebPage", Run(TypeCode(Pin(mobile)).Append("tap Verify").Append("screen").ToArray()));
            Assert.Contains("== OnBoardPage", Run("tap Accept", "screen"));
            // The new account has no interests yet, so the stored sign-in opens the interest
            // picker.
            Assert.Contains("== SelectInterestPage", Restart());
        }

        [Fact]
        public void A_wrong_pin_is_refused_and_resend_texts_a_new_one_that_works()
        {
            var email = Unique("pia.") + "@example.com";
            var mobile = UniqueMobile();
            Start();
            Run(new[] { "tap Sign Up", "tap \"Sign up with Email\"" }.Concat(FillSignUp(email, mobile)).ToArray());
            var first = Pin(mobile);
            // Any code other than the texted one: 0000, unless that happens to be the PIN.
            var wrong = first == "0000" ? "1111" : "0000";
            Assert.Contains("ALERT Oops!: OTP is incorrect [Done]", Run(TypeCode(wrong).Append("tap Verify").ToArray()));
            Assert.Contains("ALERT Message: OTP resent to you.", Run("answer Done", "tap Resend"));
            // The log is locked because the server writes it from its own threads. Two texts are
            // expected: the first PIN and the resent one.
            lock (Server.Log) Assert.Equal(2, Server.Log.Count(l => l.Contains("[sms] to +1" + mobile + ":")));
            // The leading "answer OK" dismisses the resend message before the new PIN is typed.
            Assert.Contains("== WebPage", Run(TypeCode(Pin(mobile)).Prepend("answer OK").Append("tap Verify").Append("screen").ToArray()));
        }

        [Fact]
        public void Sign_up_with_an_email_already_taken_is_refused_before_any_pin_is_sent()
        {
            var email = Server.NewUser("Tim", "secret12", true, true, out _);
            var mobile = UniqueMobile();
            Start();
            var text = Run(new[] { "tap Sign Up", "tap \"Sign up with Email\"" }.Concat(FillSignUp(email, mobile)).Append("screen").ToArray());
            Assert.Contains("ALERT Alert: User with this email already exists [OK]", text);
            Assert.Contains("== SignUpPage", text);
            // The refusal must come before any text reaches this mobile.
            lock (Server.Log) Assert.DoesNotContain(Server.Log, l => l.Contains("[sms] to +1" + mobile + ":"));
        }

        [Fact]
        public void Sign_up_refuses_a_short_mobile_a_password_without_digits_and_a_mismatched_confirmation()
        {
            Start();
            Run("tap Sign Up", "tap \"Sign up with Email\"");
            // Fields keep their text between attempts, so each later try retypes only the fields
            // it changes.
            Assert.Contains("ALERT Alert: Invalid Mobile No.", Run(FillSignUp(Unique("val.") + "@example.com", "12345")));
            Assert.Contains("ALERT Alert: Password should be alphanumeric",
                Run("answer OK", "type entry " + UniqueMobile(), "type Password abcdefg", "type \"Confirm Password\" abcdefg", "tap \"Sign Up\""));
            Assert.Contains("ALERT Oops!: Password and Confirm Password does not match",
                Run("answer OK", "type Password abc123", "type \"Confirm Password\" abc124", "tap \"Sign Up\""));
        }

        // ---- 4. forgot and reset password -----------------------------------------------------------

        [Fact]
        public void Forgot_password_the_emailed_code_sets_a_new_password_that_then_signs_in()
        {
            var email = Server.NewUser("Rae", "secret12", true, true, out _);
            Start();
            var otp = Run("tap Sign In", "tap \"Forgot Password?\"", "type \"Registered Email\" " + email, "tap Submit", "screen");
            Assert.Contains("lblPhoneNo Label: " + email, otp);
            // The reset code is taken from the server log line for this email. The pattern accepts
            // exactly four digits.
            var code = Logged(@"\[email\] to " + Regex.Escape(email) + @": your ValleRo password reset code is (\d{4})");
            Assert.Contains("== ResetPasswordPage", Run(TypeCode(code).Append("tap Verify").Append("screen").ToArray()));
            var done = Run("type \"New Password\" fresh123", "type \"Confirm Password\" fresh123", "tap Submit", "answer OK", "screen");
            Assert.Contains("ALERT Alert: Password Reset Successfully", done);
            Assert.Contains("== StartPage", done);
            Assert.Contains("== MainPage", Run("tap Sign In", "type Email " + email, "type txtPassword fresh123", "tap Login", "screen"));
        }

        [Fact]
        public void A_wrong_reset_code_shows_incorrect_otp()
        {
            var email = Server.NewUser("Ida", "secret12", true, true, out _);
            Start();
            Run("tap Sign In", "tap \"Forgot Password?\"", "type \"Registered Email\" " + email, "tap Submit");
            var code = Logged(@"\[email\] to " + Regex.Escape(email) + @": your ValleRo password reset code is (\d{4})");
            // As with the PIN test, any code but the real one.
            var text = Run(TypeCode(code == "0000" ? "1111" : "0000").Append("tap Verify").Append("answer OK").Append("screen").ToArray());
            Assert.Contains("ALERT Alert: Incorrect OTP [OK]", text);
            Assert.Contains("== OTPPage", text);
        }

        [Fact]
        public void Forgot_password_for_an_unknown_email_shows_the_servers_reason()
        {
            Start();
            var text = Run("tap Sign In", "tap \"Forgot Password?\"", "type \"Registered Email\" " + Unique("nobody.") + "@example.com", "tap Submit");
            Assert.Contains("ALERT Alert: No account is registered with this email.", text);
        }

        // ---- 5. social sign-in and sign-up ----------------------------------------------------------

        [Fact]
        public void Google_sign_up_of_a_new_person_reaches_the_terms_and_a_later_google_sign_in_lands_them()
        {
            // A fresh value each run gives a social account the server has never seen, so the flow
            // treats it as a new person.
            Environment.SetEnvironmentVariable("VALLERO_SOCIAL_ACCOUNT", Guid.NewGuid().ToString("N"));
            Start();
            var terms = Run("tap Sign Up", "tap \"Sign up with Google\"", "screen");
            Assert.Contains("== WebPage", terms);
            Assert.Contains("Privacy Policy & Terms of Use", terms);
            // A new install drops the sign-in made by the first flow, so the second flow starts
            // from the start page. Later steps go through Again.
            Assert.Contains("== StartPage", Restart(newInstall: true));
            Assert.Contains("== SelectInterestPage", Again("tap Sign In", "tap \"Login with Google\"", "screen"));
        }

        [Fact]
        public void Facebook_sign_in_of_a_new_person_reaches_the_terms_and_facebook_sign_up_then_lands_them()
        {
            Environment.SetEnvironmentVariable("VALLERO_SOCIAL_ACCOUNT", Guid.NewGuid().ToString("N"));
            Start();
            Assert.Contains("== WebPage", Run("tap Sign In", "tap \"Login with Facebook\"", "screen"));
            Assert.Contains("== StartPage", Restart(newInstall: true));
            var text = Again("tap Sign Up", "tap \"Sign up with Facebook\"", "screen");
            Assert.Contains("== SelectInterestPage", text);
            // The second social flow must finish without the app logging any error.
            Assert.DoesNotContain("ERROR", text);
        }

        [Fact]
        public void Meetup_sign_in_of_a_new_person_reaches_the_terms()
        {
            Environment.SetEnvironmentVariable("VALLERO_SOCIAL_ACCOUNT", Guid.NewGuid().ToString("N"));
            Start();
            Assert.Contains("== WebPage", Run("tap Sign In", "tap \"Login with Meetup\"", "screen"));
            Assert.Contains("== StartPage", Restart(newInstall: true));
            Assert.Contains("== SelectInterestPage", Again("tap Sign Up", "tap \"Sign up with Meetup\"", "screen"));
        }

        // ---- 6. sign out ----------------------------------------------------------------------------

        [Fact]
        public void Sign_out_from_settings_goes_back_to_the_start_page_and_a_restart_stays_there()
        {
            SignedInUser();
            Start();
            Assert.Contains("== SettingsPage", Run("tap Profile", "tap Settings", "screen"));
            Assert.Contains("== StartPage", Run("tap \"Sign Out\"", "screen"));
            // An empty stored token means the settings no longer hold a sign-in.
            Assert.Equal("", StoredToken());
            Assert.Contains("== StartPage", Restart());
        }

        [Fact]
        public void A_reply_of_401_signs_out_to_the_start_page_and_a_restart_stays_there()
        {
            SignedInUser();
            Start();
            Run("tap Profile", "tap Settings");
            // The session ends on the server (e.g. signed out on another device).
            Api("PUT", "/api/signout/", null, StoredToken());
            // Opening Notifications makes the app's next request, which the server now answers
            // with 401.
            Assert.Contains("== StartPage", Run("tap Notifications", "screen"));
            Assert.Equal("", StoredToken());
            Assert.Contains("== StartPage", Restart());
        }

        [Fact]
        public void A_reply_of_401_to_the_groups_tab_signs_out_to_the_start_page()
        {
            var email = Server.NewUser("Gus", "secret12", true, true, out _);
            Start();
            Run("tap Sign In", "type Email " + email, "type txtPassword secret12", "tap Login");
            Api("PUT", "/api/signout/", null, StoredToken());
            // The groups tab makes the first request after the server-side sign-out.
            Assert.Contains("== StartPage", Run("tap Groups", "screen"));
            Assert.Equal("", StoredToken());
        }
    }
}
