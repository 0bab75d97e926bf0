using Plugin.Settings.Abstractions;

namespace ValleRo
{
    /// <summary>
    /// App values kept in the Plugin.Settings store, so they survive a restart. Settings.X inside
    /// namespace ValleRo binds here; the global namespace Settings holds the static AppSettings.
    /// </summary>
    public static class Settings
    {
        public static ISettings AppSettings => global::Plugin.Settings.CrossSettings.Current;

        /// <summary>Provider OAuth access token from the social sign-in.</summary>
        public static string AccessToken
        {
            get => AppSettings.GetValueOrDefault(nameof(AccessToken), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(AccessToken), value);
        }

        public static string RefreshToken
        {
            get => AppSettings.GetValueOrDefault(nameof(RefreshToken), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(RefreshToken), value);
        }

        /// <summary>Nexmo verify request id, read back when the PIN is checked.</summary>
        public static string RequestId
        {
            get => AppSettings.GetValueOrDefault(nameof(RequestId), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(RequestId), value);
        }

        public static string LastLoggedInUser
        {
            get => AppSettings.GetValueOrDefault(nameof(LastLoggedInUser), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(LastLoggedInUser), value);
        }

        public static int NotificationCounter
        {
            get => AppSettings.GetValueOrDefault(nameof(NotificationCounter), 0);
            set => AppSettings.AddOrUpdateValue(nameof(NotificationCounter), value);
        }

        /// <summary>"MyTribes" picks tribe deletion; empty by default (read with .Equals).</summary>
        public static string SettingsProfilePageType
        {
            get => AppSettings.GetValueOrDefault(nameof(SettingsProfilePageType), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(SettingsProfilePageType), value);
        }

        public static string SearchTerm
        {
            get => AppSettings.GetValueOrDefault(nameof(SearchTerm), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(SearchTerm), value);
        }

        public static string UserID
        {
            get => AppSettings.GetValueOrDefault(nameof(UserID), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(UserID), value);
        }
    }
}
