// Stand-in for Plugin.Settings 2.x (Xam.Plugins.Settings): not the real library; a string key-value store kept in the
// JSON file named by env VALLERO_SETTINGS_FILE (default settings.json in the working folder), so values survive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Json;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);
        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Plugin.Settings
{
    using Plugin.Settings.Abstractions;

    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettingsStandIn();

        class FileSettingsStandIn : ISettings
        {
            readonly object gate = new object();
            Dictionary<string, string> values;
            string loadedFrom;

            static readonly DataContractJsonSerializer Json = new DataContractJsonSerializer(
                typeof(Dictionary<string, string>), new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });

            static string FilePath => Path.GetFullPath(
                Environment.GetEnvironmentVariable("VALLERO_SETTINGS_FILE") is string p && p.Length > 0 ? p : "settings.json");

            Dictionary<string, string> Values
            {
                get
                {
                    if (values == null || loadedFrom != FilePath) // (re)load when the file setting changes
                    {
                        loadedFrom = FilePath;
                        values = new Dictionary<string, string>();
                        try
                        {
                            if (File.Exists(FilePath))
                                using (var s = File.OpenRead(FilePath))
                                    values = (Dictionary<string, string>)Json.ReadObject(s) ?? values;
                        }
                        catch (Exception) { } // unreadable file: start empty
                    }
                    return values;
                }
            }

            public T GetValueOrDefault<T>(string key, T defaultValue)
            {
                lock (gate)
                {
                    if (!Values.TryGetValue(key, out var text) || text == null)
                        return defaultValue;
                    try { return (T)Convert.ChangeType(text, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture); }
                    catch (Exception) { return defaultValue; }
                }
            }

            public bool AddOrUpdateValue<T>(string key, T value)
            {
                lock (gate)
                {
                    Values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
                    using (var s = File.Create(FilePath))
                        Json.WriteObject(s, Values);
                    return true;
                }
            }
        }
    }
}
