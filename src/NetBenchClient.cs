using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents a client connected to the local NetBenchServer or to the current game. If you are creating a server authoritative game, extend this class to create one "historic" and "linked" client(s).
/// </summary>
public class NetBenchClient
{
    public bool expandedView;
    public int id;
    public string devHsh;
    public string ip;
    /// <summary>
    /// The index of the shard in game that this client is on
    /// </summary>
    public int shardChannel;
    /// <summary>
    /// The player's cached rank.
    /// </summary>
    public int cachedRank; //filled in primarily by retrieved server cache
    /// <summary>
    /// The server's primary "score" value for this player, example: This stores deaths
    /// </summary>
    public int customInt1; //for server extensions, playerPrefs, etc.
    /// <summary>
    /// The server's secondary "score" value for this player, example: This stores kills
    /// </summary>
    public int customInt2;
    public int customInt3;
    public int customInt4;
    public int customInt5;
    public int customInt6;
    public int customInt7;
    public int customInt8;
    public float customFloat1;
    public float customFloat2;
    public float customFloat3;
    public bool keepAlive = false; //used by 'prune' command. prune will not remove 'keepalived' clients

    private bool _serverVersionVerified = false;
    /// <summary>
    /// Whether or not the client has verified that it is using the same version of the NetBench API as the server.
    /// </summary>
    public bool serverVersionVerified
    {
        get { return _serverVersionVerified; }
        // VerifiedClientConnect fires only when this flag goes from false to true while
        // appVersionVerified is already true. Setting true again, or setting false, fires nothing.
        set { bool willChange = false;

            if(value != _serverVersionVerified && value && appVersionVerified){
                willChange = true;
            }

            _serverVersionVerified = value;

            if(willChange){
                if(NetBench.globalNetBench!=null){
                    NetBench.globalNetBench.VerifiedClientConnect( id );
                }
            }
        }
    }
    public string clientName;
    /// <summary>
    /// TRUE IF: Blocked by recieving clientblock packet from this client
    /// </summary>
    public bool blocked;
    public bool blockedYou;
    private bool _appVersionVerified = false;
    /// <summary>
    /// Whether or not the client has verified that it is using the same version of the app that the server requests.
    /// </summary>
    public bool appVersionVerified
    {
        get { return _appVersionVerified; }
        set
        {
            bool willChange = false;

            // This mirrors serverVersionVerified. Whichever of the two flags becomes true second
            // triggers VerifiedClientConnect. A later false-then-true toggle would trigger it
            // again.
            if (value != _appVersionVerified) { if(value){  if (serverVersionVerified) { willChange = true; } } }

            _appVersionVerified = value;
            //client verified, send all pdus
            if (willChange)
            {
                if (NetBench.globalNetBench != null)
                {
                    NetBench.globalNetBench.VerifiedClientConnect( id );
                }
            }
        }
    }

    public bool fullAuth
    {
        get
        {
            if(serverVersionVerified && appVersionVerified)
            {
                return true;
            }
            return false;
        }
    }

    public bool validHsh
    {
        get
        {
            if (fullAuth)
            {
                // Both version checks must pass and devHsh must be non-empty. A null or empty hash
                // is never valid.
                if (!(devHsh == null || devHsh==string.Empty))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Gets whether the byte quota of the player is frozen.
    /// </summary>
    public bool byteQuotaFrozen { get { return _byteQuotaFrozen; } }
    /// <summary>
    /// Gets the byte quota of the player.
    /// </summary>
    public int byteQuota { get { return _byteQuota; } set { if (value != _byteQuota) { if (value == 0) { if (_byteQuotaFrozen) { _byteQuotaFrozen = false; } } else { if (!byteQuotaFrozen) { if (value > (4 * 1048576)) { _byteQuotaFrozen = true; } } } _byteQuota = value; } } }
    private bool _byteQuotaFrozen = false;
    private int _byteQuota;

    /// <summary>
    /// ClientPartialPDUDeletion runs even when the dictionary is null or the id is absent. Partial
    /// PDU state for that id is cleared either way.
    /// </summary>
    public static void Remove(Dictionary<int,NetBenchClient> clients, int fromID, NetBench nbManager){
        if(clients!=null){
            NetBenchClient client = null;
            clients.TryGetValue(fromID, out client);

            if(client!=null){


                //delete forcedFileTransfers!
                if(nbManager!=null){
                    // Matching packets are collected first and removed afterwards. Removing from a
                    // LinkedList inside its own foreach would invalidate the enumerator and throw.
                    LinkedList<NetBenchPacket> dropped = new LinkedList<NetBenchPacket>();
                    foreach (NetBenchPacket packet in nbManager.forcedFileRelay)
                    {
                        // This drops relay packets both sent by and addressed to the leaving
                        // client.
                        if((packet.from == client.id) || (packet.to == client.id))
                        {
                            dropped.AddLast(packet);
                        }
                    }

                    foreach (NetBenchPacket packet in dropped)
                    {
                        nbManager.forcedFileRelay.Remove(packet);
                    }
                }
                
                clients.Remove( fromID );
            }
        }
        if(nbManager!=null){
            nbManager.ClientPartialPDUDeletion( fromID );
        }
    }

    LinkedList<NetBenchPacket> _forcedRelayQue;
    /// <summary>
    /// The forced relay que this client keeps, a collection of forced-file-relay packets stored to be sent to this client.
    /// </summary>
    public LinkedList<NetBenchPacket> forcedRelayQue {
        // The queue is created lazily, so callers always get a non-null list.
        get {
            if (_forcedRelayQue == null)
            {
                _forcedRelayQue = new LinkedList<NetBenchPacket>();
            }
            return _forcedRelayQue;
        }
    }

    /// <summary>
    /// Delivers forced relay traffic to this client
    /// </summary>
    public void DeliverForcedRelayQue() {
        if (forcedRelayQue.Count > 0)
        {
            foreach (NetBenchPacket packet in forcedRelayQue)
            {
                // This requires NetBench.globalNetBench to be set. Unlike the verification
                // setters, there is no null check here.
                NetBench.globalNetBench.Send(packet, NetBench.globalNetBench.m_Channel_UnreliableSequenced, packet.to);
            }
            forcedRelayQue.Clear();
        }

    }
    /// <summary>
    /// This only acts while the quota is positive. Overshoot is clamped to 0, which also clears the
    /// freeze through the setter. Example: a quota of 100 relieved by 150 becomes -50, then 0.
    /// </summary>
    internal void RelieveByteQuota(int amount)
    {
        if (byteQuota > 0)
        {
            byteQuota -= amount;
            if (byteQuota < 0)
            {
                byteQuota = 0;
            }
        }
    }

    /// <summary>
    /// Any index other than 2 through 8, including 0, 1 and negatives, maps to customInt1.
    /// </summary>
    internal int CustomIntGet (int index)
    {
        switch (index)
        {
            default:
                return customInt1;
            case 2:
                return customInt2;
            case 3:
                return customInt3;
            case 4:
                return customInt4;
            case 5:
                return customInt5;
            case 6:
                return customInt6;
            case 7:
                return customInt7;
            case 8:
                return customInt8;
        }
    }
    /// <summary>
    /// As with CustomIntGet, out-of-range indices write to customInt1.
    /// </summary>
    internal void CustomIntSet(int index, int newVal)
    {
        switch (index)
        {
            default:
                customInt1 = newVal;
                break;
            case 2:
                customInt2 = newVal;
                break;
            case 3:
                customInt3 = newVal;
                break;
            case 4:
                customInt4 = newVal;
                break;
            case 5:
                customInt5 = newVal;
                break;
            case 6:
                customInt6 = newVal;
                break;
            case 7:
                customInt7 = newVal;
                break;
            case 8:
                customInt8 = newVal;
                break;
        }
    }


    /// <summary>
    /// Use the UI inside your legacy OnGUI to set the custom int of this client.
    /// </summary>
    /// <param name="index"></param>
    internal void SetIntUI(int index) {
        GUILayout.BeginHorizontal();
        GUILayout.Label("customInt" + index + ":");
        int newVal = CustomIntGet(index);
        string typed = GUILayout.TextField(newVal.ToString(), GUILayout.MinWidth(128));

        // Text that does not parse as an int leaves the value unchanged. The setter is called only
        // when the parsed value actually differs.
        if (int.TryParse(typed, out newVal))
        {
            if (newVal != CustomIntGet(index))
            {
                CustomIntSet( index, newVal);
            }
        }
        GUILayout.EndHorizontal();
    }


    /// <summary>
    /// Copy custom int values from a historic client object. Useful for re-logging a player.
    /// </summary>
    /// <param name="historic"></param>
    internal void CopyStats(NetBenchClient historic)
    {
        // Only the eight custom ints are carried over. The custom floats, cachedRank and quota
        // state stay as they are on this client.
        customInt1 = historic.customInt1;
        customInt2 = historic.customInt2;
        customInt3 = historic.customInt3;
        customInt4 = historic.customInt4;
        customInt5 = historic.customInt5;
        customInt6 = historic.customInt6;
        customInt7 = historic.customInt7;
        customInt8 = historic.customInt8;
    }

}
