/*
 * Runs the lobby server on a LiteNetLib NetManager with NAT punching, as a singleton that survives
 * scene loads. Initialize registers nested types and packet handlers, starts the manager and
 * builds the ServerMenuManager that owns the players. Update polls NAT events, then network
 * events, which run these listener callbacks and handlers on the calling main thread, and then
 * advances the lobby state. A request is accepted only while there are fewer players than
 * PlayersCount and its key equals the room id, so SetRoomInfo has to run before clients connect.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using LiteNetLib;
using LiteNetLib.Utils;
using LinkServer;
using UnityEngine;

public class ServerGS : SingletonMB<ServerGS>, INetEventListener, INatPunchListener
{
    private NetManager netServer;
    private readonly NetPacketProcessor netPacketProcessor = new NetPacketProcessor();
    private ServerMenuManager serverMenuManager;
    /// <summary>
    /// Its decimal text is the connection key, and it starts the NAT introduction token.
    /// </summary>
    private long roomId;
    /// <summary>
    /// Endpoints that completed a NAT introduction; OnConnectionRequest uses them to tell remote
    /// clients from the host's local one.
    /// </summary>
    private readonly HashSet<IPEndPoint> introducedClients = new HashSet<IPEndPoint>();

    /// <summary>
    /// Mirrors the connected peer count; its listeners fire on every connect and disconnect.
    /// </summary>
    public Property<int> Property_PlayerConnected = new(0);
    /// <summary>
    /// Capacity check for connections; it stays 0 until SetRoomInfo, so every request before that
    /// is rejected.
    /// </summary>
    public int PlayersCount { get; private set; }
    public int LocalPort => netServer.LocalPort;

    /// <summary>
    /// AddComponent on the new active object runs Awake at once, so Instance is set and the server
    /// is started before this returns.
    /// </summary>
    public static ServerGS GetOrCreate()
    {
        if (Instance != null) return Instance;
        GameObject serverInstance = new GameObject("ServerGS");
        return serverInstance.AddComponent<ServerGS>();
    }

    protected override void Initialize()
    {
        DontDestroyOnLoad(gameObject);

        // Nested types must be registered before any packet containing them is written or read.
        netPacketProcessor.RegisterNestedType<TickInputs>(TickInputs.Serialize, TickInputs.Deserialize);
        netPacketProcessor.RegisterNestedType<PlayerMatchInfo>(PlayerMatchInfo.Serialize, PlayerMatchInfo.Deserialize);
        netPacketProcessor.RegisterNestedType<GSPackets.VoteDict>(GSPackets.VoteDict.Serialize, GSPackets.VoteDict.Deserialize);
        netPacketProcessor.RegisterNestedType<GameSnapshot>(GameSnapshot.Serialize, GameSnapshot.Deserialize);
        netPacketProcessor.RegisterNestedType<GameSnapshotDelta>(GameSnapshotDelta.Serialize, GameSnapshotDelta.Deserialize);

        // SubscribeReusable reuses one packet instance per type, so handlers must not keep the
        // packet after they return.
        netPacketProcessor.SubscribeReusable<GSPackets.GS_InputsMenu, NetPeer>(GS_InputsMenu);
        netPacketProcessor.SubscribeReusable<GSPackets.GS_StartRequested, NetPeer>(GS_StartRequested);

        // With AutoRecycle the reader is returned to the pool after OnNetworkReceive, so it must
        // not be kept.
        netServer = new NetManager(this)
        {
            UpdateTime = 20,
            NatPunchEnabled = true,
            AutoRecycle = true,
        };

        netServer.NatPunchModule.Init(this);
        netServer.Start();
        // Created after Start; its constructor puts the lobby in the wait-for-players state.
        serverMenuManager = new ServerMenuManager(this, netServer);
    }

    public void Connect(string address, int port, long roomID)
    {
        roomId = roomID;
        // Token example: room 42 gives "42|true".
        netServer.NatPunchModule.SendNatIntroduceRequest(address, port, roomId + "|" + "true");
    }

    public void SetRoomInfo(long roomID, int playersCount)
    {
        roomId = roomID;
        PlayersCount = playersCount;
    }

    public void StateCharacterSelection(int[] ids, int[] skins)
    {
        GSPackets.GS_StateCharacterSelection packet = new GSPackets.GS_StateCharacterSelection()
        {
            PlayerIds = ids,
            SkinIndex = skins
        };
        // Ids and skins are sent as parallel arrays to every peer, reliably and in order.
        Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void WaitingForServerToLoadScene(string sceneName, List<PlayerMatchInfo> playersInfos, int modeId)
    {
        GSPackets.GS_MatchInfo packet = new GSPackets.GS_MatchInfo()
        {
            SceneName = sceneName,
            PlayersInfo = playersInfos.ToArray(),
            ModeId = modeId
        };
        Send(packet, DeliveryMethod.ReliableOrdered);
    }

    public void Send<T>(T packet, DeliveryMethod deliveryMethod) where T : class, new()
    {
        // Serializes once and sends the same writer to every connected peer.
        netServer.SendToAll(netPacketProcessor.Write(packet), deliveryMethod);
    }

    public void Send<T>(byte playerId, T packet, DeliveryMethod deliveryMethod) where T : class, new()
    {
        // A packet for an id with no player is silently dropped; the byte id reaches only ids
        // 0..255.
        if (serverMenuManager.Players.TryGetValue(playerId, out ServerPlayerMenu player))
        {
            player.Peer.Send(netPacketProcessor.Write(packet), deliveryMethod);
        }
    }

    void GS_InputsMenu(GSPackets.GS_InputsMenu packet, NetPeer peer)
    {
        // peer.Tag holds the ServerPlayerMenu that AddPlayer attached when the connection was
        // accepted.
        serverMenuManager.InputsMenu((ServerPlayerMenu)peer.Tag, packet.Left, packet.Right);
    }

    void GS_StartRequested(GSPackets.GS_StartRequested packet, NetPeer peer)
    {
        // A start request from any peer counts only during player selection; in every other state
        // it is ignored.
        if (serverMenuManager.LobbyState is LobbyState_PlayerSelection playerSelection)
        {
            playerSelection.StartGame();
        }
    }

    private void Update()
    {
        netServer.NatPunchModule.PollEvents();
        netServer.PollEvents();
        serverMenuManager.Update(Time.deltaTime);
    }

    private void OnDestroy()
    {
        netServer.Stop();
    }

    public void OnConnectionRequest(ConnectionRequest request)
    {
        // Example: with PlayersCount 4 and four players stored, a fifth request is rejected.
        if (serverMenuManager.Players.Count >= PlayersCount)
        {
            request.Reject();
            return;
        }

        // AcceptIfKey accepts only when the request's key matches the room id text; otherwise it
        // rejects and returns null.
        NetPeer peer = request.AcceptIfKey(roomId.ToString());
        if (peer != null)
        {
            // The host's own client connects locally, the others through the NAT introduction
            serverMenuManager.AddPlayer(peer, !introducedClients.Contains(request.RemoteEndPoint));
        }
    }

    public void OnNetworkError(IPEndPoint endPoint, SocketError socketError)
    {
        Debug.Log($"GS server network error : {socketError}");
    }

    public void OnNetworkLatencyUpdate(NetPeer peer, int latency)
    {
    }

    public void OnNetworkReceive(NetPeer peer, NetPacketReader reader, byte channelNumber, DeliveryMethod deliveryMethod)
    {
        // Hands every packet in the reader to its subscribed handler, with the sending peer.
        netPacketProcessor.ReadAllPackets(reader, peer);
    }

    public void OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType messageType)
    {
    }

    public void OnPeerConnected(NetPeer peer)
    {
        Debug.Log("GS server OnPeerConnected : " + peer.Id);
        // Counts live peers in the manager, not entries in the lobby's Players map.
        Property_PlayerConnected.Value = netServer.ConnectedPeersCount;
    }

    public void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
    {
        Debug.Log($"GS server OnPeerDisconnected - Reason: {disconnectInfo.Reason}");
        // Frees the player's id and skin for later joiners.
        serverMenuManager.RemovePlayer((ServerPlayerMenu)peer.Tag);
        Property_PlayerConnected.Value = netServer.ConnectedPeersCount;
    }

    public void OnNatIntroductionRequest(IPEndPoint localEndPoint, IPEndPoint remoteEndPoint, string token)
    {
    }

    public void OnNatIntroductionSuccess(IPEndPoint targetEndPoint, NatAddressType type, string token)
    {
        Debug.Log($"NatIntroductionSuccess Server. Client: {targetEndPoint}, type: {type}");
        // Remembered so a later connection request from this endpoint joins as a non-host.
        introducedClients.Add(targetEndPoint);
    }
}
