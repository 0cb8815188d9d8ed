/*
 * Builds one NetBench holding two persistent pdus and a dictionary of two clients, then runs six
 * numbered steps against them, printing the state each step leaves. Messages are read back from
 * NetworkTransport.sent, and PrintSent starts at a given index, so a step shows only what it
 * added. The program arguments are queued in GUILayout.typed before the SetIntUI calls, which
 * consume them in order. Step 5 replaces client 2's dictionary entry, so step 6 works on the
 * copied client.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Does the Unity engine's part: sets up a NetBench with two clients and runs each job once, printing what it did.
/// The arguments are the text typed into client 2's customInt1, customInt2 and customInt3 fields.
/// </summary>
public static class Program
{
    /// <summary>
    /// Prints every recorded message from index from to the end of the list. Callers pass the count
    /// taken before a step so earlier sends are skipped.
    /// </summary>
    static void PrintSent(int from)
    {
        for (int i = from; i < NetworkTransport.sent.Count; i++)
        {
            SentMessage message = NetworkTransport.sent[i];
            Console.WriteLine("  sent to connection " + message.connectionId + " on channel " + message.channelId + ": " + message.data.Length + " bytes");
        }
    }

    public static void Main(string[] args)
    {
        // The constructor stores this instance in NetBench.globalNetBench, so it is created before
        // any client is touched.
        NetBench netBench = new NetBench();
        netBench.m_HostId = 0;
        netBench.m_Channel_Reliable = 0;
        netBench.m_Channel_UnreliableSequenced = 1;

        // Pdu 100 is complete and owned by client 2. Pdu 101 is still being built and is locked to
        // client 1, which is the case ClientPartialPDUDeletion removes.
        NetBenchPersistentData built = new NetBenchPersistentData();
        built.id = 100;
        built.owner = 2;
        built.data0 = new byte[] { 1, 2, 3 };
        netBench.pdus[built.id] = built;
        NetBenchPersistentData partial = new NetBenchPersistentData();
        partial.id = 101;
        partial.beingBuilt = true;
        partial.lockedToID = 1;
        netBench.pdus[partial.id] = partial;

        Dictionary<int, NetBenchClient> clients = new Dictionary<int, NetBenchClient>();
        for (int id = 1; id <= 2; id++)
        {
            NetBenchClient client = new NetBenchClient();
            client.id = id;
            clients[id] = client;
        }

        Console.WriteLine("1. Version check of client 1");
        clients[1].serverVersionVerified = true;
        clients[1].appVersionVerified = true;
        Console.WriteLine("  fullAuth: " + clients[1].fullAuth);
        PrintSent(0);

        Console.WriteLine("2. Byte quota of client 2");
        // 5 * 1048576 is 5,242,880 bytes, and the relief of 6 * 1048576 is larger than that quota.
        clients[2].byteQuota = 5 * 1048576;
        Console.WriteLine("  quota " + clients[2].byteQuota + ", frozen: " + clients[2].byteQuotaFrozen);
        clients[2].RelieveByteQuota(6 * 1048576);
        Console.WriteLine("  relieved: quota " + clients[2].byteQuota + ", frozen: " + clients[2].byteQuotaFrozen);

        Console.WriteLine("3. Forced relay from client 1 to client 2");
        NetBenchPacket packet = new NetBenchPacket();
        packet.from = 1;
        packet.to = 2;
        packet.data = new byte[] { 42 };
        // The same packet object goes into client 2's queue and the server's relay list. Step 6
        // then shows how many relay packets remain.
        clients[2].forcedRelayQue.AddLast(packet);
        netBench.forcedFileRelay.AddLast(packet);
        int sentBefore = NetworkTransport.sent.Count;
        clients[2].DeliverForcedRelayQue();
        PrintSent(sentBefore);

        Console.WriteLine("4. OnGUI pass over client 2's custom ints");
        // TextField takes one queued entry per field drawn and returns the shown text when the
        // queue is empty, so with fewer than three arguments the later fields keep their values.
        foreach (string text in args)
        {
            GUILayout.typed.Enqueue(text);
        }
        for (int i = 1; i <= 3; i++)
        {
            clients[2].SetIntUI(i);
        }
        Console.WriteLine("  customInt1 " + clients[2].customInt1 + ", customInt2 " + clients[2].customInt2 + ", customInt3 " + clients[2].customInt3);

        Console.WriteLine("5. Re-log of client 2");
        // The new client keeps id 2 and takes its stats from the old object before replacing it in
        // the dictionary.
        NetBenchClient relogged = new NetBenchClient();
        relogged.id = 2;
        relogged.CopyStats(clients[2]);
        clients[2] = relogged;
        Console.WriteLine("  customInt1 " + relogged.customInt1 + ", customInt2 " + relogged.customInt2 + ", customInt3 " + relogged.customInt3);

        Console.WriteLine("6. Removal of client 1");
        NetBenchClient.Remove(clients, 1, netBench);
        Console.WriteLine("  clients left: " + string.Join(", ", clients.Keys));
        Console.WriteLine("  relay packets left: " + netBench.forcedFileRelay.Count);
        Console.WriteLine("  pdus left: " + string.Join(", ", netBench.pdus.Keys));
    }
}
