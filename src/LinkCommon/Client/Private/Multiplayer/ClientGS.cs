/*
 * Maintains the client side of a game-session connection over LiteNetLib, reaching the server
 * either through a NAT introduction or directly on the local machine. The component is a singleton
 * that survives scene loads and registers a serializer or handler for every server packet type.
 * Each received packet goes either to lobby and scene singletons or, for gameplay events, to the
 * IServiceGameListenerClient given through SetServiceGameListenerClient. The connection moves
 * through these steps: Initialize starts the NetManager and sets Unconnected, Connect asks for a
 * NAT introduction, OnNatIntroductionSuccess opens the connection with the room id as key, and
 * OnPeerConnected marks it Connected. Update polls network events every frame, so all handlers run
 * inside Update. Every outgoing packet goes to netClient.FirstPeer, so sending needs an
 * established connection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using LiteNetLib;
using LiteNetLib.Utils;
using LinkServer;
using GamePackets = LinkServer.GSPackets;
using MoreMountains.TopDownEngine;
using System;
using MoreMountains.Tools;

/// <summary>
/// Send contract implemented by ClientGS; the class and new() constraints match what
/// NetPacketProcessor.Write needs to serialize a packet class.
/// </summary>
public interface IClientGS
{
    /// <summary>
    /// Without an explicit delivery method, packets go reliable and ordered.
    /// </summary>
    public void Send<T>(T packet, DeliveryMethod deliveryMethod = DeliveryMethod.ReliableOrdered) where T : class, new();
}

/// <summary>
/// Implements both the network and NAT punch listener interfaces, so the same object receives
/// connection callbacks and introduction results from its own NetManager.
/// </summary>
public class ClientGS : SingletonMB<ClientGS>, INetEventListener, INatPunchListener, IClientGS
{

    /// <summary>
    /// Uninitialized until Initialize finishes, Unconnected after it and after any disconnect,
    /// NatPunchRequest once Connect sends its request, Connecting after a NAT success, and
    /// Connected in OnPeerConnected; LocalConnect sets none of the intermediate states.
    /// </summary>
    public enum GSConnectionState
    {
        Uninitialized,
        Unconnected,
        NatPunchRequest,
        Connecting,
        Connected
    }

    /// <summary>
    /// Set to PlayersSelection when the server connection opens and back to None when it drops.
    /// </summary>
    public enum RoomState
    {
        None,
        WaitingToConnect,
        PlayersSelection,
        WaitingToLoadScene,
    }


    /// <summary>
    /// Created in Initialize and null before it; every send uses its FirstPeer.
    /// </summary>
    private NetManager netClient;
    /// <summary>
    /// One processor serves both reading incoming packets and writing outgoing ones, so both
    /// directions share the same registered nested types.
    /// </summary>
    private readonly NetPacketProcessor netPacketProcessor = new NetPacketProcessor();
    /// <summary>
    /// Update polls only when this is not Uninitialized, and Connect proceeds only while it is
    /// Unconnected.
    /// </summary>
    public Property<GSConnectionState> GSState = new(GSConnectionState.Uninitialized);
    public Property<RoomState> State = new(RoomState.None);
    /// <summary>
    /// Id assigned by the server in GS_AllPlayersConnected, not the LiteNetLib peer id; it stays 0
    /// until that packet arrives.
    /// </summary>
    public int LocalPeerId { get; private set; }

    /// <summary>
    /// Round-trip figure last reported by OnNetworkLatencyUpdate.
    /// </summary>
    public int Latency { get; private set; }

    /// <summary>
    /// Counters are collected because Initialize sets EnableStatistics after starting the manager.
    /// </summary>
    public NetStatistics NetStatistics => netClient.Statistics;
    
    /// <summary>
    /// Stored by Connect and sent as the connection key in OnNatIntroductionSuccess; LocalConnect
    /// passes its id directly and does not store it here.
    /// </summary>
    long roomId;
    /// <summary>
    /// True after LocalConnect, false after Connect.
    /// </summary>
    public bool isHost;

    /// <summary>
    /// Every gameplay handler calls this with ?., so packets arriving while it is null are dropped
    /// without error.
    /// </summary>
    public IServiceGameListenerClient ServiceGameListenerClient;

    /// <summary>
    /// Returns the existing Instance, or else builds a GameObject named ClientGS and returns the
    /// newly added component.
    /// </summary>
    public static ClientGS GetOrCreate()
    {
        if (Instance != null) return Instance;
        GameObject clientInstance = new GameObject("ClientGS");
        return clientInstance.AddComponent<ClientGS>();
    }

    /// <summary>
    /// Nested types are registered before any subscription because LiteNetLib builds a packet's
    /// serializer when it is subscribed, and packets with fields of these types cannot be described
    /// until those types are known.
    /// </summary>
    protected override void Initialize()
    {
        // Keeps the connection object alive through the GotoLevel and LoadScene calls made by the
        // handlers below.
        DontDestroyOnLoad(gameObject);
        
        // Register
        netPacketProcessor.RegisterNestedType<TickInputs>(TickInputs.Serialize, TickInputs.Deserialize);
        netPacketProcessor.RegisterNestedType<PlayerMatchInfo>(PlayerMatchInfo.Serialize, PlayerMatchInfo.Deserialize);

        netPacketProcessor.RegisterNestedType<GamePackets.VoteDict>(GamePackets.VoteDict.Serialize, GamePackets.VoteDict.Deserialize);
        netPacketProcessor.RegisterNestedType<GameSnapshot>(GameSnapshot.Serialize, GameSnapshot.Deserialize);
        netPacketProcessor.RegisterNestedType<GameSnapshotDelta>(GameSnapshotDelta.Serialize, GameSnapshotDelta.Deserialize);


        // SubscribeReusable hands every handler the same packet instance for its type, so handlers
        // copy or forward fields and keep no reference to the packet after returning.
        netPacketProcessor.SubscribeReusable<GamePackets.GS_AllPlayersConnected, NetPeer>(GS_AllPlayersConnected);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_StateCharacterSelection, NetPeer>(GS_StateCharacterSelection);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_MatchInfo, NetPeer>(GS_MatchInfo);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_LoadPodiumScene, NetPeer>(GS_LoadPodiumScene);

        netPacketProcessor.SubscribeReusable<GamePackets.GS_Ball_Property_UpdateModel, NetPeer>(GS_Ball_Property_UpdateModel);

        netPacketProcessor.SubscribeReusable<GamePackets.GS_StartGame, NetPeer>(GS_StartGame);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_TeamSetupData, NetPeer>(GS_TeamSetupData);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_TimeSyncResponse, NetPeer>(GS_TimeSyncResponse);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_GameSnapshot, NetPeer>(GS_GameSnapshot);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_GameSnapshotDelta, NetPeer>(GS_GameSnapshotDelta);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_GameRoomState, NetPeer>(GS_GameRoomState);

        // PPE
        netPacketProcessor.SubscribeReusable<GamePackets.GS_TieBreaker, NetPeer>(GS_TieBreaker);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_PlayerSpawnFx, NetPeer>(GS_PlayerSpawnFx);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_SpawnPlayer, NetPeer>(GS_SpawnPlayer);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_PlayerKillEvent, NetPeer>(GS_PlayerKillEvent);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_DodgeBall_UpdateImpact, NetPeer>(GS_DodgeBall_UpdateImpact);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_SpikeBall_Retract, NetPeer>(GS_SpikeBall_Retract);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_SpawnerPlayerSpawn, NetPeer>(GS_SpawnerPlayerSpawn);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_SpawnerBallSpawn, NetPeer>(GS_SpawnerBallSpawn);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_LedPanelImpact, NetPeer>(GS_LedPanelImpact);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_KickShootEvent, NetPeer>(GS_KickShootEvent);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_InterKickEvent, NetPeer>(GS_InterKickEvent);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_PlayerGettingKickedEvent, NetPeer>(GS_PlayerGettingKickedEvent);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_ImpactEvent, NetPeer>(GS_ImpactEvent);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_WallCollisionEvent, NetPeer>(GS_WallCollisionEvent);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_BallCollisionEvent, NetPeer>(GS_BallCollisionEvent);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_InvincibleImpact, NetPeer>(GS_InvincibleImpact);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_TakeImpactEvent, NetPeer>(GS_TakeImpactEvent);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_StopGettingKickedEvent, NetPeer>(GS_StopGettingKickedEvent);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_DralaLioEvent_PlayerDie, NetPeer>(GS_DralaLioEvent_PlayerDie);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_DralaLioEvent_ScoreCalculated, NetPeer>(GS_DralaLioEvent_ScoreCalculated);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_DralaLioEvent_PlayerEndGameDisable, NetPeer>(GS_DralaLioEvent_PlayerEndGameDisable);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_DralaLioEvent_LeadingPlayer, NetPeer>(GS_DralaLioEvent_LeadingPlayer);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_DralaLioEvent_ResetRound, NetPeer>(GS_DralaLioEvent_ResetRound);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_DralaLioEvent_ShowWinnerScreen, NetPeer>(GS_DralaLioEvent_ShowWinnerScreen);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_DralaLioEvent_AddScore, NetPeer>(GS_DralaLioEvent_AddScore);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_DralaLioEvent_DisplayAddScore, NetPeer>(GS_DralaLioEvent_DisplayAddScore);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_DralaLioModifierEvent_AddModifier, NetPeer>(GS_DralaLioModifierEvent_AddModifier);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_DralaLioModifierEvent_RemoveModifier, NetPeer>(GS_DralaLioModifierEvent_RemoveModifier);

        //Other Events 
        netPacketProcessor.SubscribeReusable<GamePackets.GS_EventDataType, NetPeer>(GS_EventDataType);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_PlayerActionType, NetPeer>(GS_PlayerActionType);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_UpdateScore, NetPeer>(GS_UpdateScore);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_ShowVoteEvent, NetPeer>(GS_ShowVoteEvent);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_UpdateVote, NetPeer>(GS_UpdateVote);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_NextModeVote, NetPeer>(GS_NextModeVote);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_PlayerModifierCanvas_ModifierMessage, NetPeer>(GS_PlayerModifierCanvas_ModifierMessage);
        // The handler name differs from the packet name here: GS_ButtonController_UpdateState is
        // handled by GS_ButtonControllerState.
        netPacketProcessor.SubscribeReusable<GamePackets.GS_ButtonController_UpdateState, NetPeer>(GS_ButtonControllerState);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_TrapDoor_UpdateState, NetPeer>(GS_TrapDoor_UpdateState);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_Hole_AnimateFall, NetPeer>(GS_Hole_AnimateFall);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_Hole_GoalHighlight, NetPeer>(GS_Hole_GoalHighlight);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_Hole_BlockHole, NetPeer>(GS_Hole_BlockHole);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_Hole_ShowFlag, NetPeer>(GS_Hole_ShowFlag);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_Hole_BlinkHole, NetPeer>(GS_Hole_BlinkHole);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_TimerExploseBall_Start, NetPeer>(GS_TimerExploseBall_Start);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_TimerExploseBall_Blink, NetPeer>(GS_TimerExploseBall_Blink);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_TimerExploseBall_Explosion, NetPeer>(GS_TimerExploseBall_Explosion);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_Tile_StartFalling, NetPeer>(GS_Tile_StartFalling);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_Tile_Fell, NetPeer>(GS_Tile_Fell);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_Sumo_PlayPlayerFallFx, NetPeer>(GS_Sumo_PlayPlayerFallFx);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_HotPotato_StartNewStrikeTimer, NetPeer>(GS_HotPotato_StartNewStrikeTimer);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_HotPotato_StrikeAndDelayDeath, NetPeer>(GS_HotPotato_StrikeAndDelayDeath);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_HotPotato_HandleToClosestPlayer, NetPeer>(GS_HotPotato_HandleToClosestPlayer);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_HotPotato_AddModifier, NetPeer>(GS_HotPotato_AddModifier);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_HotPotato_RemoveModifier, NetPeer>(GS_HotPotato_RemoveModifier);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_HotPotato_ShowGhost, NetPeer>(GS_HotPotato_ShowGhost);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_HotPotato_HideGhost, NetPeer>(GS_HotPotato_HideGhost);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_LedPanel_ExtraTime, NetPeer>(GS_LedPanel_ExtraTime);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_LedPanel_GoldenGoal, NetPeer>(GS_LedPanel_GoldenGoal);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_LedPanel_RainbowBall, NetPeer>(GS_LedPanel_RainbowBall);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_ValidateTutoKick, NetPeer>(GS_ValidateTutoKick);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_ValidateTutoRoll, NetPeer>(GS_ValidateTutoRoll);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_StartTutoFight, NetPeer>(GS_StartTutoFight);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_Idol_Droped, NetPeer>(GS_Idol_Droped);
        netPacketProcessor.SubscribeReusable<GamePackets.GS_Idol_Picked_Up, NetPeer>(GS_Idol_Picked_Up);

        // UpdateTime 20 sets the library's internal update interval in milliseconds,
        // NatPunchEnabled is required for NatPunchModule to work, and AutoRecycle returns each
        // reader to the pool after OnNetworkReceive, so no handler may keep the reader.
        netClient = new NetManager(this)
        {
            UpdateTime = 20,
            NatPunchEnabled = true,
            AutoRecycle = true,
        };

        // The punch listener is registered before Start so introduction replies can be delivered
        // as soon as the socket is open.
        netClient.NatPunchModule.Init(this);
        netClient.Start();
        // This transition enables polling in Update and lets Connect accept a request.
        GSState.Value = GSConnectionState.Unconnected;
        netClient.EnableStatistics = true;
    }
    /// <summary>
    /// Requires UIOnlineManager.Instance to exist by the time Unity calls this component's Start.
    /// </summary>
    private void Start()
    {
        UIOnlineManager.Instance.Subscribe(this);
    }

    /// <summary>
    /// Only starts the process: it sends an introduction request to the NAT server and returns, and
    /// the actual connect happens in OnNatIntroductionSuccess. Calls made while punching,
    /// connecting or connected are logged and ignored.
    /// </summary>
    public void Connect(string address, int port, long roomID)
    {
        if (GSState.Value != GSConnectionState.Unconnected)
        {
            Debug.Log($"GSState : {GSState.Value}");
            return;
        }
        GSState.Value = GSConnectionState.NatPunchRequest;
        roomId = roomID;
        // The token is the room id followed by "|false"; for roomID 42 it is "42|false".
        netClient.NatPunchModule.SendNatIntroduceRequest(address, port, roomId + "|" + "false");
        isHost = false;
    }

    /// <summary>
    /// Connects straight to the loopback address on the port of the in-process ServerGS, skipping
    /// NAT and the GSState guard, with the room id string as the connection key. It requires
    /// ServerGS.Instance to exist, marks this client as host and fills the online selection UI with
    /// the multiplayer modes.
    /// </summary>
    public void LocalConnect(long roomID)
    {
        netClient.Connect("127.0.0.1", ServerGS.Instance.LocalPort, roomID.ToString());
        isHost = true;
        UIPlayerSelectionOnline.Instance.onlineHolder.Init(GameModeInventory.Instance.MultiplayerModes);
    }

    /// <summary>
    /// Method form of the LocalPeerId property for callers that need a method.
    /// </summary>
    public int GetLocalPeerId()
    {
        return LocalPeerId;
    }

    public void SetServiceGameListenerClient(IServiceGameListenerClient client)
    {
        ServiceGameListenerClient = client;
    }


    /// <summary>
    /// Places every player in the selection UI and builds a map from placeholder index to player id
    /// for the input system. The local player takes its own placeholder; each remote player takes
    /// the first remaining free one. Example: PlayerIds [3,7,9], LocalPeerId 7 and free
    /// placeholders [1,2] give 3→1, 7→own index, 9→2. SkinIndex must be at least as long as
    /// PlayerIds, and there must be at least as many free placeholders as remote players.
    /// </summary>
    void GS_AllPlayersConnected(GamePackets.GS_AllPlayersConnected packet, NetPeer peer)
    {
        int[] playersIds = packet.PlayerIds;
        LocalPeerId = packet.LocalPeerId;
        UIPlayerSelectionOnline uIPlayerSelectionOnline = UIPlayerSelectionOnline.Instance;

        List<int> placeholders = uIPlayerSelectionOnline.GetPlaceHolderIndex(true);
        Dictionary<int, int> placeHolderIdIndex = new Dictionary<int, int>();

        for (int i = 0; i < playersIds.Length; i++)
        {
            int peerId = playersIds[i];
            int skin = packet.SkinIndex[i];
            if (peerId == LocalPeerId) // add LocalPlayer player
            {
                uIPlayerSelectionOnline.AddPlayer(peerId, -1, skin, true, false);
                // Dictionary.Add throws if two players end up with the same placeholder index, so
                // each placeholder can hold only one player.
                placeHolderIdIndex.Add(uIPlayerSelectionOnline.GetMyPlaceHolderIndex(), peerId);
            }
            else // Add remote players
            {
                uIPlayerSelectionOnline.AddPlayer(peerId, placeholders[0], skin, false, false);
                placeHolderIdIndex.Add(placeholders[0], peerId);
                // Removing the used entry makes the next remote player take the following
                // placeholder.
                placeholders.RemoveAt(0);
            }
        }
        // The input mapping is pushed once after all players are placed, and skins are applied
        // only after every AddPlayer call.
        InputManagerHolder.Instance.UpdatePlayerIds(placeHolderIdIndex);
        uIPlayerSelectionOnline.ApplySkinToPlayers();
    }

    /// <summary>
    /// Applies the server's current skin choices; PlayerIds and SkinIndex are parallel arrays read
    /// at the same index.
    /// </summary>
    void GS_StateCharacterSelection(GamePackets.GS_StateCharacterSelection packet, NetPeer peer)
    {
        int[] playersIds = packet.PlayerIds;

        UIPlayerSelectionOnline uIPlayerSelectionOnline = UIPlayerSelectionOnline.Instance;


        for (int i = 0; i < playersIds.Length; i++)
        {
            int playerId = playersIds[i];
            int skinIndex = packet.SkinIndex[i];
            uIPlayerSelectionOnline.UpdatePlayer(playerId, skinIndex);
        }
    }


    /// <summary>
    /// Runs only in a process without a ServerGS instance, so a hosting process skips it. ModeId
    /// indexes MultiplayerModes directly, and the mode data and match info are stored before
    /// GotoLevel so the loaded level can read them.
    /// </summary>
    void GS_MatchInfo(GamePackets.GS_MatchInfo packet, NetPeer peer)
    {
        if (ServerGS.Instance == null)
        {
            MultiplayerModeData multiplayerModeData = GameModeInventory.Instance.MultiplayerModes[packet.ModeId];
            GameType.Instance.SetMutliplayerGameModeData(multiplayerModeData);

            // ToList copies the players into a new list, so the stored match info does not share
            // the reused packet's array.
            MatchInfoHolder.Instance.SetMatchInfo(packet.SceneName, LoadingSceneMode.Online, packet.PlayersInfo.ToList(), packet.ModeId);
            LevelManager.Instance.GotoLevel(packet.SceneName, false);
        }
    }

    /// <summary>
    /// The final order is stored before the Podium scene loads so that scene can read it; this runs
    /// on host and client alike.
    /// </summary>
    void GS_LoadPodiumScene(GamePackets.GS_LoadPodiumScene packet, NetPeer peer)
    {
        MatchInfoHolder.Instance.FinalOrder = packet.Order;
        LoadingSceneManager.LoadScene("Podium");
    }

    /// <summary>
    /// Loads the scene name saved by GS_MatchInfo, so it depends on that packet having been handled
    /// first; hosting processes skip it.
    /// </summary>
    void GS_StartGame(GamePackets.GS_StartGame packet, NetPeer peer)
    {
        if (ServerGS.Instance == null)
            LoadingSceneManager.LoadScene(MatchInfoHolder.Instance.GetMatchInfo().SceneName);
    }

    /// <summary>
    /// The inline comment's rule also holds here: only processes without a ServerGS forward team
    /// data.
    /// </summary>
    void GS_TeamSetupData(GamePackets.GS_TeamSetupData packet, NetPeer peer)
    {
        if(ServerGS.Instance == null) // No Instance == Client
            ServiceGameListenerClient?.TeamSetupData(packet.GetTeams());
    }

    /// <summary>
    /// Converts each raw modifier value to BallModifierType by a plain cast, which does not check
    /// that the value is a defined member, then forwards the list with the ball id.
    /// </summary>
    void GS_Ball_Property_UpdateModel(GamePackets.GS_Ball_Property_UpdateModel packet, NetPeer peer)
    {
        List<BallModifierType> modifier = new List<BallModifierType>();
        for (int i = 0; i < packet.Modifiers.Length; i++)
        {
            modifier.Add((BallModifierType)packet.Modifiers[i]);
        }
        ServiceGameListenerClient?.Ball_Property_UpdateModel(packet.BallId, modifier);
    }

    /// <summary>
    /// Both timestamps are passed unchanged: the client time carried back by the server and the
    /// server's own time.
    /// </summary>
    void GS_TimeSyncResponse(GamePackets.GS_TimeSyncResponse packet, NetPeer peer)
    {
        ServiceGameListenerClient?.TimeSyncResponse(packet.ClientTimeMs, packet.ServerTimeMs);
    }

    /// <summary>
    /// A full snapshot and a delta arrive as different packet types and reach the listener through
    /// different methods.
    /// </summary>
    void GS_GameSnapshot(GamePackets.GS_GameSnapshot packet, NetPeer peer)
    {
        ServiceGameListenerClient?.SendGameState(packet.GameSnapshot);
    }

    void GS_GameSnapshotDelta(GamePackets.GS_GameSnapshotDelta packet, NetPeer peer)
    {
        ServiceGameListenerClient?.SendGameStateDelta(packet.GameSnapshotDelta);
    }

    /// <summary>
    /// The raw state value is cast to GameState without range checking.
    /// </summary>
    void GS_GameRoomState(GamePackets.GS_GameRoomState packet, NetPeer peer)
    {
        ServiceGameListenerClient?.UpdateState((GameState)packet.GameState);
    }

    #region GL_PPE
    /// <summary>
    /// Like every handler in the regions below, it forwards packet fields to the listener and is
    /// skipped while no listener is set.
    /// </summary>
    void GS_TieBreaker(GamePackets.GS_TieBreaker packet, NetPeer peer)
    {
        ServiceGameListenerClient?.UpdateIsTieBreaker(packet.isTieBreaker, packet.PlayersIdsForTieBreak);
    }

    void GS_PlayerSpawnFx(GamePackets.GS_PlayerSpawnFx packet, NetPeer peer)
    {
        ServiceGameListenerClient?.PlayPlayerSpawnFx(packet.Position);
    }

    void GS_SpawnPlayer(GamePackets.GS_SpawnPlayer packet, NetPeer peer)
    { 
        ServiceGameListenerClient?.SpawnPlayer(packet.PlayerId, packet.Position);
    }

    void GS_PlayerKillEvent(GamePackets.GS_PlayerKillEvent packet, NetPeer peer)
    {
        ServiceGameListenerClient?.PlayerKillEvent(packet.BallId, packet.Position);
    }

    void GS_DodgeBall_UpdateImpact(GamePackets.GS_DodgeBall_UpdateImpact packet, NetPeer peer)
    {
        // The team arrives as a raw value and is cast to Team here.
        ServiceGameListenerClient?.DodgeBall_UpdateImpact(packet.BallId, (Team)packet.Team);
    }

    void GS_SpikeBall_Retract(GamePackets.GS_SpikeBall_Retract packet, NetPeer peer)
    {
        ServiceGameListenerClient?.SpikeBall_Retract(packet.BallId);
    }

    void GS_SpawnerPlayerSpawn(GamePackets.GS_SpawnerPlayerSpawn packet, NetPeer peer)
    {
        ServiceGameListenerClient?.SpawnerPlayerSpawn(packet.SpawnerId, packet.PlayerId);
    }

    void GS_SpawnerBallSpawn(GamePackets.GS_SpawnerBallSpawn packet, NetPeer peer)
    {
        // The ball type arrives as a raw value and is cast to PreSpawnBallType.
        ServiceGameListenerClient?.SpawnerBallSpawn(packet.SpawnerId, (PreSpawnBallType)packet.BallType, packet.OwnerId);
    }

    void GS_KickShootEvent(GamePackets.GS_KickShootEvent packet, NetPeer peer)
    {
        ServiceGameListenerClient?.KickShootEvent(packet.Position);
    }

    void GS_InterKickEvent(GamePackets.GS_InterKickEvent packet, NetPeer peer)
    {
        ServiceGameListenerClient?.InterKickEvent(packet.PlayerId, packet.Position);
    }

    void GS_PlayerGettingKickedEvent(GamePackets.GS_PlayerGettingKickedEvent packet, NetPeer peer)
    {
        ServiceGameListenerClient?.PlayerGettingKicked(packet.PlayerId);
    }

    void GS_ImpactEvent(GamePackets.GS_ImpactEvent packet, NetPeer peer)
    {
        ServiceGameListenerClient?.ImpactEvent(packet.Id, packet.IsPlayer, packet.Position, packet.Angle);
    }

    void GS_WallCollisionEvent(GamePackets.GS_WallCollisionEvent packet, NetPeer peer)
    {
        ServiceGameListenerClient?.WallCollisionEvent(packet.Id, packet.IsPlayer, packet.Force);
    }

    void GS_BallCollisionEvent(GamePackets.GS_BallCollisionEvent packet, NetPeer peer)
    {
        ServiceGameListenerClient?.BallCollisionEvent(packet.Id, packet.IsPlayer, packet.Force);
    }

    void GS_InvincibleImpact(GamePackets.GS_InvincibleImpact packet, NetPeer peer)
    {
        ServiceGameListenerClient?.InvincibleImpact(packet.Id, packet.IsPlayer);
    }

    void GS_TakeImpactEvent(GamePackets.GS_TakeImpactEvent packet, NetPeer peer)
    {
        ServiceGameListenerClient?.TakeImpactEvent(packet.Id);
    }

    void GS_StopGettingKickedEvent(GamePackets.GS_StopGettingKickedEvent packet, NetPeer peer)
    {
        ServiceGameListenerClient?.StopGettingKickedEvent(packet.Id, packet.IsPlayer);
    }

    void GS_DralaLioEvent_PlayerDie(GamePackets.GS_DralaLioEvent_PlayerDie packet, NetPeer peer)
    {
        ServiceGameListenerClient?.DralaLioEvent_PlayerDie(packet.DiedId, packet.KillerId);
    }

    void GS_DralaLioEvent_ScoreCalculated(GamePackets.GS_DralaLioEvent_ScoreCalculated packet, NetPeer peer)
    {
        ServiceGameListenerClient?.DralaLioEvent_ScoreCalculated();
    }

    void GS_DralaLioEvent_PlayerEndGameDisable(GamePackets.GS_DralaLioEvent_PlayerEndGameDisable packet, NetPeer peer)
    {
        ServiceGameListenerClient?.DralaLioEvent_PlayerEndGameDisable();
    }

    void GS_DralaLioEvent_LeadingPlayer(GamePackets.GS_DralaLioEvent_LeadingPlayer packet, NetPeer peer)
    {
        ServiceGameListenerClient?.DralaLioEvent_LeadingPlayer(packet.Id);
    }

    void GS_DralaLioEvent_ResetRound(GamePackets.GS_DralaLioEvent_ResetRound packet, NetPeer peer)
    {
        ServiceGameListenerClient?.DralaLioEvent_ResetRound();
    }

    void GS_DralaLioEvent_ShowWinnerScreen(GamePackets.GS_DralaLioEvent_ShowWinnerScreen packet, NetPeer peer)
    {
        ServiceGameListenerClient?.DralaLioEvent_ShowWinnerScreen(packet.Ids);
    }

    void GS_DralaLioEvent_AddScore(GamePackets.GS_DralaLioEvent_AddScore packet, NetPeer peer)
    {
        ServiceGameListenerClient?.DralaLioEvent_AddScore(packet.Id, packet.Score);
    }

    void GS_DralaLioEvent_DisplayAddScore(GamePackets.GS_DralaLioEvent_DisplayAddScore packet, NetPeer peer)
    {
        ServiceGameListenerClient?.DralaLioEvent_DisplayAddScore(packet.Id, packet.Score);
    }

    void GS_DralaLioModifierEvent_AddModifier(GamePackets.GS_DralaLioModifierEvent_AddModifier packet, NetPeer peer)
    {
        ServiceGameListenerClient?.DralaLioModifierEvent_AddModifier(packet.Type, packet.Id);
    }

    void GS_DralaLioModifierEvent_RemoveModifier(GamePackets.GS_DralaLioModifierEvent_RemoveModifier packet, NetPeer peer)
    {
        ServiceGameListenerClient?.DralaLioModifierEvent_RemoveModifier(packet.Type, packet.Id);
    }

    #endregion

    #region GL_PEP

    void GS_LedPanelImpact(GamePackets.GS_LedPanelImpact packet, NetPeer peer)
    {
        ServiceGameListenerClient?.LedPanelImpact(packet.Id, packet.Position);
    }

    void GS_EventDataType(GamePackets.GS_EventDataType packet, NetPeer peer)
    {
        // Raw event value cast to EventDataType before forwarding.
        ServiceGameListenerClient?.ActionEventData(packet.Id, (EventDataType)packet.EventDataType);
    }

    void GS_PlayerActionType(GamePackets.GS_PlayerActionType packet, NetPeer peer)
    {
        // Raw action value cast to PlayerActionType before forwarding.
        ServiceGameListenerClient?.PlayerActionType(packet.Id, (PlayerActionType)packet.PlayerActionType);
    }


    #endregion

    #region GL_EJE
    void GS_UpdateScore(GamePackets.GS_UpdateScore packet, NetPeer peer)
    {
        // Scores come from the packet's GetScores accessor, and the event kind is cast from its
        // raw value.
        ServiceGameListenerClient?.UpdateScore(packet.GetScores(), (UpdateScoreEventType)packet.UpdateScoreEventType);
    }

    void GS_ShowVoteEvent(GamePackets.GS_ShowVoteEvent packet, NetPeer peer)
    {
        ServiceGameListenerClient?.ShowVoteEvent(packet.ModesIds);
    }

    void GS_UpdateVote(GamePackets.GS_UpdateVote packet, NetPeer peer)
    {
        ServiceGameListenerClient?.UpdateVote(packet.VotesPerMode.ModeVotes);
    }

    void GS_NextModeVote(GamePackets.GS_NextModeVote packet, NetPeer peer)
    {
        // Players are copied with ToList before forwarding, the same as in GS_MatchInfo.
        ServiceGameListenerClient?.NextModeVote(packet.ModeId, packet.SceneName, packet.PlayersInfo.ToList(), packet.PlayerId);
    }

    void GS_PlayerModifierCanvas_ModifierMessage(GamePackets.GS_PlayerModifierCanvas_ModifierMessage packet, NetPeer peer)
    {
        ServiceGameListenerClient?.PlayerModifierCanvas_ModifierMessage(packet.Id, packet.Type, packet.Gain);
    }

    void GS_ButtonControllerState(GamePackets.GS_ButtonController_UpdateState packet, NetPeer peer)
    {
        ServiceGameListenerClient?.ButtonController_UpdateState(packet.Id, packet.Pressed);
    }

    void GS_TrapDoor_UpdateState(GamePackets.GS_TrapDoor_UpdateState packet, NetPeer peer)
    {
        ServiceGameListenerClient?.TrapDoor_UpdateState(packet.Id, packet.Closed);
    }

    void GS_Hole_AnimateFall(GamePackets.GS_Hole_AnimateFall packet, NetPeer peer)
    {
        ServiceGameListenerClient?.Hole_AnimateFall(packet.HoleId, packet.CameraEvent, packet.SoundEvent);
    }

    void GS_Hole_GoalHighlight(GamePackets.GS_Hole_GoalHighlight packet, NetPeer peer)
    {
        ServiceGameListenerClient?.Hole_GoalHighlight(packet.Id, packet.Show);
    }

    void GS_Hole_BlockHole(GamePackets.GS_Hole_BlockHole packet, NetPeer peer)
    {
        ServiceGameListenerClient?.Hole_BlockHole(packet.Id, packet.Show);
    }

    void GS_Hole_ShowFlag(GamePackets.GS_Hole_ShowFlag packet, NetPeer peer)
    {
        ServiceGameListenerClient?.Hole_ShowFlag(packet.Id, packet.Show);
    }

    void GS_Hole_BlinkHole(GamePackets.GS_Hole_BlinkHole packet, NetPeer peer)
    {
        ServiceGameListenerClient?.Hole_BlinkHole(packet.Id, packet.Count);
    }

    void GS_TimerExploseBall_Start(GamePackets.GS_TimerExploseBall_Start packet, NetPeer peer)
    {
        ServiceGameListenerClient?.TimerExploseBall_Start(packet.Id);
    }

    void GS_TimerExploseBall_Blink(GamePackets.GS_TimerExploseBall_Blink packet, NetPeer peer)
    {
        ServiceGameListenerClient?.TimerExploseBall_Blink(packet.Id);
    }

    void GS_TimerExploseBall_Explosion(GamePackets.GS_TimerExploseBall_Explosion packet, NetPeer peer)
    {
        ServiceGameListenerClient?.TimerExploseBall_Explosion(packet.Id, packet.Position);
    }

    void GS_Tile_StartFalling(GamePackets.GS_Tile_StartFalling packet, NetPeer peer)
    {
        ServiceGameListenerClient?.Tile_StartFalling(packet.TileId);
    }

    void GS_Tile_Fell(GamePackets.GS_Tile_Fell packet, NetPeer peer)
    {
        ServiceGameListenerClient?.Tile_Fell(packet.TileId);
    }

    void GS_Sumo_PlayPlayerFallFx(GamePackets.GS_Sumo_PlayPlayerFallFx packet, NetPeer peer)
    {
        ServiceGameListenerClient?.Sumo_PlayPlayerFallFx(packet.Position);
    }

    void GS_HotPotato_StartNewStrikeTimer(GamePackets.GS_HotPotato_StartNewStrikeTimer packet, NetPeer peer)
    {
        ServiceGameListenerClient?.HotPotato_StartNewStrikeTimer(packet.Delay);
    }

    void GS_HotPotato_StrikeAndDelayDeath(GamePackets.GS_HotPotato_StrikeAndDelayDeath packet, NetPeer peer)
    {
        ServiceGameListenerClient?.HotPotato_StrikeAndDelayDeath(packet.Id);
    }

    void GS_HotPotato_HandleToClosestPlayer(GamePackets.GS_HotPotato_HandleToClosestPlayer packet, NetPeer peer)
    {
        ServiceGameListenerClient?.HotPotato_HandleToClosestPlayer(packet.Position, packet.Id);
    }

    void GS_HotPotato_AddModifier(GamePackets.GS_HotPotato_AddModifier packet, NetPeer peer)
    {
        ServiceGameListenerClient?.HotPotato_AddModifier(packet.Id);
    }

    void GS_HotPotato_RemoveModifier(GamePackets.GS_HotPotato_RemoveModifier packet, NetPeer peer)
    {
        ServiceGameListenerClient?.HotPotato_RemoveModifier(packet.Id);
    }

    void GS_HotPotato_ShowGhost(GamePackets.GS_HotPotato_ShowGhost packet, NetPeer peer)
    {
        ServiceGameListenerClient?.HotPotato_ShowGhost(packet.Id);
    }

    void GS_HotPotato_HideGhost(GamePackets.GS_HotPotato_HideGhost packet, NetPeer peer)
    {
        ServiceGameListenerClient?.HotPotato_HideGhost();
    }

    void GS_LedPanel_ExtraTime(GamePackets.GS_LedPanel_ExtraTime packet, NetPeer peer)
    {
        ServiceGameListenerClient?.LedPanel_ExtraTime();
    }

    void GS_LedPanel_GoldenGoal(GamePackets.GS_LedPanel_GoldenGoal packet, NetPeer peer)
    {
        ServiceGameListenerClient?.LedPanel_GoldenGoal();
    }

    void GS_LedPanel_RainbowBall(GamePackets.GS_LedPanel_RainbowBall packet, NetPeer peer)
    {
        ServiceGameListenerClient?.LedPanel_RainbowBall();
    }

    void GS_ValidateTutoKick(GamePackets.GS_ValidateTutoKick packet, NetPeer peer)
    {
        ServiceGameListenerClient?.ValidateTutoKick(packet.Id);
    }

    void GS_ValidateTutoRoll(GamePackets.GS_ValidateTutoRoll packet, NetPeer peer)
    {
        ServiceGameListenerClient?.ValidateTutoRoll(packet.Id);
    }

    void GS_StartTutoFight(GamePackets.GS_StartTutoFight packet, NetPeer peer)
    {
        ServiceGameListenerClient?.StartTutoFight();
    }

    void GS_Idol_Droped(GamePackets.GS_Idol_Droped packet, NetPeer peer)
    {
        ServiceGameListenerClient?.Idol_Droped(packet.Id);
    }

    void GS_Idol_Picked_Up(GamePackets.GS_Idol_Picked_Up packet, NetPeer peer)
    {
        ServiceGameListenerClient?.Idol_Picked_Up(packet.Id);
    }

    #endregion
    #region SEND
    /// <summary>
    /// Packs the three menu flags into one packet and sends it reliable and ordered to the server
    /// peer, so it needs an open connection.
    /// </summary>
    public void SendMenuInputs(bool left, bool right, bool confirm)
    {
        GamePackets.GS_InputsMenu packet = new GamePackets.GS_InputsMenu()
        {
            Left = left,
            Right = right,
            Confirmation = confirm
        };
        
        netClient.FirstPeer.Send(netPacketProcessor.Write(packet), DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// Generic Send Method
    /// </summary>
    public void Send<T>(T packet, DeliveryMethod deliveryMethod = DeliveryMethod.ReliableOrdered) where T : class, new()
    {
        // Writes any registered packet type through the shared processor and sends it to the first
        // connected peer.
        netClient.FirstPeer.Send(netPacketProcessor.Write(packet), deliveryMethod);
    }

    /// <summary>
    /// The packet carries no fields; its type alone tells the server that a start was requested.
    /// </summary>
    public void SendStartRequest()
    {
        GamePackets.GS_StartRequested packet = new GamePackets.GS_StartRequested();
        netClient.FirstPeer.Send(netPacketProcessor.Write(packet), DeliveryMethod.ReliableOrdered);
    }
    #endregion

    #region Unity Methods
    /// <summary>
    /// The guard stops polling before Initialize has created netClient. NAT events are polled
    /// before connection events, so an introduction success seen this frame can start its connect
    /// before regular events are handled.
    /// </summary>
    public void Update()
    {
        if(GSState.Value != GSConnectionState.Uninitialized)
        {
            netClient.NatPunchModule.PollEvents();
            netClient.PollEvents();
        }
    }
    #endregion

    public void OnConnectionRequest(ConnectionRequest request)
    {
    }

    public void OnNetworkError(IPEndPoint endPoint, SocketError socketError)
    {
    }

    /// <summary>
    /// Keeps only the latest value and does not check which peer reported it.
    /// </summary>
    public void OnNetworkLatencyUpdate(NetPeer peer, int latency)
    {
        Latency = latency;
    }

    /// <summary>
    /// Dispatches every packet in the datagram, in order, to the handlers subscribed in Initialize.
    /// </summary>
    public void OnNetworkReceive(NetPeer peer, NetPacketReader reader, byte channelNumber, DeliveryMethod deliveryMethod)
    {
        netPacketProcessor.ReadAllPackets(reader, peer);
    }

    public void OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType messageType)
    {
    }

    /// <summary>
    /// Moves both state properties forward at the same time: the connection becomes Connected and
    /// the room goes to player selection.
    /// </summary>
    public void OnPeerConnected(NetPeer peer)
    {
        GSState.Value = GSConnectionState.Connected;
        Debug.Log("GS OnPeerConnected : " + peer.Id);
        State.Value = RoomState.PlayersSelection;
    }

    /// <summary>
    /// Both states are reset first, so a later Connect call is accepted whatever happens in the
    /// switch below.
    /// </summary>
    public void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
    {
        GSState.Value = GSConnectionState.Unconnected;
        Debug.Log($"GS OnPeerDisconnected - Reason: {disconnectInfo.Reason}");
        State.Value = RoomState.None;
        switch (disconnectInfo.Reason)
        {
            case DisconnectReason.RemoteConnectionClose:
                // The server may attach a final packet to a remote close; if any bytes are
                // present, ReadPacket parses that packet and sends it to its subscribed handler
                // before the UI is changed.
                if (disconnectInfo.AdditionalData.AvailableBytes > 0)
                {
                    netPacketProcessor.ReadPacket(disconnectInfo.AdditionalData);
                }

                // Clears the lobby players when the selection UI is present.
                if (GSState.Value != GSConnectionState.Connected && UIPlayerSelectionOnline.Instance != null)
                {
                    UIPlayerSelectionOnline.Instance.RemoveAllPlayer();
                }

                // A LevelManagerClient exists only while a level is loaded, so the main menu is
                // loaded only when leaving gameplay.
                if (LevelManagerClient.Instance != null)
                {
                    LoadingSceneManager.LoadScene("MainMenu");
                }

                break;
            // A timeout clears the lobby when the selection UI exists; because of the else, the
            // main menu is loaded only when the selection UI is absent and a level is running.
            case DisconnectReason.Timeout:
                if (UIPlayerSelectionOnline.Instance != null)
                {
                    UIPlayerSelectionOnline.Instance.RemoveAllPlayer();
                }
                else if (LevelManagerClient.Instance != null)
                {
                    LoadingSceneManager.LoadScene("MainMenu");
                }
                break;
            // Any other reason loads the main menu only if a level is running and leaves the lobby
            // UI unchanged.
            default:
                if (LevelManagerClient.Instance != null)
                {
                    LoadingSceneManager.LoadScene("MainMenu");
                }

                break;
        }
    }

    /// <summary>
    /// Only logs the endpoints; the client acts on the success callback.
    /// </summary>
    public void OnNatIntroductionRequest(IPEndPoint localEndPoint, IPEndPoint remoteEndPoint, string token)
    {
        Debug.Log($"SendNatIntroduceRequest local : {localEndPoint}, remote : {remoteEndPoint}");
    }

    /// <summary>
    /// Success can be reported for more than one address of the same peer, so the guard lets only
    /// the first report open a connection and later reports are ignored once the state is
    /// Connecting or Connected.
    /// </summary>
    public void OnNatIntroductionSuccess(IPEndPoint targetEndPoint, NatAddressType type, string token)
    {
        if (GSState.Value == GSConnectionState.Connecting || GSState.Value == GSConnectionState.Connected)
        {
            return;
        }

        // The room id stored by Connect becomes the connection key; for roomId 42 the key is "42".
        NetPeer netPeer = netClient.Connect(targetEndPoint, roomId.ToString());
        Debug.Log($"NatIntroductionSuccess Client. Connecting to Server: {targetEndPoint}, type: {type}, connection created: {netPeer != null}");
        // The state becomes Connecting even if Connect returned null, and that outcome shows only
        // in the log line above.
        GSState.Value = GSConnectionState.Connecting;
    }
}
