using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using LiteNetLib;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The host's ServerSenderOnline calls go through ServerGS over loopback to each ClientGS and its listener.
public class EventRelayTests : IDisposable
{
    private const long RoomId = 4242;
    private readonly Game game = Game.Start();
    private readonly ServerGS server = ServerGS.GetOrCreate();
    private readonly ClientGS host, other;
    private readonly Recorder hostCalls, otherCalls;
    private readonly IServiceGameServer sender;

    // Records every call on the listener: its name and arguments.
    public class Recorder : DispatchProxy
    {
        /// <summary>
        /// Kept in arrival order, with the arguments as the listener got them.
        /// </summary>
        public List<(string Name, object[] Args)> Calls { get; } = new();
        public IEnumerable<string> Names => Calls.Select(c => c.Name);

        /// <summary>
        /// Returns the latest call of that name, and throws if the listener never got one.
        /// </summary>
        public object[] Args(string name) => Calls.Last(c => c.Name == name).Args;

        protected override object Invoke(MethodInfo method, object[] args)
        {
            Calls.Add((method.Name, args));
            return null;
        }
    }

    // The online screens shown as the Online button shows them (without matchmaking); 3 places, so the lobby waits for
    // a third player and stays out of the room's UI; players are numbered in the order the server accepts them.
    public EventRelayTests()
    {
        game.Scene.OnlineCanvas.SetActive(true);
        // The same RoomId that each client passes to LocalConnect.
        server.SetRoomInfo(RoomId, 3);
        // host connects first, so it is player 0 and other is player 1: calls addressed to player
        // 1 reach only other.
        hostCalls = Connect(host = ClientGS.GetOrCreate());
        otherCalls = Connect(other = new GameObject("Client2").AddComponent<ClientGS>());
        sender = new ServerSenderOnline();
    }

    private Recorder Connect(ClientGS client)
    {
        IServiceGameListenerClient listener = DispatchProxy.Create<IServiceGameListenerClient, Recorder>();
        client.SetServiceGameListenerClient(listener);
        client.LocalConnect(RoomId);
        // PumpUntil gives up silently after 3 seconds, so the state is asserted again.
        PumpUntil(() => client.GSState.Value == ClientGS.GSConnectionState.Connected);
        Assert.Equal(ClientGS.GSConnectionState.Connected, client.GSState.Value);
        return (Recorder)listener;
    }

    // Frames in real time until done, 3 seconds at most: the assertions that follow tell what is missing.
    private void PumpUntil(Func<bool> done)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done() && clock.ElapsedMilliseconds < 3000)
        {
            game.Frames(1);
            // Leaves LiteNetLib's own threads time to send and receive between frames.
            Thread.Sleep(2);
        }
    }

    private bool BothReceived(string name) => hostCalls.Names.Contains(name) && otherCalls.Names.Contains(name);

    // ClientGS passes TeamSetupData and GS_StartGame on only in games without the server (ServerGS.Instance == null):
    // both clients stand for such games once the instance is cleared; the server keeps running.
    private static void ForgetServerInstance()
    {
        typeof(SingletonMB<ServerGS>).GetProperty("Instance").SetValue(null, null);
    }

    public void Dispose()
    {
        foreach (MonoBehaviour behaviour in new MonoBehaviour[] { server, host, other })
        {
            UnityEngine.Object.Destroy(behaviour.gameObject);
        }
        // Destroy takes effect only after a frame, so one runs before the managers are stopped.
        game.Frames(1);
        // ClientGS has no OnDestroy that stops its NetManager, as ServerGS's stops the server's: stopped here
        FieldInfo netClient = typeof(ClientGS).GetField("netClient", BindingFlags.NonPublic | BindingFlags.Instance);
        ((NetManager)netClient.GetValue(host)).Stop();
        ((NetManager)netClient.GetValue(other)).Stop();
    }

    [Fact]
    public void EachKindOfEventReachesEveryClientWithItsValues()
    {
        Dictionary<byte, int> scores = new() { [0] = 12, [1] = -3 };
        Dictionary<int, List<byte>> votes = new() { [4] = new List<byte> { 0, 1 }, [7] = new List<byte>() };
        PlayerMatchInfo bot = new PlayerMatchInfo { PlayerId = 1, Name = "Bot", SkinId = 5, isBot = true, InputId = 2, isReplacementBot = true };
        GameSnapshot snapshot = new GameSnapshot { TickId = 99, PlayersPositions = { [1] = new Vector3(4, 5.25f, -6) } };

        sender.DralaLioEvent_PlayerDie(3, 1);
        sender.SpawnPlayer(2, new Vector3(1.5f, 2, -3));
        sender.DralaLioEvent_ShowWinnerScreen(new byte[] { 2, 0 });
        sender.ShowVoteEvent(new[] { 4, 1, 7 });
        sender.UpdateScore(scores, UpdateScoreEventType.Remove);
        sender.UpdateVote(votes);
        sender.NextModeVote(7, "Arena", new List<PlayerMatchInfo> { bot }, 1);
        sender.SendGameState(snapshot);
        // Everything is sent before pumping, and the two calls sent last are waited for.
        PumpUntil(() => BothReceived("SendGameState") && BothReceived("NextModeVote"));

        foreach (Recorder calls in new[] { hostCalls, otherCalls })
        {
            // Values arrive with the listener's parameter types, so 3 and 1 come back as bytes.
            Assert.Equal(new object[] { (byte)3, (byte)1 }, calls.Args("DralaLioEvent_PlayerDie"));
            Assert.Equal(new object[] { (byte)2, new Vector3(1.5f, 2, -3) }, calls.Args("SpawnPlayer"));
            Assert.Equal(new object[] { new byte[] { 2, 0 } }, calls.Args("DralaLioEvent_ShowWinnerScreen"));
            Assert.Equal(new object[] { new[] { 4, 1, 7 } }, calls.Args("ShowVoteEvent"));
            Assert.Equal(new object[] { scores, UpdateScoreEventType.Remove }, calls.Args("UpdateScore"));
            Assert.Equal(new object[] { votes }, calls.Args("UpdateVote"));
            object[] next = calls.Args("NextModeVote");
            Assert.Equal(new object[] { 7, "Arena", (byte)1 }, new[] { next[0], next[1], next[3] });
            // The bot and the snapshot come back as new objects, so they are compared member by
            // member; strict also fails on extra members.
            Assert.Equivalent(new[] { bot }, next[2], strict: true);
            Assert.Equivalent(new object[] { snapshot }, calls.Args("SendGameState"), strict: true);
        }
    }

    [Fact]
    public void AddressedCallsReachOnlyTheirPlayersClient()
    {
        sender.TimeSyncResponse(0, 1000, 1016);
        sender.UpdateState(1, GameState.playing);
        GameSnapshotDelta delta = new GameSnapshotDelta { BaseTickId = 7, TickId = 9, ChangedPlayersPositions = { [0] = new Vector3(0.5f, 0, 2) } };
        sender.SendGameState(1, delta);
        sender.DralaLioEvent_ResetRound();
        // other must get its two addressed calls plus ResetRound.
        PumpUntil(() => hostCalls.Names.Contains("DralaLioEvent_ResetRound") && otherCalls.Calls.Count == 3);

        // The host's list is checked in order: nothing addressed to player 1 reached it.
        Assert.Equal(new[] { "TimeSyncResponse", "DralaLioEvent_ResetRound" }, hostCalls.Names);
        // The times arrive as uint.
        Assert.Equal(new object[] { 1000u, 1016u }, hostCalls.Args("TimeSyncResponse"));
        // Sorted, so only which calls other got is checked, not their order. The addressed
        // SendGameState arrives as SendGameStateDelta.
        Assert.Equal(new[] { "DralaLioEvent_ResetRound", "SendGameStateDelta", "UpdateState" }, otherCalls.Names.Order());
        Assert.Equal(new object[] { GameState.playing }, otherCalls.Args("UpdateState"));
        Assert.Equivalent(new object[] { delta }, otherCalls.Args("SendGameStateDelta"), strict: true);
    }

    [Fact]
    public void TeamsReachOnlyTheClientsOfGamesWithoutTheServer()
    {
        Dictionary<byte, byte> teams = new() { [0] = 1, [1] = 0, [2] = 1 };
        // While ServerGS.Instance is set, the teams are not passed on, so ResetRound, sent after
        // them, is waited for instead.
        sender.TeamSetupData(teams);
        sender.DralaLioEvent_ResetRound();
        PumpUntil(() => BothReceived("DralaLioEvent_ResetRound"));
        Assert.Equal(new[] { "DralaLioEvent_ResetRound" }, hostCalls.Names.Concat(otherCalls.Names).Distinct());

        ForgetServerInstance();
        sender.TeamSetupData(teams);
        PumpUntil(() => BothReceived("TeamSetupData"));
        Assert.Equal(new object[] { teams }, hostCalls.Args("TeamSetupData"));
        Assert.Equal(new object[] { teams }, otherCalls.Args("TeamSetupData"));
    }

    // Sample values from the parameter types; a byte is 1, so an addressed call goes to the second client.
    private static object Sample(Type type)
    {
        // Any other type must be a value type or have a public parameterless constructor.
        return type == typeof(string) ? "Arena" : type == typeof(byte) ? (byte)1 : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type);
    }

    [Fact]
    public void EveryServerCallReachesTheListenerOfEveryClientOrOfItsPlayer()
    {
        ForgetServerInstance();
        // GS_StartGame loads the match's level; this sets which one, and the last assert checks
        // it.
        MatchInfoHolder.Instance.SetMatchInfo("EventRelay_Level", LoadingSceneMode.Online, new List<PlayerMatchInfo>(), 0);
        List<string> toAll = new(), toPlayer = new();
        foreach (MethodInfo method in typeof(IServiceGameServer).GetMethods())
        {
            ParameterInfo[] parameters = method.GetParameters();
            // Every method of the interface is called, so a new one that the clients do not relay
            // leaves the wait to time out and the asserts fail.
            method.Invoke(sender, parameters.Select(p => Sample(p.ParameterType)).ToArray());
            // A first parameter named playerId marks a call for one player; Sample makes it 1, the
            // second client.
            bool addressed = parameters.Length > 0 && parameters[0].Name == "playerId";
            // ClientGS's handlers call the listener under these names; ServerIsReady (GS_StartGame) loads the level instead
            string name = method.Name == "UpdateTieBreaker" ? "UpdateIsTieBreaker" : addressed && method.Name == "SendGameState" ? "SendGameStateDelta" : method.Name;
            if (name != "ServerIsReady")
            {
                (addressed ? toPlayer : toAll).Add(name);
            }
        }
        // The wait ends once all expected calls have come; the equality asserts then catch any
        // extra ones.
        PumpUntil(() => hostCalls.Calls.Count >= toAll.Count && otherCalls.Calls.Count >= toAll.Count + toPlayer.Count);

        // Three interface methods take a playerId first; adding one changes this count.
        Assert.Equal(3, toPlayer.Count);
        Assert.Equal(toAll.Order(), hostCalls.Names.Order());
        Assert.Equal(toAll.Concat(toPlayer).Order(), otherCalls.Names.Order());
        Assert.Equal("EventRelay_Level", SceneManager.GetActiveScene().name);
    }
}
