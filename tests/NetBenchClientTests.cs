/*
 * Tests NetBenchClient and NetBenchPersistentData against a fresh NetBench that each test builds,
 * with reliable channel 1 and unreliable-sequenced channel 2, so an assertion can tell which
 * channel a send used. The sent list, the typed queue and globalNetBench are static, so the
 * constructor resets the first two and the assembly attribute keeps tests from running at once.
 * AddPdu and Packet build the fixtures that the Remove, relay and version tests inspect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// globalNetBench and the stand-ins' list and queue are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class NetBenchClientTests
{
    NetBench netBench;

    public NetBenchClientTests()
    {
        // xUnit makes a new instance for each test, so this runs before each one and keeps earlier
        // sends and typed text out of it.
        NetworkTransport.sent.Clear();
        GUILayout.typed.Clear();
        netBench = new NetBench();
        netBench.m_Channel_Reliable = 1;
        netBench.m_Channel_UnreliableSequenced = 2;
    }

    /// <summary>
    /// Writes straight into pdus, replacing any pdu with the same id.
    /// </summary>
    NetBenchPersistentData AddPdu(int id, bool beingBuilt, int lockedToID)
    {
        NetBenchPersistentData pdu = new NetBenchPersistentData();
        pdu.id = id;
        pdu.beingBuilt = beingBuilt;
        pdu.lockedToID = lockedToID;
        netBench.pdus[id] = pdu;
        return pdu;
    }

    /// <summary>
    /// The payload is {from, to}, so a sent message's bytes show which packet it came from.
    /// </summary>
    static NetBenchPacket Packet(int from, int to)
    {
        NetBenchPacket packet = new NetBenchPacket();
        packet.from = from;
        packet.to = to;
        packet.data = new byte[] { (byte)from, (byte)to };
        return packet;
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void VersionCheckSendsEveryPduOnceWhenTheSecondFlagIsSet(bool serverFirst)
    {
        NetBenchPersistentData pdu = AddPdu(5, false, 0);
        pdu.owner = 3;
        pdu.data0 = new byte[] { 1, 2 };
        pdu.data2 = new byte[] { 9 };
        NetBenchClient client = new NetBenchClient();
        client.id = 7;

        // Sets one flag first, in the order the theory row picks, and checks that nothing is sent
        // yet.
        if (serverFirst) { client.serverVersionVerified = true; } else { client.appVersionVerified = true; }
        Assert.Empty(NetworkTransport.sent);
        Assert.False(client.fullAuth);
        if (serverFirst) { client.appVersionVerified = true; } else { client.serverVersionVerified = true; }

        Assert.True(client.fullAuth);
        SentMessage message = Assert.Single(NetworkTransport.sent);
        Assert.Equal(7, message.connectionId);
        Assert.Equal(1, message.channelId);
        // Decodes the layout VerifiedClientConnect writes: id 5, data0 as length 2 and bytes 1 and
        // 2, null data1 as length 0 with no bytes, and data2 as length 1 and byte 9. That is 19
        // bytes, and the final position check shows nothing trails.
        BinaryReader reader = new BinaryReader(new MemoryStream(message.data));
        Assert.Equal(5, reader.ReadInt32());
        Assert.Equal(2, reader.ReadInt32());
        Assert.Equal(new byte[] { 1, 2 }, reader.ReadBytes(2));
        Assert.Equal(0, reader.ReadInt32());
        Assert.Equal(1, reader.ReadInt32());
        Assert.Equal(9, reader.ReadByte());
        Assert.Equal(message.data.Length, reader.BaseStream.Position);

        // Setting both flags again is expected to add nothing. Only clearing appVersionVerified
        // and setting it again is expected to send a second time.
        client.serverVersionVerified = true;
        client.appVersionVerified = true;
        Assert.Single(NetworkTransport.sent);
        client.appVersionVerified = false;
        client.appVersionVerified = true;
        Assert.Equal(2, NetworkTransport.sent.Count);
    }

    [Fact]
    public void ValidHshNeedsBothVersionsAndAHashAndNoGlobalNetBenchIsNeeded()
    {
        // Cleared so the test checks that validHsh needs no global NetBench.
        NetBench.globalNetBench = null;
        NetBenchClient client = new NetBenchClient();
        client.devHsh = "hash";
        Assert.False(client.validHsh);
        client.serverVersionVerified = true;
        client.appVersionVerified = true;
        Assert.True(client.validHsh);
        client.devHsh = string.Empty;
        Assert.False(client.validHsh);
    }

    [Fact]
    public void ByteQuotaFreezesAboveFourMiBAndReliefClampsAtZero()
    {
        NetBenchClient client = new NetBenchClient();
        // 4,194,304 bytes is expected to be unfrozen and one byte more frozen. Relieving 1 byte
        // returns to 4,194,304 but is expected to stay frozen. Relieving 5 MiB clamps to 0 and
        // unfreezes, and negative relief leaves 0.
        client.byteQuota = 4 * 1048576;
        Assert.False(client.byteQuotaFrozen);
        client.byteQuota = 4 * 1048576 + 1;
        Assert.True(client.byteQuotaFrozen);
        client.RelieveByteQuota(1);
        Assert.Equal(4 * 1048576, client.byteQuota);
        Assert.True(client.byteQuotaFrozen);
        client.RelieveByteQuota(5 * 1048576);
        Assert.Equal(0, client.byteQuota);
        Assert.False(client.byteQuotaFrozen);
        client.RelieveByteQuota(-5);
        Assert.Equal(0, client.byteQuota);
    }

    [Fact]
    public void RemoveDropsOnlyTheLeavingClientsRelayPacketsAndPartialPdus()
    {
        Dictionary<int, NetBenchClient> clients = new Dictionary<int, NetBenchClient>();
        foreach (int id in new int[] { 1, 2 })
        {
            NetBenchClient client = new NetBenchClient();
            client.id = id;
            clients[id] = client;
        }
        // Packet(1, 2) is from client 1 and Packet(3, 1) is to it, so both are expected gone. Of
        // the pdus, only 10, being built and locked to 1, is expected gone.
        NetBenchPacket kept = Packet(2, 3);
        netBench.forcedFileRelay.AddLast(Packet(1, 2));
        netBench.forcedFileRelay.AddLast(kept);
        netBench.forcedFileRelay.AddLast(Packet(3, 1));
        AddPdu(10, true, 1);
        AddPdu(11, true, 2);
        AddPdu(12, false, 1);

        NetBenchClient.Remove(clients, 1, netBench);

        Assert.Equal(new int[] { 2 }, clients.Keys);
        Assert.Same(kept, Assert.Single(netBench.forcedFileRelay));
        Assert.Equal(new int[] { 11, 12 }, netBench.pdus.Keys);

        // A null dictionary is expected to be accepted while still deleting client 2's partial pdu
        // 11.
        NetBenchClient.Remove(null, 2, netBench);
        Assert.Equal(new int[] { 12 }, netBench.pdus.Keys);
    }

    [Fact]
    public void DeliverForcedRelayQueSendsEveryPacketAndClearsTheQueue()
    {
        NetBenchClient client = new NetBenchClient();
        client.forcedRelayQue.AddLast(Packet(1, 2));
        client.forcedRelayQue.AddLast(Packet(3, 4));

        client.DeliverForcedRelayQue();

        // Both packets are expected on channel 2, to each packet's to, in queue order.
        Assert.Equal(new int[] { 2, 4 }, NetworkTransport.sent.ConvertAll(m => m.connectionId));
        Assert.Equal(2, NetworkTransport.sent[0].channelId);
        Assert.Equal(new byte[] { 1, 2 }, NetworkTransport.sent[0].data);
        Assert.Equal(new byte[] { 3, 4 }, NetworkTransport.sent[1].data);
        Assert.Empty(client.forcedRelayQue);
    }

    [Fact]
    public void CustomIntsMapOutOfRangeIndicesToTheFirst()
    {
        NetBenchClient client = new NetBenchClient();
        for (int i = 2; i <= 8; i++)
        {
            // Fills customInt2 to customInt8 with i * 10. Indices 9 and -1 are then both expected
            // to land on customInt1, so the later value 2 wins, and index 0 reads it back.
            client.CustomIntSet(i, i * 10);
        }
        Assert.Equal(80, client.customInt8);
        Assert.Equal(30, client.CustomIntGet(3));
        client.CustomIntSet(9, 1);
        client.CustomIntSet(-1, 2);
        Assert.Equal(2, client.customInt1);
        Assert.Equal(2, client.CustomIntGet(0));
    }

    [Fact]
    public void SetIntUIDrawsTheRowAndTakesOnlyATypedNumber()
    {
        NetBenchClient client = new NetBenchClient();
        client.customInt3 = 5;
        StringWriter screen = new StringWriter();
        TextWriter console = Console.Out;
        // Captures the rows GUILayout writes. The finally block restores the console even when a
        // call throws.
        Console.SetOut(screen);
        try
        {
            GUILayout.typed.Enqueue("42");
            client.SetIntUI(3);
            // Text that is not a number is expected to leave 42. The second row shows [42] because
            // it draws the value before reading input.
            GUILayout.typed.Enqueue("forty");
            client.SetIntUI(3);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Equal(42, client.customInt3);
        Assert.Equal("customInt3: [5]" + Environment.NewLine + "customInt3: [42]" + Environment.NewLine, screen.ToString());
    }

    [Fact]
    public void CopyStatsCopiesOnlyTheCustomInts()
    {
        NetBenchClient historic = new NetBenchClient();
        for (int i = 1; i <= 8; i++)
        {
            historic.CustomIntSet(i, i);
        }
        // These are set to check that CopyStats leaves them at their defaults.
        historic.customFloat1 = 1.5f;
        historic.cachedRank = 3;
        NetBenchClient client = new NetBenchClient();

        client.CopyStats(historic);

        for (int i = 1; i <= 8; i++)
        {
            Assert.Equal(i, client.CustomIntGet(i));
        }
        Assert.Equal(0f, client.customFloat1);
        Assert.Equal(0, client.cachedRank);
    }

    [Fact]
    public void EstimatedSizeCountsCreatorIdAsUtf16AndSkipsNullPayloads()
    {
        NetBenchPersistentData pdu = new NetBenchPersistentData();
        Assert.Equal(20, pdu.EstimatedSize());
        pdu.creatorID = "ABCDEFGH";
        pdu.data0 = new byte[100];
        // The empty pdu estimates 20. The extra 116 is 100 payload bytes plus 16 for eight
        // characters at two bytes each.
        Assert.Equal(136, pdu.EstimatedSize());
    }
}
