// Stand-in for Xamarin.Essentials: Preferences (kept in a JSON file under the local application
// data folder), Connectivity (on the internet unless a test turns it off) and Browser (shown on
// the text screen).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Xamarin.Forms.Platform.TextMode;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only string values are stored here, in one JSON file; Preferences in Xamarin.Essentials also
    /// has typed Get/Set overloads, shared names, ContainsKey and Remove.
    /// </summary>
    public static class Preferences
    {
        static readonly object gate = new object();

        // The folder is looked up on every access, so XDG_DATA_HOME can be changed between runs.
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "xamarin.essentials.preferences.json");

        static Dictionary<string, string> Load()
        {
            var path = FilePath;
            return File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        static void Save(Dictionary<string, string> values)
        {
            var path = FilePath;
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllText(path, JsonSerializer.Serialize(values));
        }

        public static string Get(string key, string defaultValue)
        {
            lock (gate)
                return Load().TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void Set(string key, string value)
        {
            lock (gate)
            {
                var values = Load();
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Save(values);
            }
        }

        public static void Clear()
        {
            lock (gate)
                Save(new Dictionary<string, string>());
        }
    }

    public enum NetworkAccess
    {
        None,
        Internet
    }

    public static class Connectivity
    {
        /// <summary>
        /// Settable here, and it stays the same unless set; in Xamarin.Essentials it is read-only
        /// and follows the device's network.
        /// </summary>
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Overlays.OpenBrowser(uri);
            return Task.CompletedTask;
        }
    }
}
