// Stand-in for MonkeyCache and MonkeyCache.SQLite: an expiring key/value cache (JSON values, UTC times),
// one file per key under FileSystem.AppDataDirectory/<Barrel.ApplicationId>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace MonkeyCache
{
    [Flags]
    public enum CacheState { None = 0, Expired = 1, Active = 2 }

    /// <summary>
    /// This stub's IBarrel lacks the library's GetETag and EmptyExpired. An eTag passed to Add is
    /// stored but can't be read back, and expired entries stay until they are emptied by key or all
    /// at once.
    /// </summary>
    public interface IBarrel
    {
        void Add<T>(string key, T data, TimeSpan expireIn, string eTag = null);
        void Empty(params string[] key);
        void EmptyAll();
        bool Exists(string key);
        bool IsExpired(string key);
        T Get<T>(string key);
        DateTime? GetExpiration(string key);
        IEnumerable<string> GetKeys(CacheState state = CacheState.Active);
    }
}

namespace MonkeyCache.SQLite
{
    public class Barrel : IBarrel
    {
        class Entry { public string Key, ETag, Data; public DateTime ExpirationDate; }

        static readonly Barrel instance = new Barrel();
        readonly object gate = new object();

        public static string ApplicationId { get; set; }

        public static IBarrel Current => string.IsNullOrWhiteSpace(ApplicationId)
            ? throw new InvalidOperationException("ApplicationId must be set before using the Barrel.") : instance;

        string Folder => Path.Combine(FileSystem.AppDataDirectory, ApplicationId);

        string FileOf(string key)
        {
            using (var sha = SHA1.Create())
                return Path.Combine(Folder, string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(key)).Select(b => b.ToString("x2"))) + ".json");
        }

        Entry Read(string key)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (gate) { var f = FileOf(key); return File.Exists(f) ? JsonConvert.DeserializeObject<Entry>(File.ReadAllText(f)) : null; }
        }

        public void Add<T>(string key, T data, TimeSpan expireIn, string eTag = null)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            var entry = new Entry { Key = key, ETag = eTag, Data = JsonConvert.SerializeObject(data), ExpirationDate = DateTime.UtcNow.Add(expireIn) };
            lock (gate) { Directory.CreateDirectory(Folder); File.WriteAllText(FileOf(key), JsonConvert.SerializeObject(entry)); }
        }

        public void Empty(params string[] key)
        {
            lock (gate) foreach (var k in key) File.Delete(FileOf(k));
        }

        public void EmptyAll()
        {
            lock (gate) if (Directory.Exists(Folder)) foreach (var f in Directory.GetFiles(Folder, "*.json")) File.Delete(f);
        }

        public bool Exists(string key) => Read(key) != null;

        public bool IsExpired(string key) => !(Read(key) is Entry e) || DateTime.UtcNow > e.ExpirationDate;

        public T Get<T>(string key) => Read(key) is Entry e ? JsonConvert.DeserializeObject<T>(e.Data) : default(T);

        public DateTime? GetExpiration(string key) => Read(key)?.ExpirationDate;

        public IEnumerable<string> GetKeys(CacheState state = CacheState.Active)
        {
            List<Entry> entries;
            lock (gate)
                entries = Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.json").Select(f => JsonConvert.DeserializeObject<Entry>(File.ReadAllText(f))).ToList() : new List<Entry>();
            var now = DateTime.UtcNow;
            return entries.Where(e => state.HasFlag(e.ExpirationDate < now ? CacheState.Expired : CacheState.Active)).Select(e => e.Key).ToList();
        }
    }
}
