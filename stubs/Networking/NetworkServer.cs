// Stand-in for Unity's networking layer (UnityEngine.Networking): not the real package.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        private const string PortVariable = "NETWORK_PORT";

        private static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        private static TcpListener listener;
        private static NetworkID matchId;
        private static int lastConnectionId;

        public static bool active { get; private set; }

        // Index 0 is the local slot (empty here); remote peers follow from index 1.
        public static List<NetworkConnection> connections { get; } = new List<NetworkConnection>();

        /// <summary>
        /// Listens on 127.0.0.1 (NETWORK_PORT overrides the port; a taken port is swapped for a free one) and
        /// writes the port into the match record, where clients read it.
        /// </summary>
        public static bool Listen(MatchInfo matchInfo, int listenPort)
        {
            NetworkLoop.Use();
            if (active)
                Shutdown();

            string portSetting = Environment.GetEnvironmentVariable(PortVariable);
            if (!string.IsNullOrEmpty(portSetting))
                listenPort = int.Parse(portSetting);
            try
            {
                // Binds a TCP socket on loopback, where Unity's NetworkServer uses its UDP
                // transport and the match relay, so only processes on this machine can connect.
                listener = new TcpListener(IPAddress.Loopback, listenPort);
                listener.Start();
            }
            catch (SocketException)
            {
                listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
            }

            matchId = matchInfo.networkId;
            MatchRecord record = MatchStore.Read(matchId);
            if (record != null)
            {
                record.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
                MatchStore.Write(record);
            }
            active = true;
            connections.Clear();
            connections.Add(null);
            TcpListener current = listener;
            new Thread(() => AcceptPeers(current)) { IsBackground = true }.Start();
            // Returns true once a port is bound, whereas Unity's returns false when listening
            // fails.
            return true;
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            handlers[msgType] = handler;
        }

        public static void SendToClient(int connectionId, short msgType, MessageBase msg)
        {
            NetworkConnection connection = connections.Find(x => x != null && x.connectionId == connectionId);
            if (connection != null)
                connection.Send(msgType, msg);
        }

        // Closes the listener and every connection, forgets the handlers and removes the match record.
        public static void Shutdown()
        {
            if (listener != null)
                listener.Stop();
            listener = null;
            foreach (NetworkConnection connection in connections)
            {
                if (connection != null)
                    connection.Close();
            }
            connections.Clear();
            handlers.Clear();
            lastConnectionId = 0;
            if (active)
                MatchStore.Delete(matchId);
            active = false;
        }

        private static void AcceptPeers(TcpListener from)
        {
            try
            {
                while (true)
                {
                    TcpClient tcp = from.AcceptTcpClient();
                    NetworkLoop.Post(() => Accepted(from, tcp));
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        private static void Accepted(TcpListener from, TcpClient tcp)
        {
            if (from != listener)
            {
                tcp.Close();
                return;
            }

            NetworkConnection connection = new NetworkConnection(++lastConnectionId, tcp, handlers,
                lostConnection => connections.Remove(lostConnection));
            connections.Add(connection);
            connection.Open();
        }
    }
}
