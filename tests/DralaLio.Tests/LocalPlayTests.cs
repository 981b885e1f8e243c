/*
 * Drives the local player selection screen with scripted presses and waits, then checks the
 * scene's PlayerSelection, the main menu's current screen and the match info that MatchInfoHolder
 * holds. In every test where someone joins, joystick 2 joins first and so owns players[0];
 * joystick 0 joins after it. A bot added with Y takes the next free key. Colour changes take
 * effect at once, but joining, leaving and screen changes are followed by waits before the checks.
 * Each test opens its own game from the title screen through Menus.
 */
using System.Linq;
using DralaLio.Networking;
using DralaLio.UI;
using UnityEngine;
using Xunit;

// Local player selection, mode selection and match start, single player, through the start's scene.
public class LocalPlayTests
{
    /// <summary>
    /// Gives the join-screen background colour of the skin's palette, to compare with a player's
    /// background after a colour change.
    /// </summary>
    private static Color SkinColour(int skin) => InputManagerHolder.Instance.GetSkinFromIndex(skin).colorPalette.joinscreenBGColor;

    /// <summary>
    /// Holding A on joystick 2 for 1.5 seconds starts the move away from player selection when the
    /// hold is allowed, and the 3-second wait lets the move to mode selection finish. When the hold
    /// is not allowed, the same call leaves the screen where it is, as the hold-to-start test
    /// checks.
    /// </summary>
    private static void HoldAToModeSelection(Game game)
    {
        game.Run("hold 2 ButtonA 1.5");
        game.Wait(3);
    }

    [Fact]
    public void PlayersJoinInTheirOwnColoursCustomiseGetReadyAddBotsLeaveAndHoldAToModeSelection()
    {
        Game game = Menus.OpenPlayerSelection();
        PlayerSelection selection = game.Scene.PlayerSelection;
        // Joystick 2 joins first and becomes players[0] with skin 0. Joystick 0 then becomes
        // players[1] with skin 1, which the next two checks confirm, with one background each.
        game.Press(2, "ButtonA");
        game.Wait(1.5f);
        game.Press(0, "ButtonA");
        game.Wait(1.5f);
        JoinScreenPlayer first = selection.players[0].MenuModel;
        Assert.Equal(new[] { 0, 1 }, selection.players.Values.Select(p => p.MenuModel.SkinId));
        Assert.Equal(2, game.Scene.JoinScreen.playerBackground.Count);

        // Right from skin 0 passes over skin 1, which players[1] holds, and lands on 2; the
        // background takes skin 2's colour.
        game.Press(2, "Right");
        game.Wait(0.5f);
        Assert.Equal(2, first.SkinId);
        Assert.Equal(SkinColour(2), first.playerJoinScreenBackground.bg.color);

        // A confirms the colour and Down moves on to the skin parts, with Body 2 chosen. Three
        // more A presses go through the parts to ready, which makes four A presses after joining,
        // the same count Menus.JoinAndReady uses.
        game.Press(2, "ButtonA");
        game.Press(2, "Down");
        Assert.Equal(JoinScreenPlayer.JoinScreenState.CUSTOMIZING_SKIN, first.currentState);
        Assert.Equal("Body 2", first.textureBuilder.partsLibrary.Body[first.skinElementSelected[0]].name);
        for (int i = 0; i < 3; i++)
        {
            game.Press(2, "ButtonA");
        }
        Assert.True(selection.players[0].ready);

        // Y adds a bot that is ready at once, yet hold-to-start stays off because players[1] has
        // not readied.
        game.Press(0, "ButtonY");
        game.Wait(1.5f);
        Assert.True(selection.players[2].isBot && selection.players[2].ready);
        Assert.False(selection.shouldHoldStart);

        // B from joystick 0 removes its player, and with one ready human and a bot left,
        // hold-to-start turns on.
        game.Press(0, "ButtonB");
        game.Wait(1.5f);
        Assert.False(selection.players.ContainsKey(1));
        Assert.True(selection.shouldHoldStart);

        HoldAToModeSelection(game);
        Assert.Equal(MenuScreen.ModeSelection, game.Scene.MainMenu.CurrentScreen);
    }

    [Fact]
    public void ModeSelectionCyclesTurnsTheCardGoesBackThenSetsTheBotsLevelAndStartsTheMatch()
    {
        using LogLines log = new LogLines();
        // The log is kept from here so the scene load at the start of the match can be found in
        // it. One ready human plus a bot from Y is enough for the hold.
        Game game = Menus.OpenPlayerSelection();
        Menus.JoinAndReady(game, 2);
        game.Press(2, "ButtonY");
        game.Wait(1.5f);
        HoldAToModeSelection(game);
        UIModeSelection modes = game.Scene.ModeSelectionPanel;
        // Dodge Ball is the first mode shown, and Right moves to Pool Tag with its description.
        Assert.Equal("Dodge Ball", modes.gameModeTitle.text);

        game.Press(2, "Right");
        game.Wait(0.5f);
        Assert.Equal("Pool Tag", modes.gameModeTitle.text);
        Assert.Equal("Catch the others in the pool.", modes.gameModeDescription.text);

        // Y opens the mode's settings and B closes them. A second B leaves mode selection for
        // player selection and undoes the human's ready, so one A press readies again before the
        // next hold.
        game.Press(2, "ButtonY");
        game.Wait(1);
        Assert.Equal(MenuScreen.ModeSettings, game.Scene.MainMenu.CurrentScreen);
        Assert.Contains("SettingsSide", game.Screen());
        game.Press(2, "ButtonB");
        game.Wait(1);
        Assert.Equal(MenuScreen.ModeSelection, game.Scene.MainMenu.CurrentScreen);

        game.Press(2, "ButtonB");
        game.Wait(2);
        Assert.Equal(MenuScreen.PlayerSelection, game.Scene.MainMenu.CurrentScreen);
        Assert.False(game.Scene.PlayerSelection.players[0].ready);
        game.Press(2, "ButtonA");
        HoldAToModeSelection(game);

        // A picks Pool Tag, then two Right presses reach the gold medal, which sets the bots'
        // level in GameType to brave.
        game.Press(2, "Right");
        game.Wait(0.5f);
        game.Press(2, "ButtonA");
        game.Wait(1);
        game.Press(2, "Right");
        game.Press(2, "Right");
        Assert.True(modes.goldMedal.gameObject.activeSelf);
        Assert.Equal(BotLevel.brave, GameType.Instance.botLevel);

        // A starts the match: Pool Tag has mode id 1, the human comes before the bot, the two
        // skins differ, and the Pool Tag scene is loaded.
        game.Press(2, "ButtonA");
        game.Wait(1);
        MatchInfoData match = MatchInfoHolder.Instance.GetMatchInfo();
        Assert.Equal("PoolTag_Pool", match.SceneName);
        Assert.Equal(1, match.ModeId);
        Assert.Equal(new[] { false, true }, match.PlayersInfos.Select(p => p.isBot));
        Assert.Equal(2, match.PlayersInfos.Select(p => p.SkinId).Distinct().Count());
        Assert.Contains("Loading scene Assets/Scenes/Finished/Multiplayer/PoolTag_Pool.unity", log);
    }

    [Fact]
    public void SinglePlayerReadiesPicksTheDifficultyAndStartsWithBotsFillingTheRoom()
    {
        // With singlePlayer the Single button is used. Joystick 0's A afterwards adds nobody, so
        // one player is enough for the hold.
        Game game = Menus.OpenPlayerSelection(singlePlayer: true);
        Menus.JoinAndReady(game, 2);
        game.Press(0, "ButtonA");
        game.Wait(1.5f);
        Assert.Single(game.Scene.PlayerSelection.players);

        HoldAToModeSelection(game);
        // A on the first mode opens the difficulty settings and a second A starts the match: mode
        // 0 is played with three bots after the human, four players in all.
        game.Press(2, "ButtonA");
        game.Wait(1);
        Assert.Equal(MenuScreen.DifficultySettings, game.Scene.MainMenu.CurrentScreen);
        game.Press(2, "ButtonA");
        game.Wait(1);

        MatchInfoData match = MatchInfoHolder.Instance.GetMatchInfo();
        Assert.Equal(0, match.ModeId);
        Assert.Equal(new[] { false, true, true, true }, match.PlayersInfos.Select(p => p.isBot));
        Assert.True(GameType.Instance.singlePlayer);
    }

    [Fact]
    public void AHumanTakesABotsColourAndTheBotMovesOnWhileTakenHumanColoursAreSkipped()
    {
        // Joystick 2 joins with skin 0, Y adds a bot with skin 1 as players[1], and joystick 0
        // joins as players[2] with skin 2.
        Game game = Menus.OpenPlayerSelection();
        game.Press(2, "ButtonA");
        game.Wait(1.5f);
        game.Press(2, "ButtonY");
        game.Wait(1.5f);
        game.Press(0, "ButtonA");
        game.Wait(1.5f);
        var players = game.Scene.PlayerSelection.players;
        Assert.Equal(new[] { 0, 1, 2 }, new[] { 0, 1, 2 }.Select(id => players[id].MenuModel.SkinId));

        // Right takes skin 1 from the bot, which moves to 0, the skin the human left; no wait is
        // needed before the check.
        game.Press(2, "Right");
        Assert.Equal(1, players[0].MenuModel.SkinId);
        Assert.Equal(0, players[1].MenuModel.SkinId);

        // Left from skin 2 passes over skin 1, which a human holds, and takes 0 from the bot,
        // which moves on to 2. The three players still hold three distinct skins.
        game.Press(0, "Left");
        Assert.Equal(0, players[2].MenuModel.SkinId);
        Assert.Equal(2, players[1].MenuModel.SkinId);
        Assert.Equal(3, InputManagerHolder.Instance.GetUnavailableSkins().Distinct().Count());
    }

    [Fact]
    public void HoldToStartNeedsTwoPlayersWithEveryHumanReady()
    {
        // One ready human alone is not enough, and adding a bot allows the hold. A second human
        // who joins without readying stops it again, so the hold changes no screen and leaves no
        // fill.
        Game game = Menus.OpenPlayerSelection();
        PlayerSelection selection = game.Scene.PlayerSelection;
        Menus.JoinAndReady(game, 2);
        Assert.False(selection.shouldHoldStart);

        game.Press(2, "ButtonY");
        game.Wait(1.5f);
        Assert.True(selection.shouldHoldStart);

        game.Press(0, "ButtonA");
        game.Wait(1.5f);
        Assert.False(selection.shouldHoldStart);
        HoldAToModeSelection(game);
        Assert.Equal(MenuScreen.PlayerSelection, game.Scene.MainMenu.CurrentScreen);
        Assert.Equal(0f, selection.holdStartFill.fillAmount);
    }

    [Fact]
    public void BWithNoHumanPlayerRemovesTheBotsAndReturnsToTheMainMenu()
    {
        // Y on joystick 2 before anyone joins adds only a bot. B from that same joystick, which
        // has no player, clears the bots and goes back to the main menu.
        Game game = Menus.OpenPlayerSelection();
        game.Press(2, "ButtonY");
        game.Wait(1.5f);
        game.Press(2, "ButtonB");
        game.Wait(1.5f);
        Assert.Empty(game.Scene.PlayerSelection.players);
        Assert.Equal(MenuScreen.MainMenu, game.Scene.MainMenu.CurrentScreen);
    }

    [Fact]
    public void ThreePlayersGetAReplacementBotAtTheStart()
    {
        // Two ready humans and a bot make three players. The two A presses pick the first mode and
        // start the match, and the room is filled to four with a bot marked as a replacement in
        // the last place.
        Game game = Menus.OpenPlayerSelection();
        Menus.JoinAndReady(game, 2);
        Menus.JoinAndReady(game, 0);
        game.Press(2, "ButtonY");
        game.Wait(1.5f);
        HoldAToModeSelection(game);
        game.Press(2, "ButtonA");
        game.Wait(1);
        game.Press(2, "ButtonA");
        game.Wait(1);
        MatchInfoData match = MatchInfoHolder.Instance.GetMatchInfo();
        Assert.Equal(new[] { false, false, true, true }, match.PlayersInfos.Select(p => p.isBot));
        Assert.True(match.PlayersInfos[3].isReplacementBot);
    }

    [Fact]
    public void SinglePlayerPoolTagFillsTheRoomWithOneBot()
    {
        // Single-player Pool Tag fills the room only to two players, against four for the first
        // mode in the single-player test above.
        Game game = Menus.OpenPlayerSelection(singlePlayer: true);
        Menus.JoinAndReady(game, 2);
        HoldAToModeSelection(game);
        game.Press(2, "Right");
        game.Wait(0.5f);
        game.Press(2, "ButtonA");
        game.Wait(1);
        game.Press(2, "ButtonA");
        game.Wait(1);
        Assert.Equal(2, MatchInfoHolder.Instance.GetMatchInfo().PlayersInfos.Count);
    }
}
