using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Screen = JoiningScreen.MainMenuScreen;

// The type-selection menu, JoiningScreen, through the start's scene started with `-- JoiningScreen`.
public class JoiningScreenTests
{
    /// <summary>
    /// Starts in the joining screen and presses A on controller 0 to leave its intro; the 1.5 s
    /// wait lets the type selection open before the tests read it.
    /// </summary>
    private static Game OpenTypeSelection()
    {
        Game game = Game.Start(joiningScreen: true);
        game.Wait(0.5f);
        game.Press(0, "ButtonA");
        game.Wait(1.5f);
        return game;
    }

    // The type selection is back with its buttons shown, the selection on `selected`, and UIVertical moves it down to `below`.
    private static void AssertTypeSelectionShownAndNavigable(Game game, Button selected, Button below)
    {
        Assert.Equal(Screen.TypeSelection, game.Scene.JoiningScreen.CurrentScreen);
        Assert.Equal(Vector3.one, game.Scene.JoiningScreen.typeSelectionButtons.transform.localScale);
        Assert.Equal(selected.gameObject, EventSystem.current.currentSelectedGameObject);
        // UIVertical at -1 moves the selection one button down, so this also proves the buttons
        // take input again.
        game.Press(0, "UIVertical", -1);
        Assert.Equal(below.gameObject, EventSystem.current.currentSelectedGameObject);
    }

    [Fact]
    public void LocalPlayersJoinLeaveBackToTheTypeSelectionThenJoinGetReadyChooseAModeAndStartTheMatch()
    {
        using LogLines log = new LogLines();
        Game game = OpenTypeSelection();
        JoiningScreen joining = game.Scene.JoiningScreen;
        Assert.Equal(Screen.TypeSelection, joining.CurrentScreen);
        Assert.Equal(game.Scene.LocalButton.gameObject, EventSystem.current.currentSelectedGameObject);

        game.Press(0, "ButtonA");
        game.Wait(1);
        Assert.Equal(Screen.PlayerSelection, joining.CurrentScreen);
        game.Press(0, "ButtonA");
        game.Wait(1.5f);
        // Controller 1 joins, then its B removes only that player; player 0 stays and the screen
        // stays on player selection.
        game.Press(1, "ButtonA");
        game.Wait(1.5f);
        game.Press(1, "ButtonB");
        game.Wait(1);
        Assert.Equal(new[] { 0 }, joining.players.Keys);
        Assert.Equal(Screen.PlayerSelection, joining.CurrentScreen);
        // With player 0 the only one left, B leaves player selection for the type selection and
        // empties the players.
        game.Press(0, "ButtonB");
        game.Wait(1.5f);
        AssertTypeSelectionShownAndNavigable(game, game.Scene.LocalButton, game.Scene.TypeSingleButton);
        Assert.Empty(joining.players);

        // UIVertical with no value moves back up from TypeSingleButton to LocalButton.
        game.Press(0, "UIVertical");
        game.Press(0, "ButtonA");
        game.Wait(1);
        Assert.Equal(Screen.PlayerSelection, joining.CurrentScreen);
        game.Press(0, "ButtonA");
        game.Wait(1.5f);
        // Space adds a player that joins already ready, with a skin different from player 0's.
        game.Run("key Space");
        game.Wait(1.5f);
        Assert.Equal(2, joining.players.Count);
        Assert.True(joining.players[1].ready);
        Assert.NotEqual(joining.players[0].MenuModel.SkinId, joining.players[1].MenuModel.SkinId);

        // Four A presses take player 0 through colour and the three skin parts to ready; with both
        // ready, the mode selection opens within the 3 s.
        for (int i = 0; i < 4; i++)
        {
            game.Press(0, "ButtonA");
        }
        game.Wait(3);
        Assert.Equal(Screen.ModeSelection, joining.CurrentScreen);
        game.Press(0, "Right");
        game.Wait(0.5f);
        Assert.Equal(1, joining.modeSelection.GetCurrentModeId());

        game.Press(0, "ButtonA");
        // A on the mode selection sets the match info at once, with no wait; mode 1 is Pool Tag.
        Assert.Equal("PoolTag_Pool", MatchInfoHolder.Instance.GetMatchInfo().SceneName);
        Assert.Equal(2, MatchInfoHolder.Instance.GetMatchInfo().PlayersInfos.Count);
        Assert.Contains("Loading scene PoolTag_Pool", log);
    }

    [Fact]
    public void BFromModeSelectionTakesPlayersOfAnyControllersBackNotReadyAndSpaceFillsTheFreeIds()
    {
        Game game = OpenTypeSelection();
        JoiningScreen joining = game.Scene.JoiningScreen;
        game.Press(0, "ButtonA");
        game.Wait(1);
        foreach (int controller in new[] { 1, 3 })
        {
            game.Press(controller, "ButtonA");
            game.Wait(1.5f);
        }
        // Both joined players are readied by alternating presses.
        for (int i = 0; i < 4; i++)
        {
            game.Press(1, "ButtonA");
            game.Press(3, "ButtonA");
        }
        game.Wait(3);
        Assert.Equal(Screen.ModeSelection, joining.CurrentScreen);

        // B from controller 1, not the one that opened the screen, still goes back, and every
        // player comes back not ready.
        game.Press(1, "ButtonB");
        game.Wait(2);
        Assert.Equal(Screen.PlayerSelection, joining.CurrentScreen);
        Assert.DoesNotContain(joining.players.Values, player => player.ready);

        for (int i = 0; i < 2; i++)
        {
            // Controllers 1 and 3 hold two ids; each Space fills one of the free ones, so the ids
            // end as 0 to 3.
            game.Run("key Space");
            game.Wait(1.5f);
        }
        Assert.Equal(new[] { 0, 1, 2, 3 }, joining.players.Keys.OrderBy(id => id));
    }

    [Fact]
    public void SinglePlayerSelectionOpensItsModeSelectionAndBGoesBackToTheTypeSelectionThenTheIntro()
    {
        Game game = OpenTypeSelection();
        JoiningScreen joining = game.Scene.JoiningScreen;
        game.Press(0, "UIVertical", -1);
        game.Press(0, "ButtonA");
        // Asserted without a wait: this switch, and the one from B below, take effect on the
        // press.
        Assert.Equal(Screen.SinglePlayerSelection, joining.CurrentScreen);
        game.Press(0, "ButtonA");
        Assert.Equal(Screen.SinglePlayerModeSelection, joining.CurrentScreen);
        game.Press(0, "Right");
        game.Wait(0.5f);
        Assert.Equal(1, joining.singlePlayerModeSelection.GetCurrentModeId());

        game.Press(0, "ButtonB");
        Assert.Equal(Screen.SinglePlayerSelection, joining.CurrentScreen);
        game.Press(0, "ButtonB");
        game.Wait(1);
        AssertTypeSelectionShownAndNavigable(game, game.Scene.TypeSingleButton, game.Scene.TypeOnlineButton);
        // B on the type selection goes back to the intro.
        game.Press(0, "ButtonB");
        game.Wait(1);
        Assert.Equal(Screen.Intro, joining.CurrentScreen);
        Assert.True(joining.canvasIntro.activeSelf);

        using LogLines log = new LogLines();
        game.Press(0, "ButtonA");
        game.Wait(1.5f);
        game.Press(0, "ButtonA");
        game.Press(0, "ButtonA");
        game.Press(0, "Right");
        game.Wait(0.5f);
        game.Press(0, "ButtonA");
        Assert.Equal(2, MatchInfoHolder.Instance.GetMatchInfo().ModeId);
        Assert.Contains("Loading scene Sumo_Volcano", log);
    }
}
