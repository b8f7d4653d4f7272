// Stand-in for the Unity engine: Social and Game Center, a local player with local leaderboards.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope { Today, Week, AllTime }

    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform
    {
        public static void ShowLeaderboardUI(string leaderboardID, TimeScope timeScope) { Social.ShowBoard(leaderboardID, timeScope); }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        // The phone's player is signed in to the platform's game service, as on a device set up for it.
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; } = true;
        }
        class Entry { public long Value { get; set; } public DateTime Date { get; set; } }

        public static ILocalUser localUser { get; } = new LocalUser();

        // Boards are kept in the data folder: { "board id": [ { "Value": 120, "Date": "..." }, ... ] }.
        static string BoardsFile { get { return Path.Combine(Engine.DataPath, "Leaderboards.json"); } }
        static Dictionary<string, List<Entry>> Load()
        {
            return File.Exists(BoardsFile) ? JsonSerializer.Deserialize<Dictionary<string, List<Entry>>>(File.ReadAllText(BoardsFile)) : new Dictionary<string, List<Entry>>();
        }

        // Only a signed-in player may report, as on the device; the callback comes in a later frame.
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = localUser.authenticated;
            if (ok)
            {
                var boards = Load();
                if (!boards.ContainsKey(board)) boards[board] = new List<Entry>();
                boards[board].Add(new Entry { Value = score, Date = DateTime.Now });
                File.WriteAllText(BoardsFile, JsonSerializer.Serialize(boards));
            }
            Engine.Post(() => callback?.Invoke(ok));
        }

        // The leaderboard screen: printed with the best scores of the time scope first.
        internal static void ShowBoard(string board, TimeScope scope)
        {
            List<Entry> entries;
            Load().TryGetValue(board, out entries);
            DateTime from = scope == TimeScope.Today ? DateTime.Today : scope == TimeScope.Week ? DateTime.Today.AddDays(-6) : DateTime.MinValue;
            var best = (entries ?? new List<Entry>()).Where(e => e.Date >= from).OrderByDescending(e => e.Value).Take(10).ToList();
            Engine.Out.WriteLine("Leaderboard " + board + " (" + scope + ")");
            for (int i = 0; i < best.Count; i++) Engine.Out.WriteLine("  " + (i + 1) + ". " + best[i].Value);
        }
    }
}
