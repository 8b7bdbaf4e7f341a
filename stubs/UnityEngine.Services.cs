// Stand-in for Unity's PlayerPrefs and Social (UnityEngine, UnityEngine.SocialPlatforms). PlayerPrefs
// is kept in prefs.json under Application.persistentDataPath and written on every change; as in Unity,
// a component's constructor may not use it. Social is a local sign-in stand-in, no real service: the
// account comes from the GAME_ACCOUNT setting ("id:name").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> entries = new Dictionary<string, string>();
        private static string loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");

        // Reads the file again whenever the data folder has changed.
        internal static Dictionary<string, string> Entries
        {
            get
            {
                if (Engine.constructing) throw new InvalidOperationException("PlayerPrefs is not allowed to be called from a MonoBehaviour constructor; call it in Awake or Start.");
                string path = FilePath;
                if (path != loadedFrom)
                {
                    loadedFrom = path;
                    // Unity loads its prefs once per run; this stub reads the file again whenever
                    // the path differs.
                    entries = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                }
                return entries;
            }
        }

        public static void SetString(string key, string value)
        {
            Entries[key] = value;
            Save();
        }

        public static string GetString(string key, string defaultValue) => Entries.TryGetValue(key, out string v) ? v : defaultValue;

        internal static void Reload() => loadedFrom = null;

        public static void Save()
        {
            string path = FilePath, temp = path + ".tmp";
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(temp, JsonSerializer.Serialize(Entries, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temp, path, true);
        }
    }

    public static class Social
    {
        private static readonly LocalUser user = new LocalUser();
        private static readonly Dictionary<string, long> boards = new Dictionary<string, long>();

        public static ILocalUser localUser => user;
        public static ISocialPlatform Active { get; } = new Platform();

        internal static void SignOut() => user.authenticated = false;

        internal static void Reset()
        {
            user.authenticated = false;
            boards.Clear();
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated)
            {
                callback(false);
                return;
            }
            boards[board] = boards.TryGetValue(board, out long best) ? Math.Max(best, score) : score;
            Console.WriteLine($"[leaderboard] {board}: reported {score}, best {boards[board]}");
            callback(true);
        }

        public static void ShowLeaderboardUI()
        {
            Console.WriteLine("[leaderboard] " + (boards.Count == 0 ? "no scores" : string.Join(", ", boards.OrderBy(b => b.Key).Select(b => b.Key + " " + b.Value))));
        }

        public static void ShowAchievementsUI() => Console.WriteLine("[achievements] shown for " + user.userName);

        private class Platform : ISocialPlatform
        {
            public ILocalUser localUser => user;
        }

        private class LocalUser : ILocalUser
        {
            public string id { get; private set; } = "";
            public string userName { get; private set; } = "";
            public bool authenticated { get; internal set; }

            public void Authenticate(Action<bool> callback)
            {
                string account = Environment.GetEnvironmentVariable("GAME_ACCOUNT");
                if (string.IsNullOrEmpty(account)) account = "player1:Player One";
                int colon = account.IndexOf(':');
                id = colon < 0 ? account : account.Substring(0, colon);
                userName = colon < 0 ? account : account.Substring(colon + 1);
                authenticated = true;
                Console.WriteLine($"[sign-in] signed in as {userName} ({id})");
                callback(true);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        string userName { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }
}
