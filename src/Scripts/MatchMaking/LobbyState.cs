/*
 * Drives a server lobby as a chain of state objects stored in ServerMenuManager.LobbyState, each
 * built from the lobby and advanced through Update(deltaTime). The waiting state listens for
 * ServerGS player connections. Once the connected peer count reaches PlayersCount, it notifies the
 * lobby, unsubscribes and switches to player selection. Player selection rebroadcasts skins
 * whenever a player changes, until StartGame swaps in the start state. The start state's
 * constructor resolves the chosen mode, records match info, loads the scene and tells ServerGS to
 * wait for it.
 */
using System.Collections.Generic;
using System.Linq;
using LiteNetLib;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public abstract class LobbyStateBase
{
    protected ServerMenuManager lobby;
    
    public LobbyStateBase(ServerMenuManager lobby)
    {
        this.lobby = lobby;
    }
    
    public virtual void Update(float deltaTime)
    {
        
    }
}

public class LobbyState_WaitForPlayersToConnect : LobbyStateBase
{
    public ServerGS ServerGS { get; }
    public NetManager NetServer { get; }
    public LobbyState_WaitForPlayersToConnect(ServerMenuManager lobby) : base(lobby)
    {
        this.ServerGS = lobby.ServerGS;
        this.NetServer = lobby.NetServer;
        this.ServerGS.Property_PlayerConnected.AddEvent(OnPlayerConnected);
    }

    private void OnPlayerConnected()
    {
        // For example, with PlayersCount 4 and three peers connected, the handler returns and
        // stays subscribed; the fourth connection triggers the transition.
        if (this.NetServer.ConnectedPeersCount < ServerGS.PlayersCount)
        {
            return;
        }
        lobby.AllPlayersConnected();
        // Unsubscribing before the state is replaced keeps this handler from firing again after
        // the lobby has moved on.
        this.ServerGS.Property_PlayerConnected.RemoveEvent(OnPlayerConnected);
        lobby.LobbyState = new LobbyState_PlayerSelection(lobby);
    }
}

public class LobbyState_PlayerSelection : LobbyStateBase
{
    
    private ServerGS ServerGS { get; }
    private Dictionary<int, ServerPlayerMenu> Players { get; }

    private uint stateDurationMS = 5000;
    private uint stateTimeCounterMS = 0;
    
    public LobbyState_PlayerSelection(ServerMenuManager lobby) : base(lobby)
    {
        ServerGS = lobby.ServerGS;
        Players = lobby.Players;
    }

    public override void Update(float deltaTime)
    {
        if (Players.Any(el => el.Value.HasChanged()))
        {
            // Ids and skin ids line up by index because a Dictionary enumerates its Keys and
            // Values in the same order.
            ServerGS.StateCharacterSelection(Players.Keys.ToArray(), Players.Values.Select(el => el.SkinId).ToArray());
        }
    }
    
    
    public void StartGame()
    {
        lobby.LobbyState = new LobbyState_StartGame(lobby);
    }
}

public class LobbyState_StartGame : LobbyStateBase
{
    private ServerGS ServerGS { get; }

    public LobbyState_StartGame(ServerMenuManager lobby) : base(lobby)
    {
        ServerGS = lobby.ServerGS;

        int idGameMode = SingletonMB<UIPlayerSelectionOnline>.Instance.onlineHolder.GetCurrentModeId();
        MultiplayerModeData gameMode = SingletonMB<GameModeInventory>.Instance.MultiplayerModes[idGameMode];
        List<PlayerMatchInfo> playersInfos = lobby.Players.Values.Select(el => el.GetPlayerMatchInfo()).ToList();
        SingletonMB<GameType>.Instance.InitializeGameModeData(gameMode);
        // gameMode is reread after initialization, so the scene name and the mode id come from
        // GameType's data rather than the raw inventory entry.
        gameMode = SingletonMB<GameType>.Instance.gameModeData;
        string sceneName = SingletonMB<GameType>.Instance.GetSceneName(gameMode);

        SingletonMB<MatchInfoHolder>.Instance.SetMatchInfo(sceneName, LoadingSceneMode.Online, playersInfos,idGameMode);

        LevelManager.Instance.GotoLevel(sceneName);
        ServerGS.WaitingForServerToLoadScene(sceneName, playersInfos,SingletonMB<GameModeInventory>.Instance.GetIdFromMode(gameMode));
    }
}
