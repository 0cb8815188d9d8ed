// Stand-in for Unity's network transport (UnityEngine.Networking.NetworkTransport), not the engine's
// own: nothing leaves the machine, each message sent is kept in a list for the engine's part to read.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    /// <summary>
    /// One message handed to the transport.
    /// </summary>
    public class SentMessage
    {
        public int hostId;
        public int connectionId;
        public int channelId;
        public byte[] data;
    }

    /// <summary>
    /// Stand-in for Unity's NetworkTransport: keeps what is sent.
    /// </summary>
    public static class NetworkTransport
    {
        /// <summary>
        /// Every message sent, oldest first.
        /// </summary>
        public static List<SentMessage> sent = new List<SentMessage>();

        /// <summary>
        /// Keeps the first size bytes of the buffer as a message to the connection; error is 0.
        /// </summary>
        public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
        {
            SentMessage message = new SentMessage();
            message.hostId = hostId;
            message.connectionId = connectionId;
            message.channelId = channelId;
            message.data = new byte[size];
            System.Array.Copy(buffer, message.data, size);
            sent.Add(message);
            error = 0;
            return true;
        }
    }
}
