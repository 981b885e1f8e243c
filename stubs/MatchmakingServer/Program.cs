// Stand-in for the game's matchmaking server (MMHost), written from the client's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LiteNetLib;
using LiteNetLib.Utils;
using MMPackets;

public class Program : INetEventListener, INatPunchListener
{
    private const int Port = 5200;
    private const int SkinsCount = 8;
    private const int FreeSlot = int.MinValue;

    private readonly NetPacketProcessor netPacketProcessor = new();
    private readonly Dictionary<int, NetPeer> peers = new();
    private readonly List<CustomRoom> rooms = new();
    private readonly Dictionary<long, (IPEndPoint local, IPEndPoint remote)> gameServers = new();
    private readonly Dictionary<long, Dictionary<IPEndPoint, IPEndPoint>> waitingClients = new();
    private NetManager netManager;
    private long nextRoomId = 1;

    public static int Main()
    {
        return new Program().Run();
    }

    private int Run()
    {
        netPacketProcessor.RegisterNestedType(CustomRoom.Serialize, CustomRoom.Deserialize);
        netPacketProcessor.SubscribeReusable<MM_CreateRoom, NetPeer>(CreateRoom);
        netPacketProcessor.SubscribeReusable<MM_JoinRoom, NetPeer>(JoinRoom);
        netPacketProcessor.SubscribeReusable<MM_QuitRoom, NetPeer>((packet, peer) => LeaveRoom(peer, true));
        netPacketProcessor.SubscribeReusable<MM_StartRoom, NetPeer>(StartRoom);
        netPacketProcessor.SubscribeReusable<MM_RoomReady, NetPeer>((packet, peer) =>
            Console.WriteLine($"Room {packet.RoomId} ready on port {packet.Port} (peer {peer.Id})"));
        netPacketProcessor.SubscribeReusable<MM_RoomStarted, NetPeer>((packet, peer) =>
            Console.WriteLine($"Room of peer {peer.Id} started"));

        netManager = new NetManager(this) { NatPunchEnabled = true, UpdateTime = 15 };
        netManager.NatPunchModule.Init(this);
        if (!netManager.Start(Port))
        {
            Console.WriteLine($"Cannot listen on port {Port}");
            return 1;
        }
        Console.WriteLine($"Matchmaking server listening on port {Port}");

        while (true)
        {
            netManager.PollEvents();
            netManager.NatPunchModule.PollEvents();
            Thread.Sleep(15);
        }
    }

    private void CreateRoom(MM_CreateRoom packet, NetPeer peer)
    {
        if (packet.PlayersCount == 0 || RoomOf(peer.Id) != null)
        {
            Console.WriteLine($"Room creation by peer {peer.Id} ignored");
            return;
        }

        CustomRoom room = new CustomRoom
        {
            RoomID = nextRoomId++,
            Slots = new int[packet.PlayersCount],
            currentRoomHost = peer.Id
        };
        Array.Fill(room.Slots, FreeSlot);
        rooms.Add(room);
        Console.WriteLine($"Room {room.RoomID} created by peer {peer.Id} for {packet.PlayersCount} players");
        EnterRoom(room, peer, true);
    }

    private void JoinRoom(MM_JoinRoom packet, NetPeer peer)
    {
        CustomRoom room = rooms.Find(r => r.RoomID == packet.RoomID);
        if (room == null || !room.Slots.Contains(FreeSlot) || RoomOf(peer.Id) != null)
        {
            Console.WriteLine($"Peer {peer.Id} cannot join room {packet.RoomID}");
            return;
        }
        EnterRoom(room, peer, false);
    }

    private void EnterRoom(CustomRoom room, NetPeer peer, bool isHost)
    {
        room.Slots[Array.IndexOf(room.Slots, FreeSlot)] = peer.Id;
        Dictionary<int, int> skins = room.GetSkinIndex();
        int skin = Enumerable.Range(0, SkinsCount).First(s => !skins.ContainsValue(s));
        skins[peer.Id] = skin;
        Console.WriteLine($"Peer {peer.Id} joined room {room.RoomID} with skin {skin}{(isHost ? " as host" : "")}");

        Send(peer, new MM_RoomJoined { peerId = peer.Id, CustomRoom = room, isHost = isHost });
        SendRoomsState();
    }

    private void LeaveRoom(NetPeer peer, bool answer)
    {
        CustomRoom room = RoomOf(peer.Id);
        if (room == null)
        {
            return;
        }

        room.Slots[Array.IndexOf(room.Slots, peer.Id)] = FreeSlot;
        room.GetSkinIndex().Remove(peer.Id);
        Console.WriteLine($"Peer {peer.Id} quit room {room.RoomID}");
        if (answer)
        {
            Send(peer, new MM_RoomQuitted());
        }

        int[] members = Members(room);
        if (members.Length == 0)
        {
            rooms.Remove(room);
            Console.WriteLine($"Room {room.RoomID} dropped");
        }
        else if (room.currentRoomHost == peer.Id)
        {
            room.currentRoomHost = members[0];
            Console.WriteLine($"Peer {members[0]} is the new host of room {room.RoomID}");
            Send(peers[members[0]], new MM_NewRoomHost());
        }
        SendRoomsState();
    }

    private void StartRoom(MM_StartRoom packet, NetPeer peer)
    {
        CustomRoom room = rooms.Find(r => r.RoomID == packet.RoomID);
        if (room == null || room.currentRoomHost != peer.Id)
        {
            Console.WriteLine($"Start of room {packet.RoomID} by peer {peer.Id} ignored");
            return;
        }

        int[] members = Members(room);
        Console.WriteLine($"Room {room.RoomID} started by peer {peer.Id} with {members.Length} players");
        foreach (int id in members)
        {
            Send(peers[id], new MM_NatPunchRequest
            {
                IsServer = id == room.currentRoomHost,
                RoomID = room.RoomID,
                PlayersCount = members.Length
            });
        }
    }

    private CustomRoom RoomOf(int peerId)
    {
        return rooms.Find(r => r.Slots.Contains(peerId));
    }

    private static int[] Members(CustomRoom room)
    {
        return room.Slots.Where(id => id != FreeSlot).ToArray();
    }

    private void Send<T>(NetPeer peer, T packet) where T : class, new()
    {
        NetDataWriter writer = new();
        netPacketProcessor.Write(writer, packet);
        peer.Send(writer, DeliveryMethod.ReliableOrdered);
    }

    private void SendRoomsState()
    {
        foreach (NetPeer peer in peers.Values)
        {
            Send(peer, new MM_RoomsState { CustomRooms = rooms.ToArray() });
        }
    }

    public void OnConnectionRequest(ConnectionRequest request)
    {
        request.Accept();
    }

    public void OnPeerConnected(NetPeer peer)
    {
        peers[peer.Id] = peer;
        Console.WriteLine($"Peer {peer.Id} connected from {peer}");
        Send(peer, new MM_RoomsState { CustomRooms = rooms.ToArray() });
    }

    public void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
    {
        peers.Remove(peer.Id);
        Console.WriteLine($"Peer {peer.Id} disconnected ({disconnectInfo.Reason})");
        LeaveRoom(peer, false);
    }

    public void OnNetworkReceive(NetPeer peer, NetPacketReader reader, byte channelNumber, DeliveryMethod deliveryMethod)
    {
        try
        {
            netPacketProcessor.ReadAllPackets(reader, peer);
        }
        catch (ParseException e)
        {
            Console.WriteLine($"Unknown packet from peer {peer.Id}: {e.Message}");
        }
    }

    public void OnNatIntroductionRequest(IPEndPoint localEndPoint, IPEndPoint remoteEndPoint, string token)
    {
        string[] parts = token.Split('|');
        if (parts.Length != 2 || !long.TryParse(parts[0], out long roomId))
        {
            Console.WriteLine($"NAT introduction request from {remoteEndPoint} with a bad token: {token}");
            return;
        }

        bool isServer = parts[1] == "true";
        Console.WriteLine($"NAT introduction request from the {(isServer ? "game server" : "client")} of room {roomId}: local {localEndPoint}, remote {remoteEndPoint}");
        if (isServer)
        {
            gameServers[roomId] = (localEndPoint, remoteEndPoint);
        }
        else
        {
            if (!waitingClients.TryGetValue(roomId, out Dictionary<IPEndPoint, IPEndPoint> clients))
            {
                waitingClients[roomId] = clients = new Dictionary<IPEndPoint, IPEndPoint>();
            }
            clients[remoteEndPoint] = localEndPoint;
        }

        if (!gameServers.TryGetValue(roomId, out var server) || !waitingClients.Remove(roomId, out var waiting))
        {
            return;
        }
        foreach ((IPEndPoint remote, IPEndPoint local) in waiting)
        {
            Console.WriteLine($"NAT introduction of room {roomId}: game server {server.remote} and client {remote}");
            netManager.NatPunchModule.NatIntroduce(server.local, server.remote, local, remote, roomId + "|false");
        }
    }

    public void OnNatIntroductionSuccess(IPEndPoint targetEndPoint, NatAddressType type, string token)
    {
    }

    public void OnNetworkError(IPEndPoint endPoint, SocketError socketError)
    {
        Console.WriteLine($"Network error {socketError} with {endPoint}");
    }

    public void OnNetworkLatencyUpdate(NetPeer peer, int latency)
    {
    }

    public void OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType messageType)
    {
    }
}
