/*
 * Provides the online helpers: a process that runs the matchmaking server program on port 5200, a
 * second game made only of LiteNetLib traffic, and a loop that runs the real game's frames in real
 * time until a condition holds. SecondGame keeps the last packet of each kind it receives in
 * public fields. Tests read those fields inside Network.Until, which calls Poll before every frame
 * so both sides make progress. Tests create the server process before SecondGame, because
 * SecondGame's constructor starts connecting to it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LiteNetLib;
using LiteNetLib.Utils;
using LinkServer;
using MMPackets;

// The matchmaking server stand-in, run as its own program on port 5200 for the time of a test.
public sealed class MatchmakingServerProcess : IDisposable
{
    private readonly Process process;

    public MatchmakingServerProcess()
    {
        // Walks up from the test binary's folder until it finds the solution file, then builds the
        // server's path from that root.
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "DralaLio.sln")))
        {
            root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
        }
        string dll = Path.Combine(root, "stubs", "MatchmakingServer", "bin", "Debug", "net10.0", "MatchmakingServer.dll");
        // Reading one line blocks until the server has written its first line of output, so the
        // test does not go on before that.
        process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\"") { RedirectStandardOutput = true });
        process.StandardOutput.ReadLine();
    }

    public void Dispose()
    {
        // Kills the server and waits for it to exit, so the next test can start its own server on
        // the same port.
        process.Kill();
        process.WaitForExit();
    }
}

// A second game, reduced to its network traffic: a plain LiteNetLib client of the matchmaking server and of the game server.
public sealed class SecondGame : INetEventListener, INatPunchListener, IDisposable
{
    /// <summary>
    /// One processor serves both connections and decodes matchmaking and game-server packets alike.
    /// </summary>
    private readonly NetPacketProcessor processor = new NetPacketProcessor();
    private readonly NetManager matchmaking;
    private readonly NetManager game;
    private long roomId;

    public CustomRoom[] Rooms = Array.Empty<CustomRoom>();
    public MM_NatPunchRequest NatPunchRequest;
    public bool BecameHost;
    public GSPackets.GS_AllPlayersConnected AllPlayersConnected;
    public GSPackets.GS_StateCharacterSelection CharacterSelection;
    public GSPackets.GS_MatchInfo MatchInfo;

    public SecondGame()
    {
        // Registering the nested types lets packets that carry rooms and player match infos be
        // written and read.
        processor.RegisterNestedType(CustomRoom.Serialize, CustomRoom.Deserialize);
        processor.RegisterNestedType<PlayerMatchInfo>(PlayerMatchInfo.Serialize, PlayerMatchInfo.Deserialize);
        processor.SubscribeReusable<MM_RoomsState, NetPeer>((packet, peer) => Rooms = packet.CustomRooms);
        // RoomJoined is subscribed only so that it is read and then dropped.
        processor.SubscribeReusable<MM_RoomJoined, NetPeer>((packet, peer) => { });
        processor.SubscribeReusable<MM_NewRoomHost, NetPeer>((packet, peer) => BecameHost = true);
        processor.SubscribeReusable<MM_NatPunchRequest, NetPeer>((packet, peer) => NatPunchRequest = packet);
        processor.SubscribeReusable<GSPackets.GS_AllPlayersConnected, NetPeer>((packet, peer) => AllPlayersConnected = packet);
        processor.SubscribeReusable<GSPackets.GS_StateCharacterSelection, NetPeer>((packet, peer) => CharacterSelection = packet);
        processor.SubscribeReusable<GSPackets.GS_MatchInfo, NetPeer>((packet, peer) => MatchInfo = packet);
        matchmaking = new NetManager(this);
        matchmaking.Start();
        NetDataWriter hello = new NetDataWriter();
        hello.Put("hello");
        matchmaking.Connect("127.0.0.1", 5200, hello);
        game = new NetManager(this) { NatPunchEnabled = true };
        game.NatPunchModule.Init(this);
        game.Start();
    }

    public void Poll()
    {
        // Matchmaking events come first, then NAT punch events, which may open the game-server
        // connection, then that connection's own events.
        matchmaking.PollEvents();
        game.NatPunchModule.PollEvents();
        game.PollEvents();
    }

    public void JoinRoom(long id)
    {
        // Sends on the first peer of the matchmaking manager, so the matchmaking connection must
        // already be made.
        matchmaking.FirstPeer.Send(processor.Write(new MM_JoinRoom { RoomID = id }), DeliveryMethod.ReliableOrdered);
    }

    // What ClientGS.Connect does: asks the matchmaking server to introduce it to the room's game server.
    public void ConnectToGameServer(long room)
    {
        roomId = room;
        // The token is the room id followed by "|false". The room id is kept because it becomes
        // the connection key once the introduction succeeds.
        game.NatPunchModule.SendNatIntroduceRequest("127.0.0.1", 5200, roomId + "|false");
    }

    public void SendToGameServer<T>(T packet) where T : class, new()
    {
        game.FirstPeer.Send(processor.Write(packet), DeliveryMethod.ReliableOrdered);
    }

    public void OnNatIntroductionSuccess(IPEndPoint targetEndPoint, NatAddressType type, string token)
    {
        // Connects only once, even if more than one introduction succeeds, with the room id as the
        // key.
        if (game.FirstPeer == null)
        {
            game.Connect(targetEndPoint, roomId.ToString());
        }
    }

    public void OnNatIntroductionRequest(IPEndPoint localEndPoint, IPEndPoint remoteEndPoint, string token)
    {
    }

    public void OnNetworkReceive(NetPeer peer, NetPacketReader reader, byte channelNumber, DeliveryMethod deliveryMethod)
    {
        // Both managers deliver packets here. Each packet goes to its subscribed handler, which
        // stores it in its field.
        processor.ReadAllPackets(reader, peer);
    }

    public void OnPeerConnected(NetPeer peer)
    {
    }

    public void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
    {
    }

    public void OnNetworkError(IPEndPoint endPoint, SocketError socketError)
    {
    }

    public void OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType messageType)
    {
    }

    public void OnNetworkLatencyUpdate(NetPeer peer, int latency)
    {
    }

    public void OnConnectionRequest(ConnectionRequest request)
    {
        // Refuses every incoming connection, because this client only connects outward.
        request.Reject();
    }

    public void Dispose()
    {
        matchmaking.Stop();
        game.Stop();
    }
}

public static class Network
{
    // Runs the game's frames in real time, polling the second game too, until the condition holds; false after the time given.
    public static bool Until(Game game, Func<bool> condition, SecondGame other = null, float seconds = 10)
    {
        // The condition is checked before any frame, so the method returns true at once if it
        // already holds. Otherwise each pass polls the second game, runs one frame and sleeps 5
        // ms, and once the wall-clock time passes the given seconds it returns false.
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds)
            {
                return false;
            }
            other?.Poll();
            game.Frames(1);
            Thread.Sleep(5);
        }
        return true;
    }

    // The main menu's Online button.
    public static void EnterOnline(Game game)
    {
        // Two steps down from Play reach Online.
        game.Press(2, "UIVertical", -1);
        game.Press(2, "UIVertical", -1);
        game.Press(2, "ButtonA");
    }

    // From the main menu: the online section, then a room for 2 players, created once the rooms list shows.
    public static bool CreateRoomOfTwo(Game game, SecondGame other)
    {
        EnterOnline(game);
        // Returns false if the rooms list does not show in time.
        if (!Until(game, () => game.Scene.RoomsManager.gameObject.activeSelf, other))
        {
            return false;
        }
        // Two Left presses and A create the room. The step is done once this game has its own
        // placeholder and the second game sees exactly one room.
        game.Press(2, "Left");
        game.Press(2, "Left");
        game.Press(2, "ButtonA");
        return Until(game, () => game.Scene.PlayerSelectionOnline.playersPlaceHolder.Count == 1 && other.Rooms.Length == 1, other);
    }
}
