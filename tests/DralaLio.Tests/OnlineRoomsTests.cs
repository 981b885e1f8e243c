/*
 * Checks the online rooms section in two cases. Without a server, the connecting screen gives way
 * to the failure screen. With the server and a SecondGame, a room is created, joined, quit and
 * left. The connecting and failure screens are found among the online canvas's children with
 * inactive ones included, because they are hidden at times.
 */
using System.Linq;
using DralaLio.UI;
using Xunit;

// The online rooms, through the start's scene, with and without the matchmaking server stand-in.
public class OnlineRoomsTests
{
    [Fact]
    public void WithoutTheServerConnectingGivesWayToTheFailureScreenWhereARetriesAndBLeaves()
    {
        Game game = Menus.OpenMainMenu();
        MainMenuScene scene = game.Scene;
        Network.EnterOnline(game);
        UIConnecting connecting = scene.OnlineCanvas.GetComponentsInChildren<UIConnecting>(true)[0];
        UIConnectionFailed failed = scene.OnlineCanvas.GetComponentsInChildren<UIConnectionFailed>(true)[0];
        Assert.True(connecting.gameObject.activeSelf);

        // Each failure must appear within Network.Until's default 10 seconds, and A shows the
        // connecting screen again for another try.
        Assert.True(Network.Until(game, () => failed.gameObject.activeSelf));
        game.Press(2, "ButtonA");
        Assert.True(connecting.gameObject.activeSelf);
        Assert.True(Network.Until(game, () => failed.gameObject.activeSelf));

        game.Press(2, "ButtonB");
        game.Wait(1);
        Assert.Equal(MenuScreen.MainMenu, scene.MainMenu.CurrentScreen);
        Assert.False(scene.OnlineCanvas.activeSelf);
    }

    [Fact]
    public void ARoomIsCreatedSeenAndJoinedByAnotherGameThenQuitAndTheSectionLeft()
    {
        using MatchmakingServerProcess server = new MatchmakingServerProcess();
        using SecondGame other = new SecondGame();
        Game game = Menus.OpenMainMenu();
        MainMenuScene scene = game.Scene;
        Assert.True(Network.CreateRoomOfTwo(game, other));
        CustomRoom room = other.Rooms[0];
        // A new room holds the host's peer id in its first slot and int.MinValue in the free one,
        // which the second game fills when it joins.
        Assert.Equal(new[] { scene.ClientMM.NetPeerId, int.MinValue }, room.Slots);
        Assert.True(scene.ClientMM.IsRoomHost);
        Assert.Same(scene.PlayerSelectionOnline.MyPlaceHolder, scene.PlayerSelectionOnline.playersPlaceHolder[scene.ClientMM.NetPeerId]);

        other.JoinRoom(room.RoomID);
        Assert.True(Network.Until(game, () => scene.PlayerSelectionOnline.playersPlaceHolder.Count == 2, other));
        int otherId = other.Rooms[0].Slots[1];
        // The placeholder for the joined player has the skin the room lists for it.
        Assert.Equal(other.Rooms[0].GetSkinIndex()[otherId], scene.PlayerSelectionOnline.playersPlaceHolder[otherId].SkinId);

        game.Wait(1.5f);
        // B quits the room: the second game becomes its host, and this game returns to the rooms
        // list with no placeholders left. The list then shows two room element buttons.
        game.Press(2, "ButtonB");
        Assert.True(Network.Until(game, () => other.BecameHost && scene.RoomsManager.gameObject.activeSelf, other));
        Assert.Empty(scene.PlayerSelectionOnline.playersPlaceHolder);
        Assert.True(Network.Until(game, () => scene.RoomsManager.GetComponentsInChildren<UI_RoomElementButton>().Length == 2, other));

        game.Press(2, "ButtonB");
        game.Wait(1);
        Assert.Equal(MenuScreen.MainMenu, scene.MainMenu.CurrentScreen);
    }
}
