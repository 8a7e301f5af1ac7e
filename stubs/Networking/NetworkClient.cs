// Stand-in for Unity's networking layer (UnityEngine.Networking): not the real package.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        private static readonly List<NetworkClient> activeClients = new List<NetworkClient>();

        private readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        private NetworkConnection connection;

        // True from Connect until Disconnect, Shutdown or the link being lost.
        public static bool active => activeClients.Count > 0;

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            handlers[msgType] = handler;
        }

        /// <summary>
        /// Connects over loopback to the port in the match record. The Connect handler runs on the frame loop
        /// once connected; the Disconnect handler runs if the host cannot be reached.
        /// </summary>
        public void Connect(MatchInfo matchInfo)
        {
            NetworkLoop.Use();
            Disconnect();

            TcpClient tcp = new TcpClient();
            NetworkConnection current = new NetworkConnection(0, tcp, handlers, lostConnection => activeClients.Remove(this));
            connection = current;
            activeClients.Add(this);
            MatchRecord record = MatchStore.Read(matchInfo.networkId);
            tcp.ConnectAsync(IPAddress.Loopback, record == null ? 0 : record.Port).ContinueWith(task =>
            {
                if (task.IsCompletedSuccessfully)
                    NetworkLoop.Post(() => Connected(current));
                else
                    NetworkLoop.Post(current.Lost);
            });
        }

        public bool Send(short msgType, MessageBase msg)
        {
            return connection != null && connection.Send(msgType, msg);
        }

        public void Disconnect()
        {
            if (connection != null)
                connection.Close();
            connection = null;
            activeClients.Remove(this);
        }

        public void Shutdown()
        {
            Disconnect();
            handlers.Clear();
        }

        internal static void ShutdownAll()
        {
            foreach (NetworkClient client in activeClients.ToArray())
                client.Shutdown();
        }

        private static void Connected(NetworkConnection current)
        {
            if (!current.closed)
                current.Open();
        }
    }
}
