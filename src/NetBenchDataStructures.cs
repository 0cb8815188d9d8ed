using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Used to store a single double value for compressing it
/// </summary>
[System.Serializable]
public struct DoubleUint
{
    public DoubleUint(uint ua, uint ub)
    {
        a = ua;
        b = ub;
    }
    public uint a;
    public uint b;

}

/// <summary>
/// Used to store all session data for seamless server shutdown and startup.
/// </summary>
[System.Serializable]
public class SessionInfo
{
    /// <summary>
    /// Server info, such as password, port, IP...
    /// </summary>
    public NetBenchServerInfo serverInfo;
    /// <summary>
    /// All persetnent pdu data on the server
    /// </summary>
    public NetBenchPersistentData[] pduInfo;
    /// <summary>
    /// All settable flags on the server
    /// </summary>
    public SavedServerFlag[] flags;
    /// <summary>
    /// All settable variables on the server
    /// </summary>
    public SavedServerVariable[] vars;
    /// <summary>
    /// All banned clients on the server
    /// </summary>
    public ClientRecord[] banned;
    /// <summary>
    /// All historic clients on the server. Historic clients are ones that have connected in the past. Useful for client backups (example: time out)
    /// </summary>
    public ClientRecord[] historic;
}

/// <summary>
/// Saved server flag used for SessionInfo
/// </summary>
[System.Serializable]
public struct SavedServerFlag
{
    public SavedServerFlag(string n, bool val)
    {
        name = n;
        value = val;
    }
    public string name;
    public bool value;
}

/// <summary>
/// Saved server variable used for SessionInfo
/// </summary>
[System.Serializable]
public struct SavedServerVariable
{
    public SavedServerVariable(string n, int val)
    {
        name = n;
        value = val;
    }
    public string name;
    public int value;
}

/// <summary>
/// Stores all persistent pdu data on the server
/// </summary>
[System.Serializable]
public class NetBenchPersistentData
{
    public int id;
    public int destinedId;
    public byte[] data0;
    public byte[] data1;
    public byte[] data2;
    /// <summary>
    /// Fields marked NonSerialized are not stored in SessionInfo. After a restore they hold default
    /// values, so they must be rebuilt at runtime.
    /// </summary>
    [System.NonSerialized]
    public NetBench.PDUCollection collection;
    /// <summary>
    /// The collection itself is not serialized, so this saved flag is the only record that one
    /// existed.
    /// </summary>
    public bool hasCollection;
    public int shardChannel;
    public string creatorID = null; // Stores playfab ID, so players can be unowned by committing DC
    public bool localToShard = false; // if false it will global destroy it like normal
    [System.NonSerialized]
    public int lockedToID;
    [System.NonSerialized]
    public uint buildProgress;
    [System.NonSerialized]
    public bool beingBuilt;
    [System.NonSerialized]
    internal bool streamStop;
    public float life = -1;
    /// <summary>
    /// -1 if owner has not been set
    /// </summary>
    public int owner = -1;
    [System.NonSerialized]
    public Dictionary<int, NetBench.PendingIndexedByte[]> pendingStreams = new Dictionary<int, NetBench.PendingIndexedByte[]>();

    [System.NonSerialized]
    internal bool garbage;

    /// <summary>
    /// Rough byte count: creatorID as UTF-16 (two bytes per char), plus a fixed 20, plus the length
    /// of each non-null payload. Example: an 8-char creatorID and a 100-byte data0, with data1 and
    /// data2 null, gives 16 + 20 + 100 = 136.
    /// </summary>
    public int EstimatedSize(){
        int size = 0;

            // A null creatorID adds nothing. An empty one also adds 0 bytes.
            if (creatorID != null)
            {
                size += System.Text.Encoding.Unicode.GetByteCount( creatorID);
            }

        int add;

        add = 20; //Probability var estimated size
        size += add;

        // Null payload arrays count as zero length, so the method never throws on unset data.
        if (data0 != null)
        {
            add = data0.Length;
        }
        else
        {
            add = 0;
        }
        size += add;

        if (data1 != null)
        {
            add = data1.Length;
        }
        else
        {
            add = 0; 
        }

        size += add;

        if (data2 != null)
        {
            add = data2.Length;
        }
        else
        {
            add = 0;
        }

        size += add;
        return size;
    }
}

/// <summary>
/// Stores server connection information such as port, password and IP
/// </summary>
[System.Serializable]
public class NetBenchServerInfo
{
    public string ip;
    public int port;
    public string sessionName;
    public string password;
    public string adminPassword;
}

/// <summary>
/// A packet sent from one client to another, such as a forced-file-relay packet
/// </summary>
public class NetBenchPacket
{
    public int from;
    public int to;
    public byte[] data;
}

/// <summary>
/// A banned or historic client, saved in SessionInfo
/// </summary>
[System.Serializable]
public class ClientRecord
{
}
