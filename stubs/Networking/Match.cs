// Stand-in for Unity's matchmaking service (UnityEngine.Networking.Match): not the real service.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UnityEngine.Networking
{
    public enum NetworkID : ulong
    {
    }

    public static class Utility
    {
        public static void SetAccessTokenForNetwork(NetworkID netId, string accessToken)
        {
            NetworkLoop.accessTokens[netId] = accessToken;
        }
    }
}

namespace UnityEngine.Networking.Match
{
    public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

    public class MatchInfo
    {
        public NetworkID networkId { get; set; }
        public string accessToken { get; set; }
    }

    public class MatchInfoSnapshot
    {
        public NetworkID networkId { get; set; }
    }

    /// <summary>
    /// Matchmaking over a folder of match records shared by the copies on this machine. Answers come in a
    /// later frame.
    /// </summary>
    public class NetworkMatch : MonoBehaviour
    {
        /// <summary>
        /// Writes a record file on this machine, keyed by the current UTC tick count, where Unity's
        /// NetworkMatch asks its online matchmaking service; the advertise flag, both addresses,
        /// the Elo score and the request domain are ignored here.
        /// </summary>
        public void CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword,
            string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain,
            DataResponseDelegate<MatchInfo> callback)
        {
            StartCoroutine(Answer(() =>
            {
                MatchRecord record = new MatchRecord((NetworkID)(ulong)DateTime.UtcNow.Ticks, new[]
                {
                    matchName, matchPassword, matchSize.ToString(), "1", "0", Environment.ProcessId.ToString()
                });
                MatchStore.Write(record);
                callback(true, "", NewMatchInfo(record));
            }));
        }

        // Answers the listening matches with room whose name contains the filter, oldest first.
        public void ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter,
            bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain,
            DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            StartCoroutine(Answer(() =>
            {
                List<MatchInfoSnapshot> found = MatchStore.All()
                    .Where(x => x.Port != 0 && x.Joined < x.Size && x.Name.Contains(matchNameFilter))
                    .Where(x => !filterOutPrivateMatchesFromResults || x.Password == "")
                    .Skip(startPageNumber * resultPageSize).Take(resultPageSize)
                    .Select(x => new MatchInfoSnapshot { networkId = x.id }).ToList();
                callback(true, "", found);
            }));
        }

        /// <summary>
        /// The client addresses, Elo score and request domain are ignored here, and so is the Elo
        /// target in ListMatches.
        /// </summary>
        public void JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress,
            string privateClientAddress, int eloScoreForClient, int requestDomain,
            DataResponseDelegate<MatchInfo> callback)
        {
            StartCoroutine(Answer(() =>
            {
                MatchRecord record = MatchStore.Read(netId);
                if (record == null || record.Password != matchPassword || record.Joined >= record.Size)
                {
                    callback(false, record == null ? "No such match." : "Wrong password or match full.", null);
                    return;
                }

                record.Joined++;
                MatchStore.Write(record);
                callback(true, "", NewMatchInfo(record));
            }));
        }

        private static MatchInfo NewMatchInfo(MatchRecord record)
        {
            // The access token is a fresh random GUID made here, where in Unity the matchmaking
            // service's answer supplies it.
            return new MatchInfo { networkId = record.id, accessToken = Guid.NewGuid().ToString("N") };
        }

        private IEnumerator Answer(Action answer)
        {
            yield return null;
            answer();
        }
    }

    /// <summary>
    /// A match record's lines: name, password, size, joined count, host port (0 until listening), host process id.
    /// </summary>
    internal class MatchRecord
    {
        public readonly NetworkID id;
        public readonly string[] lines;

        public MatchRecord(NetworkID id, string[] lines)
        {
            this.id = id;
            this.lines = lines;
        }

        public string Name => lines[0];
        public string Password => lines[1];
        public int Size => int.Parse(lines[2]);
        public int Joined { get => int.Parse(lines[3]); set => lines[3] = value.ToString(); }
        public int Port { get => int.Parse(lines[4]); set => lines[4] = value.ToString(); }
        public int HostProcess => int.Parse(lines[5]);
    }

    /// <summary>
    /// One file per match in MATCH_RECORDS_DIR (default: match-records under the system temp folder). Records
    /// whose host process is gone are dropped.
    /// </summary>
    internal static class MatchStore
    {
        internal static void Write(MatchRecord record)
        {
            string temporary = PathOf(record.id) + "." + Environment.ProcessId + ".tmp";
            File.WriteAllLines(temporary, record.lines);
            File.Move(temporary, PathOf(record.id), true);
        }

        internal static MatchRecord Read(NetworkID id)
        {
            MatchRecord record;
            try
            {
                record = new MatchRecord(id, File.ReadAllLines(PathOf(id)));
            }
            catch (IOException)
            {
                return null;
            }
            if (IsRunning(record.HostProcess))
                return record;

            Delete(id);
            return null;
        }

        internal static List<MatchRecord> All()
        {
            return Directory.GetFiles(Folder(), "*.match")
                .Select(x => Read((NetworkID)ulong.Parse(Path.GetFileNameWithoutExtension(x))))
                .Where(x => x != null).OrderBy(x => x.id).ToList();
        }

        internal static void Delete(NetworkID id)
        {
            File.Delete(PathOf(id));
        }

        // Removes the records this process hosts.
        internal static void DeleteOwn()
        {
            foreach (MatchRecord record in All().Where(x => x.HostProcess == Environment.ProcessId))
                Delete(record.id);
        }

        private static string Folder()
        {
            string folder = Environment.GetEnvironmentVariable("MATCH_RECORDS_DIR");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Path.GetTempPath(), "match-records");
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static string PathOf(NetworkID id)
        {
            return Path.Combine(Folder(), (ulong)id + ".match");
        }

        private static bool IsRunning(int processId)
        {
            try
            {
                using (Process process = Process.GetProcessById(processId))
                    return !process.HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
