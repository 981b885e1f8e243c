/*
 * Runs the client side of a matchmaking connection over LiteNetLib. Start registers the packet
 * handlers and builds the NetManager, StartClient starts it, and StartMatchmaking connects to the
 * matchmaker with a string payload. The request methods write room packets through the shared
 * NetPacketProcessor and send them reliably to the first peer. Incoming data flows from Update's
 * PollEvents into OnNetworkReceive, which dispatches to the MM_ handlers. MatchmakeState tracks
 * the connection lifecycle and gates both polling and new connection attempts, so StartClient must
 * run before StartMatchmaking. A NAT punch request hands the room off to ServerGS and ClientGS.
 */
using System;
using System.Net;
using System.Net.Sockets;
using DG.Tweening;
using LiteNetLib;
using LiteNetLib.Utils;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class ClientMM : SingletonMB<ClientMM>, INetEventListener
{
    public enum MMConnectionState
    {
        Uninitialized,
        Unconnected,
        Connecting,
        Connected,
        GameStarted
    }

    [SerializeField] private bool localServer;

    public int NetPeerId { get; private set; }
    /// <summary>
    /// Shared by the request methods for writing and by OnNetworkReceive for reading, so its
    /// registrations in Start must happen before any packet is handled.
    /// </summary>
    internal readonly NetPacketProcessor netPacketProcessor = new();

    /// <summary>
    /// Starts Uninitialized, so Update does not poll the NetManager until StartClient moves the
    /// state to Unconnected.
    /// </summary>
    public Property<MMConnectionState> MatchmakeState = new(MMConnectionState.Uninitialized);

    internal NetManager netClient;
    public Property<bool> PlayerInRoom = new();

    public Property<CustomRoom[]> RoomsState = new();
    public CustomRoom currentRoom;

    public bool IsRoomHost { get; set; }

    private const string MM_IP = "203.0.113.10";
    private const int MM_PORT = 5200;

    private void Start()
    {
        // CustomRoom is registered before the subscriptions so the packet types that carry
        // CustomRoom values, such as MM_RoomJoined and MM_RoomsState, can be serialized when they
        // are subscribed.
        netPacketProcessor.RegisterNestedType(CustomRoom.Serialize, CustomRoom.Deserialize);
        netPacketProcessor.SubscribeReusable<MMPackets.MM_RoomJoined, NetPeer>(MM_RoomJoined);
        netPacketProcessor.SubscribeReusable<MMPackets.MM_RoomQuitted, NetPeer>(MM_RoomQuitted);
        netPacketProcessor.SubscribeReusable<MMPackets.MM_NewRoomHost, NetPeer>(MM_NewRoomHost);
        netPacketProcessor.SubscribeReusable<MMPackets.MM_RoomsState, NetPeer>(MM_RoomsState);
        netPacketProcessor.SubscribeReusable<MMPackets.MM_NatPunchRequest, NetPeer>(MM_NatPunchRequest);
        netPacketProcessor.SubscribeReusable<MMPackets.MM_GSInfo, NetPeer>(MM_GSInfo);

        // Passing this as the listener routes every network event back through the
        // INetEventListener methods below; UpdateTime is LiteNetLib's internal update interval in
        // milliseconds.
        netClient = new NetManager(this) { UpdateTime = 20 }; // MM uses 20 ms
    }

    public void StartClient()
    {
        // Guarding on IsRunning lets StartClient be called again after a disconnect without
        // restarting the socket.
        if (!netClient.IsRunning)
        {
            netClient.Start();
        }

        MatchmakeState.Value = MMConnectionState.Unconnected;
    }

    public void StopClient()
    {
        // The state is reset first so that Update stops polling, and the null-conditional covers
        // OnDisable running before Start has created netClient.
        MatchmakeState.Value = MMConnectionState.Uninitialized;
        netClient?.Stop();
    }


    // ------------------ Client connection and interface (Room)
    public void StartMatchmaking()
    {
        // Allows one connection attempt at a time: the state must be Unconnected, which
        // StartClient or a disconnect sets, so calls made while Connecting, Connected, GameStarted
        // or Uninitialized are ignored.
        if (MatchmakeState.Value != MMConnectionState.Unconnected)
        {
            return;
        }

        MatchmakeState.Value = MMConnectionState.Connecting;
        NetDataWriter networkpackage = new();
        // The written string is sent as the connection request's data; localServer only switches
        // the host to loopback, and the port stays the same.
        networkpackage.Put("hello");
        netClient.Connect(localServer ? "127.0.0.1" : MM_IP, MM_PORT, networkpackage);
    }

    public void StopMatchmaking()
    {
        netClient.DisconnectAll();
    }

    public void CreateRoom(byte playerCount)
    {
        MMPackets.MM_CreateRoom createRoomReq = new()
        {
            PlayersCount = playerCount
        };
        // FirstPeer is the matchmaker connection opened by StartMatchmaking, and every request
        // method below sends through it.
        netClient.FirstPeer.Send(netPacketProcessor.Write(createRoomReq), DeliveryMethod.ReliableOrdered);
    }

    public void JoinRoom(long roomId)
    {
        Debug.Log("JoinRoom");
        MMPackets.MM_JoinRoom joinRoomReq = new() { RoomID = roomId };
        netClient.FirstPeer.Send(netPacketProcessor.Write(joinRoomReq), DeliveryMethod.ReliableOrdered);
    }

    public void QuitRoom()
    {
        Debug.Log("QuitRoom");
        MMPackets.MM_QuitRoom quitRoomReq = new();
        netClient.FirstPeer.Send(netPacketProcessor.Write(quitRoomReq), DeliveryMethod.ReliableOrdered);
    }

    public void StartRoom()
    {
        // With no room stored by MM_RoomJoined there is no RoomID to send, so the request is
        // skipped.
        if (currentRoom == null) return;
        MMPackets.MM_StartRoom startRoomReq = new() { RoomID = currentRoom.RoomID };
        Debug.Log("StartRoom " + currentRoom.RoomID);
        netClient.FirstPeer.Send(netPacketProcessor.Write(startRoomReq), DeliveryMethod.ReliableOrdered);
    }

    public void RoomStarted()
    {
        MMPackets.MM_RoomStarted roomStartedReq = new();
        netClient.FirstPeer.Send(netPacketProcessor.Write(roomStartedReq), DeliveryMethod.ReliableOrdered);
    }

    public void RoomIsReady(long roomId, int port)
    {
        MMPackets.MM_RoomReady roomReadyReq = new()
        {
            RoomId = roomId,
            Port = port
        };
        netClient.FirstPeer.Send(netPacketProcessor.Write(roomReadyReq), DeliveryMethod.ReliableOrdered);
    }


    private void MM_RoomJoined(MMPackets.MM_RoomJoined packet, NetPeer peer)
    {
        Debug.Log("MM_RoomJoined " + packet.CustomRoom.RoomID);
        // The room, the peer id and the host flag are stored before the UI calls because
        // SetAlreadyJoinedPlayersPlaceHolder reads the new NetPeerId; PlayerInRoom is set last so
        // its listeners already see the room.
        SetCurrentRoom(packet.CustomRoom);
        NetPeerId = packet.peerId;
        IsRoomHost = packet.isHost;
        Debug.Log("room joined packet : " + packet.isHost);


        SingletonMB<UIPlayerSelectionOnline>.Instance.SetWaitingForPlayers();
        SingletonMB<UIPlayerSelectionOnline>.Instance.SetAlreadyJoinedPlayersPlaceHolder(NetPeerId, packet.CustomRoom);

        SingletonMB<UIOnlineManager>.Instance.OnlinePlayerSelection();

        PlayerInRoom.Value = true;
    }

    private void MM_NewRoomHost(MMPackets.MM_NewRoomHost packet, NetPeer peer)
    {
        Debug.Log("MM_NewRoomHost");
        // Marks this client as host and shows roomStartRequest, the UI element that lets the new
        // host start the room.
        IsRoomHost = true;

        SingletonMB<UIPlayerSelectionOnline>.Instance.roomStartRequest.gameObject.SetActive(true);
    }

    private void MM_RoomQuitted(MMPackets.MM_RoomQuitted packet, NetPeer peer)
    {
        Debug.Log("MM_RoomQuitted");
        PlayerInRoom.Value = false;
        IsRoomHost = false;
    }

    private void MM_RoomsState(MMPackets.MM_RoomsState packet, NetPeer peer)
    {
        Debug.Log("MM_RoomsState : " + packet.CustomRooms.Length);
        // Replaces the whole room list with the array as received, which notifies RoomsState
        // listeners.
        RoomsState.Value = packet.CustomRooms;
    }

    private void MM_NatPunchRequest(MMPackets.MM_NatPunchRequest packet, NetPeer peer)
    {
        Debug.Log("MM_NatPunchRequest : " + packet.RoomID);
        // IsServer selects this client's role. The host starts a ServerGS connection to the
        // matchmaker address for the room, then connects its own ClientGS locally. Every other
        // player connects its ClientGS to the same address and room id.
        if (packet.IsServer)
        {
            SingletonMB<UIPlayerSelectionOnline>.Instance.SetPlayerSelection();
            ServerGS.GetOrCreate().Connect(localServer ? "127.0.0.1" : MM_IP, MM_PORT, packet.RoomID);
            SingletonMB<ServerGS>.Instance.SetRoomInfo(packet.RoomID, packet.PlayersCount);
            ClientGS client = ClientGS.GetOrCreate();
            SingletonMB<ClientGSHolder>.Instance.clientGS = client;
            client.LocalConnect(packet.RoomID);
        }
        else
        {
            SingletonMB<UIPlayerSelectionOnline>.Instance.SetPlayerSelection();
            ClientGS client = ClientGS.GetOrCreate();
            SingletonMB<ClientGSHolder>.Instance.clientGS = client;
            client.Connect(localServer ? "127.0.0.1" : MM_IP, MM_PORT, packet.RoomID);
        }
    }

    private void MM_GSInfo(MMPackets.MM_GSInfo packet, NetPeer peer)
    {
        // Only logs the port; nothing else here reads this packet.
        Debug.Log("MM_GSInfo : " + packet.Port);
    }

    #region INetEventListener,callbacks

    private void Update()
    {
        // Polling only after StartClient avoids calling PollEvents on a NetManager that was never
        // started; the listener callbacks below run here on the Unity main thread.
        if (MatchmakeState.Value != MMConnectionState.Uninitialized)
        {
            netClient.PollEvents();
        }
    }

    public void SetCurrentRoom(CustomRoom room)
    {
        currentRoom = room;
    }

    public void OnConnectionRequest(ConnectionRequest request)
    { }

    public void OnNetworkError(IPEndPoint endPoint, SocketError socketError)
    { }

    public void OnNetworkLatencyUpdate(NetPeer peer, int latency)
    { }

    public void OnNetworkReceive(NetPeer peer, NetPacketReader reader, byte channelNumber, DeliveryMethod deliveryMethod)
    {
        // Dispatches every packet in the message to its subscribed MM_ handler, along with the
        // sending peer.
        netPacketProcessor.ReadAllPackets(reader, peer);
    }

    public void OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, NetPacketReader reader,
        UnconnectedMessageType messageType)
    { }

    public void OnPeerConnected(NetPeer peer)
    {
        MatchmakeState.Value = MMConnectionState.Connected;
        PlayerInRoom.Value = false;
        // Int32.MinValue means no peer id has been assigned yet; MM_RoomJoined sets the real one.
        NetPeerId = Int32.MinValue;
        Debug.Log($"GCMatchmaker OnPeerConnected : {peer.Id}");
    }

    public void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
    {
        PlayerInRoom.Value = false;
        NetPeerId = Int32.MinValue;
        Debug.Log(
            $"{gameObject.name} GCMatchmaker OnPeerDisconnected - Reason: {disconnectInfo.Reason.ToString()}");

        // A remote close carrying an int payload of 1 means the game started, which sets
        // GameStarted. Any other int payload, such as 0, returns and leaves the state unchanged.
        // Every other case falls back to Unconnected, so StartMatchmaking can run again.
        switch (disconnectInfo.Reason)
        {
            case DisconnectReason.RemoteConnectionClose:
                if (disconnectInfo.AdditionalData.AvailableBytes > 0)
                {
                    //custom client disconnect
                    if (disconnectInfo.AdditionalData.TryGetInt(out var gameStarted))
                    {
                        if (gameStarted == 1)
                        {
                            MatchmakeState.Value = MMConnectionState.GameStarted;
                        }

                        return;
                    }
                }

                MatchmakeState.Value = MMConnectionState.Unconnected;
                return;
            case DisconnectReason.ConnectionFailed:
            case DisconnectReason.HostUnreachable:
            case DisconnectReason.NetworkUnreachable:
            case DisconnectReason.DisconnectPeerCalled:
            case DisconnectReason.InvalidProtocol:
            default:
                MatchmakeState.Value = MMConnectionState.Unconnected;
                return;
        }
    }

    private void OnDisable()
    {
        StopClient();
    }

    #endregion
}
