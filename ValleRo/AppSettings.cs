namespace Settings
{
    /// <summary>
    /// The key-value store behind `using Settings;` + AppSettings.X; the same Plugin.Settings store
    /// as ValleRo.Settings.AppSettings.
    /// </summary>
    public static class AppSettings
    {
        public static T GetValueOrDefault<T>(string key, T defaultValue)
        {
            return global::Plugin.Settings.CrossSettings.Current.GetValueOrDefault(key, defaultValue);
        }

        public static bool AddOrUpdateValue<T>(string key, T value)
        {
            return global::Plugin.Settings.CrossSettings.Current.AddOrUpdateValue(key, value);
        }
    }
}
