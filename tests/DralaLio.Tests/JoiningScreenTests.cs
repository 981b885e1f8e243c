using System.Linq;
using UnityEngine;
using Xunit;
using Screen = JoiningScreen.MainMenuScreen;

// Job 7: the type-selection menu, JoiningScreen, through the start's scene started with `-- JoiningScreen`.
public class JoiningScreenTests
{
    private static Game OpenTypeSelection()
    {
        Game game = Game.Start(joiningScreen: true);
        game.Wait(0.5f);
        game.Press(0, "ButtonA");
        game.Wait(1.5f);
        return game;
    }

    [Fact]
    public void LocalPlayersJoinGetReadyChooseAModeAndStartTheMatch()
    {
        using LogLines log = new LogLines();
        Game game = OpenTypeSelection();
        JoiningScreen joining = game.Scene.JoiningScreen;
        Assert.Equal(Screen.TypeSelection, joining.CurrentScreen);
        Assert.Equal(game.Scene.LocalButton.gameObject, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);

        game.Press(0, "ButtonA");
        game.Wait(1);
        Assert.Equal(Screen.PlayerSelection, joining.CurrentScreen);
        game.Press(0, "ButtonA");
        game.Wait(1.5f);
        game.Run("key Space");
        game.Wait(1.5f);
        Assert.Equal(2, joining.players.Count);
        Assert.True(joining.players[1].ready);
        Assert.NotEqual(joining.players[0].MenuModel.SkinId, joining.players[1].MenuModel.SkinId);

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
        Assert.Equal("PoolTag_Pool", MatchInfoHolder.Instance.GetMatchInfo().SceneName);
        Assert.Equal(2, MatchInfoHolder.Instance.GetMatchInfo().PlayersInfos.Count);
        Assert.Contains("Loading scene PoolTag_Pool", log);
    }

    [Fact]
    public void SinglePlayerSelectionOpensItsModeSelectionAndBGoesBackToTheIntro()
    {
        Game game = OpenTypeSelection();
        JoiningScreen joining = game.Scene.JoiningScreen;
        game.Press(0, "UIVertical", -1);
        game.Press(0, "ButtonA");
        Assert.Equal(Screen.SinglePlayerSelection, joining.CurrentScreen);
        game.Press(0, "ButtonA");
        Assert.Equal(Screen.SinglePlayerModeSelection, joining.CurrentScreen);
        game.Press(0, "Right");
        game.Wait(0.5f);
        Assert.Equal(1, joining.singlePlayerModeSelection.GetCurrentModeId());

        game.Press(0, "ButtonB");
        Assert.Equal(Screen.SinglePlayerSelection, joining.CurrentScreen);
        game.Press(0, "ButtonB");
        Assert.Equal(Screen.TypeSelection, joining.CurrentScreen);
        game.Press(0, "ButtonB");
        game.Wait(1);
        Assert.Equal(Screen.Intro, joining.CurrentScreen);
        Assert.True(joining.canvasIntro.activeSelf);
    }
}
