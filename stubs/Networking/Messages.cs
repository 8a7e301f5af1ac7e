// Stand-in for Unity's networking layer (UnityEngine.Networking): not the real package.
using System.IO;

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class MsgType
    {
        /// <summary>
        /// These ids differ from Unity's MsgType, where Connect is 32, Disconnect 33 and Highest
        /// 47.
        /// </summary>
        public const short Connect = 1;
        public const short Disconnect = 2;
        public const short Highest = 2;
    }

    public abstract class MessageBase
    {
        public virtual void Deserialize(NetworkReader reader)
        {
        }

        public virtual void Serialize(NetworkWriter writer)
        {
        }
    }

    public class NetworkWriter
    {
        private readonly MemoryStream buffer = new MemoryStream();
        private readonly BinaryWriter output;

        public NetworkWriter()
        {
            output = new BinaryWriter(buffer);
        }

        public void Write(bool value) => output.Write(value);
        public void Write(short value) => output.Write(value);
        public void Write(int value) => output.Write(value);
        /// <summary>
        /// Strings get BinaryWriter's 7-bit length prefix, not the ushort length that Unity's
        /// NetworkWriter writes.
        /// </summary>
        public void Write(string value) => output.Write(value);

        public byte[] ToArray()
        {
            output.Flush();
            return buffer.ToArray();
        }
    }

    public class NetworkReader
    {
        private readonly BinaryReader input;

        public NetworkReader(byte[] buffer)
        {
            input = new BinaryReader(new MemoryStream(buffer));
        }

        public bool ReadBoolean() => input.ReadBoolean();
        public short ReadInt16() => input.ReadInt16();
        public int ReadInt32() => input.ReadInt32();
        public string ReadString() => input.ReadString();
    }

    /// <summary>
    /// A received message as handed to a handler: its type, the connection it came on and its payload.
    /// </summary>
    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            TMsg msg = new TMsg();
            msg.Deserialize(reader);
            return msg;
        }
    }
}
