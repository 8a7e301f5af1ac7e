// Stand-in for Unity's networking layer (UnityEngine.Networking): not the real package.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    /// <summary>
    /// One TCP link to a peer. A frame is an int length, then (short msgType, payload). A background thread
    /// reads frames and posts them to the frame loop, where the owner's handlers run.
    /// </summary>
    public class NetworkConnection
    {
        public int connectionId;

        internal bool closed;
        private readonly TcpClient tcp;
        private readonly Dictionary<short, NetworkMessageDelegate> handlers;
        private readonly Action<NetworkConnection> lost;
        private BinaryWriter output;

        internal NetworkConnection(int connectionId, TcpClient tcp, Dictionary<short, NetworkMessageDelegate> handlers,
            Action<NetworkConnection> lost)
        {
            this.connectionId = connectionId;
            this.tcp = tcp;
            this.handlers = handlers;
            this.lost = lost;
        }

        // Called on the frame loop once the socket is connected: starts reading, runs the Connect handler.
        internal void Open()
        {
            tcp.NoDelay = true;
            output = new BinaryWriter(tcp.GetStream());
            new Thread(ReadFrames) { IsBackground = true }.Start();
            Dispatch(MsgType.Connect, new NetworkReader(new byte[0]));
        }

        internal bool Send(short msgType, MessageBase msg)
        {
            if (closed || output == null)
                return false;

            NetworkWriter writer = new NetworkWriter();
            writer.Write(msgType);
            msg.Serialize(writer);
            byte[] frame = writer.ToArray();
            try
            {
                output.Write(frame.Length);
                output.Write(frame);
                output.Flush();
                return true;
            }
            catch (IOException)
            {
                // The reading thread reports the loss.
                return false;
            }
        }

        // Closing from this side does not run this side's Disconnect handler.
        internal void Close()
        {
            closed = true;
            tcp.Close();
        }

        // The peer went away or could not be reached.
        internal void Lost()
        {
            if (closed)
                return;

            Close();
            lost(this);
            Dispatch(MsgType.Disconnect, new NetworkReader(new byte[0]));
        }

        private void ReadFrames()
        {
            try
            {
                BinaryReader input = new BinaryReader(tcp.GetStream());
                while (true)
                {
                    int length = input.ReadInt32();
                    byte[] frame = input.ReadBytes(length);
                    if (frame.Length < length)
                        break;

                    NetworkLoop.Post(() => Receive(frame));
                }
            }
            catch (Exception)
            {
                // End of stream or a closed socket.
            }
            NetworkLoop.Post(Lost);
        }

        private void Receive(byte[] frame)
        {
            if (closed)
                return;

            NetworkReader reader = new NetworkReader(frame);
            Dispatch(reader.ReadInt16(), reader);
        }

        private void Dispatch(short msgType, NetworkReader reader)
        {
            NetworkMessageDelegate handler;
            if (handlers.TryGetValue(msgType, out handler))
                handler(new NetworkMessage { msgType = msgType, conn = this, reader = reader });
        }
    }

    /// <summary>
    /// Socket threads post events here; they run on the game's frame loop at Engine.FrameStarted.
    /// </summary>
    internal static class NetworkLoop
    {
        internal static readonly Dictionary<NetworkID, string> accessTokens = new Dictionary<NetworkID, string>();
        private static readonly ConcurrentQueue<Action> events = new ConcurrentQueue<Action>();

        static NetworkLoop()
        {
            Engine.FrameStarted += Drain;
            Engine.Resetting += Reset;
        }

        // Called from the frame loop before any socket thread starts, so the subscriptions exist.
        internal static void Use()
        {
        }

        internal static void Post(Action action) => events.Enqueue(action);

        private static void Drain()
        {
            Action action;
            while (events.TryDequeue(out action))
                action();
        }

        private static void Reset()
        {
            NetworkServer.Shutdown();
            NetworkClient.ShutdownAll();
            accessTokens.Clear();
            events.Clear();
            Match.MatchStore.DeleteOwn();
        }
    }
}
