// Stand-in for Xamarin.Essentials: FileSystem, Preferences, SecureStorage and VersionTracking, kept in JSON files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        // VALSANO_DATA_DIR when set, else <local app data>/ValsaNo; read on every call so a host or test can move it.
        public static string AppDataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("VALSANO_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ValsaNo");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        // The app's package files (config.json, faq.json) ship beside the program.
        public static Task<Stream> OpenAppPackageFileAsync(string filename) =>
            Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
    }

    // A string dictionary in one JSON file; every call reads and writes the file.
    internal static class KeyFile
    {
        static readonly object gate = new object();
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        internal static string PathOf(params string[] parts) => Path.Combine(FileSystem.AppDataDirectory, Path.Combine(parts));

        internal static T Use<T>(string file, Func<Dictionary<string, string>, T> work, bool save)
        {
            lock (gate)
            {
                var map = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file), settings) : null;
                map = map ?? new Dictionary<string, string>();
                var result = work(map);
                if (save)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllText(file, JsonConvert.SerializeObject(map, Formatting.Indented));
                }
                return result;
            }
        }
    }

    public static class Preferences
    {
        static string FileOf(string sharedName) => KeyFile.PathOf("preferences", (string.IsNullOrEmpty(sharedName) ? "default" : sharedName) + ".json");

        static T Read<T>(string key, T defaultValue, string sharedName) => KeyFile.Use(FileOf(sharedName), m =>
        {
            if (!m.TryGetValue(key, out var s) || s == null) return defaultValue;
            try { return typeof(T) == typeof(DateTime) ? (T)(object)DateTime.FromBinary(long.Parse(s, CultureInfo.InvariantCulture)) : (T)Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture); }
            catch (FormatException) { return defaultValue; }
        }, false);

        // Like the device, setting a null string removes the key.
        static void Write(string key, object value, string sharedName) => KeyFile.Use(FileOf(sharedName), m =>
        {
            if (value == null) m.Remove(key);
            else m[key] = value is DateTime d ? d.ToBinary().ToString(CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
            return 0;
        }, true);

        public static bool ContainsKey(string key, string sharedName = null) => KeyFile.Use(FileOf(sharedName), m => m.ContainsKey(key), false);
        public static void Remove(string key, string sharedName = null) => KeyFile.Use(FileOf(sharedName), m => m.Remove(key), true);
        public static void Clear(string sharedName = null) => KeyFile.Use(FileOf(sharedName), m => { m.Clear(); return 0; }, true);

        public static string Get(string key, string defaultValue, string sharedName = null) => Read(key, defaultValue, sharedName);
        public static bool Get(string key, bool defaultValue, string sharedName = null) => Read(key, defaultValue, sharedName);
        public static int Get(string key, int defaultValue, string sharedName = null) => Read(key, defaultValue, sharedName);
        public static long Get(string key, long defaultValue, string sharedName = null) => Read(key, defaultValue, sharedName);
        public static double Get(string key, double defaultValue, string sharedName = null) => Read(key, defaultValue, sharedName);
        public static DateTime Get(string key, DateTime defaultValue, string sharedName = null) => Read(key, defaultValue, sharedName);

        public static void Set(string key, string value, string sharedName = null) => Write(key, value, sharedName);
        public static void Set(string key, bool value, string sharedName = null) => Write(key, value, sharedName);
        public static void Set(string key, int value, string sharedName = null) => Write(key, value, sharedName);
        public static void Set(string key, long value, string sharedName = null) => Write(key, value, sharedName);
        public static void Set(string key, double value, string sharedName = null) => Write(key, value, sharedName);
        public static void Set(string key, DateTime value, string sharedName = null) => Write(key, value, sharedName);
    }

    // The device keeps these in its key store; here they are a plain file beside the preferences.
    public static class SecureStorage
    {
        static string Store => KeyFile.PathOf("securestorage.json");

        /// <summary>
        /// A blank key is stored and read here, and a null key throws only from the dictionary.
        /// Xamarin.Essentials rejects a null or whitespace key with ArgumentNullException in both
        /// GetAsync and SetAsync.
        /// </summary>
        public static Task<string> GetAsync(string key) => Task.FromResult(KeyFile.Use(Store, m => m.TryGetValue(key, out var v) ? v : null, false));

        public static Task SetAsync(string key, string value)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            KeyFile.Use(Store, m => m[key] = value, true);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => KeyFile.Use(Store, m => m.Remove(key), true);
        public static void RemoveAll() => KeyFile.Use(Store, m => { m.Clear(); return 0; }, true);
    }

    // Keeps the versions and builds launched so far in Preferences.
    public static class VersionTracking
    {
        const string Shared = "xamarin.essentials.versiontracking";
        static bool? firstEver, firstForVersion;

        public static string CurrentVersion => AppInfo.VersionString;
        public static string CurrentBuild => AppInfo.BuildString;
        public static bool IsFirstLaunchEver { get { Track(); return firstEver.Value; } }
        public static bool IsFirstLaunchForCurrentVersion { get { Track(); return firstForVersion.Value; } }

        // Reads the trail once per launch; a trail without this version (new install, wiped data) starts a new first launch.
        public static void Track()
        {
            // Only version strings go into this trail, so builds are never recorded here.
            // Xamarin.Essentials keeps a history of builds as well as one of versions.
            var versions = new List<string>(Preferences.Get("VersionTrail", string.Empty, Shared).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
            if (versions.Contains(CurrentVersion) && firstEver.HasValue) return;
            firstEver = versions.Count == 0;
            firstForVersion = !versions.Contains(CurrentVersion);
            if (firstForVersion.Value)
            {
                versions.Add(CurrentVersion);
                Preferences.Set("VersionTrail", string.Join("|", versions), Shared);
            }
        }
    }
}
