/*
 * Runs a whole online start. The game creates a room and the SecondGame joins it, the host holds A
 * to start, and the second game connects to the host's game server through NAT introduction. Each
 * side then changes a colour, and both end with the same match info. Every wait for the network
 * goes through Network.Until, so the second game is polled between frames.
 */
using System.Linq;
using DralaLio.Networking;
using LinkServer;
using Xunit;

// From a full online room to the match, the start's game as host and a second game on the network.
public class OnlineMatchTests
{
    [Fact]
    public void TheHostStartsTheRoomBothConnectChangeTheirColoursAndEndWithTheSameMatchInfo()
    {
        using MatchmakingServerProcess server = new MatchmakingServerProcess();
        using SecondGame other = new SecondGame();
        Game game = Menus.OpenMainMenu();
        MainMenuScene scene = game.Scene;
        UIPlayerSelectionOnline selection = scene.PlayerSelectionOnline;
        Assert.True(Network.CreateRoomOfTwo(game, other));
        long roomId = other.Rooms[0].RoomID;
        // Reads the host's skin from the room's skin index by its matchmaking peer id, to compare
        // with after the game-server connection is made.
        int hostSkin = other.Rooms[0].GetSkinIndex()[scene.ClientMM.NetPeerId];
        other.JoinRoom(roomId);
        Assert.True(Network.Until(game, () => selection.playersPlaceHolder.Count == 2, other));
        game.Wait(1.5f);

        // Holding A starts the room. The second game's NAT punch request says it is not the server
        // and counts two players, so the host runs the game server.
        game.Run("hold 2 ButtonA 1.5");
        game.Wait(1.5f);
        Assert.True(Network.Until(game, () => other.NatPunchRequest != null, other));
        Assert.False(other.NatPunchRequest.IsServer);
        Assert.Equal(2, other.NatPunchRequest.PlayersCount);
        other.ConnectToGameServer(roomId);
        Assert.True(Network.Until(game, () => other.AllPlayersConnected != null && selection.players.Count == 2, other));
        Assert.NotNull(ServerGS.Instance);
        // The host's menu model is the placeholder it had in the room and keeps the same skin. The
        // other player, keyed by its game-server peer id, is a RemotePlayer.
        Assert.Same(selection.MyPlaceHolder, selection.Me.MenuModel);
        Assert.Equal(hostSkin, selection.Me.MenuModel.SkinId);
        int otherId = other.AllPlayersConnected.LocalPeerId;
        Assert.IsType<RemotePlayer>(selection.players[otherId]);

        game.Press(2, "Right");
        Assert.True(Network.Until(game, () => other.CharacterSelection != null && selection.Me.MenuModel.SkinId != hostSkin, other));
        // PlayerIds and SkinIndex run in parallel, so the host's index in one gives its skin in
        // the other.
        int hostIndex = System.Array.IndexOf(other.CharacterSelection.PlayerIds, selection.Me.PlayerId);
        Assert.Equal(selection.Me.MenuModel.SkinId, other.CharacterSelection.SkinIndex[hostIndex]);

        int otherSkin = selection.players[otherId].MenuModel.SkinId;
        // A menu input with Left sent from the second game changes that player's skin on the host.
        other.SendToGameServer(new GSPackets.GS_InputsMenu { Left = true });
        Assert.True(Network.Until(game, () => selection.players[otherId].MenuModel.SkinId != otherSkin, other));

        game.Press(2, "ButtonA");
        game.Press(2, "Right");
        game.Press(2, "ButtonA");
        Assert.True(Network.Until(game, () => other.MatchInfo != null, other));
        MatchInfoData match = MatchInfoHolder.Instance.GetMatchInfo();
        Assert.Equal(1, match.ModeId);
        Assert.Equal("PoolTag_Pool", match.SceneName);
        // Both sides agree on the scene, the mode, and the ordered pairs of player id and skin.
        Assert.Equal(match.SceneName, other.MatchInfo.SceneName);
        Assert.Equal(match.ModeId, other.MatchInfo.ModeId);
        Assert.Equal(match.PlayersInfos.Select(p => (p.PlayerId, p.SkinId)), other.MatchInfo.PlayersInfo.Select(p => (p.PlayerId, p.SkinId)));
    }
}
