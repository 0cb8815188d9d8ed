using System.Collections.Generic;
using System.IO;
using UnityEngine.Networking;

/// <summary>
/// The NetBench server: holds the persistent pdus and the forced file relay, and sends packets through the engine's transport.
/// </summary>
public class NetBench
{
    /// <summary>
    /// The NetBench in use. A new NetBench makes itself the global one.
    /// </summary>
    public static NetBench globalNetBench;
    /// <summary>
    /// Forced-file-relay packets held on the server.
    /// </summary>
    public LinkedList<NetBenchPacket> forcedFileRelay = new LinkedList<NetBenchPacket>();
    /// <summary>
    /// The persistent data that the server holds, by pdu id.
    /// </summary>
    public Dictionary<int, NetBenchPersistentData> pdus = new Dictionary<int, NetBenchPersistentData>();
    /// <summary>
    /// The ids of the transport's host and of its channels, set by whoever configures the transport.
    /// </summary>
    public int m_HostId;
    public int m_Channel_Reliable;
    public int m_Channel_UnreliableSequenced;

    public NetBench()
    {
        globalNetBench = this;
    }

    /// <summary>
    /// Sends the packet's data to the connection on the channel.
    /// </summary>
    public void Send(NetBenchPacket packet, int channelId, int to)
    {
        byte error;
        NetworkTransport.Send(m_HostId, to, channelId, packet.data, packet.data.Length, out error);
    }

    /// <summary>
    /// Client verified: sends it every pdu, as its id, then data0, data1 and data2, each as its length and its bytes.
    /// </summary>
    public void VerifiedClientConnect(int id)
    {
        foreach (NetBenchPersistentData pdu in pdus.Values)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(pdu.id);
            foreach (byte[] data in new byte[][] { pdu.data0, pdu.data1, pdu.data2 })
            {
                if (data == null)
                {
                    writer.Write(0);
                }
                else
                {
                    writer.Write(data.Length);
                    writer.Write(data);
                }
            }
            NetBenchPacket packet = new NetBenchPacket();
            packet.from = pdu.owner;
            packet.to = id;
            packet.data = stream.ToArray();
            Send(packet, m_Channel_Reliable, id);
        }
    }

    /// <summary>
    /// Deletes the pdus that the client was still building.
    /// </summary>
    public void ClientPartialPDUDeletion(int id)
    {
        List<int> partial = new List<int>();
        foreach (KeyValuePair<int, NetBenchPersistentData> pdu in pdus)
        {
            if (pdu.Value.beingBuilt && pdu.Value.lockedToID == id)
            {
                partial.Add(pdu.Key);
            }
        }
        foreach (int key in partial)
        {
            pdus.Remove(key);
        }
    }

    /// <summary>
    /// A collection of pdus.
    /// </summary>
    public class PDUCollection
    {
    }

    /// <summary>
    /// A byte of a pending pdu stream.
    /// </summary>
    public struct PendingIndexedByte
    {
    }
}
