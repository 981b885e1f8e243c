/*
 * Opens the main menu from the title with joystick 2 and checks menu navigation, the credits and
 * the options. The checks read the scene's objects, the event system's selection, the logged sound
 * events, PlayerPrefs, and FMOD's music bus and parameter. Going down from Play, the ribbon menu
 * runs Single, Online, Options and Credits, so the tests press down four times for the credits and
 * three times for the options.
 */
using System.Collections.Generic;
using System.Linq;
using DralaLio.UI;
using FMODUnity;
using Rewired;
using UnityEngine;
using Xunit;

// The title and main menu, the credits, the options, through the start's scene.
public class MainMenuTests
{
    private static (Game game, MainMenuScene scene) OpenMainMenu()
    {
        Game game = Menus.OpenMainMenu();
        return (game, game.Scene);
    }

    /// <summary>
    /// Gives the UI object that has focus, to check where navigation landed.
    /// </summary>
    private static GameObject Selected => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

    [Fact]
    public void TitleAssignsTheFirstJoystickAndTheRibbonMenuNavigatesWithHoverSoundsAndGoesBack()
    {
        using LogLines log = new LogLines();
        (Game game, MainMenuScene scene) = OpenMainMenu();

        // Pressing A on the title with joystick 2 gives that joystick to Rewired player 0.
        Assert.Contains(ReInput.GetJoystick(2), ReInput.players.GetPlayer(0).controllers.Controllers);
        Assert.False(scene.Intro.activeSelf);
        Assert.Equal(MenuScreen.MainMenu, scene.MainMenu.CurrentScreen);
        Assert.Equal(scene.PlayButton.gameObject, Selected);

        // Each move of the selection logs one hover event, so one step down and one step back up
        // add exactly two lines to the count taken before.
        int hovers = log.Count(line => line.EndsWith("event:/UI/Hover"));
        game.Press(2, "UIVertical", -1);
        Assert.Equal(scene.SingleButton.gameObject, Selected);
        game.Press(2, "UIVertical");
        Assert.Equal(scene.PlayButton.gameObject, Selected);
        Assert.Equal(hovers + 2, log.Count(line => line.EndsWith("event:/UI/Hover")));

        // B on the main menu goes back to the intro, and A there returns to the main menu.
        game.Press(2, "ButtonB");
        game.Wait(1.5f);
        Assert.Equal(MenuScreen.Intro, scene.MainMenu.CurrentScreen);
        Assert.True(scene.Intro.activeSelf);

        game.Press(2, "ButtonA");
        game.Wait(1.5f);
        Assert.Equal(MenuScreen.MainMenu, scene.MainMenu.CurrentScreen);
    }

    [Fact]
    public void CreditsWaitThenScrollToTheBottomStartOverAndGoBack()
    {
        (Game game, MainMenuScene scene) = OpenMainMenu();
        for (int i = 0; i < 4; i++)
        {
            game.Press(2, "UIVertical", -1);
        }
        game.Press(2, "ButtonA");
        game.Wait(1.2f);
        Assert.Equal(MenuScreen.Credits, scene.MainMenu.CurrentScreen);
        Assert.True(scene.Credits.gameObject.activeSelf);
        // The credits open at the top and stay there at first. About three seconds later they are
        // partway down, they reach the bottom two and a half seconds after that, and they are back
        // at the top two seconds later.
        Assert.Equal(1f, scene.Credits.scrollRect.verticalNormalizedPosition);

        game.Wait(3);
        float scrolled = scene.Credits.scrollRect.verticalNormalizedPosition;
        Assert.InRange(scrolled, 0.01f, 0.9f);
        game.Wait(2.5f);
        Assert.Equal(0f, scene.Credits.scrollRect.verticalNormalizedPosition);
        game.Wait(2);
        Assert.Equal(1f, scene.Credits.scrollRect.verticalNormalizedPosition);

        game.Press(2, "ButtonB");
        game.Wait(1.5f);
        Assert.Equal(MenuScreen.MainMenu, scene.MainMenu.CurrentScreen);
        Assert.False(scene.Credits.gameObject.activeSelf);
    }

    [Fact]
    public void OptionsCycleTheLanguageToggleMusicAndSetTheVolume()
    {
        (Game game, MainMenuScene scene) = OpenMainMenu();
        for (int i = 0; i < 3; i++)
        {
            game.Press(2, "UIVertical", -1);
        }
        game.Press(2, "ButtonA");
        game.Wait(1.2f);
        Assert.Equal(scene.Options.languageButton.gameObject, Selected);

        // Right walks the languages onward from English and wraps back to English after Polish;
        // Left steps back one.
        List<string> shown = new List<string>();
        for (int i = 0; i < 5; i++)
        {
            game.Press(2, "Right");
            shown.Add(scene.Options.languageText.text);
        }
        Assert.Equal(new[] { "French", "German", "Italian", "Polish", "English" }, shown);
        game.Press(2, "Left");
        Assert.Equal("Polish", scene.Options.languageText.text);

        game.Press(2, "UIVertical", -1);
        Assert.Equal(scene.MusicSlider.gameObject, Selected);
        // Y on the music slider stores MusicEnable as 2, shows the music block with the activate
        // sprite, and mutes the Music bus.
        game.Press(2, "ButtonY");
        Assert.Equal(2, PlayerPrefs.GetInt("MusicEnable"));
        Assert.True(scene.MusicBlock.gameObject.activeSelf);
        Assert.Equal(scene.ActivateSprite, scene.MusicToggleImage.sprite);
        RuntimeManager.GetBus("bus:/Music").getMute(out bool muted);
        Assert.True(muted);

        // One step left on UIHorizontal sets the Music Volume parameter to 8 and the fill to 0.8,
        // checked to three decimals.
        game.Press(2, "UIHorizontal", -1);
        RuntimeManager.StudioSystem.getParameterByName("Music Volume", out float volume);
        Assert.Equal(8f, volume);
        Assert.Equal(0.8f, scene.MusicFill.fillAmount, 3);

        game.Press(2, "ButtonB");
        game.Wait(1.5f);
        Assert.Equal(MenuScreen.MainMenu, scene.MainMenu.CurrentScreen);
        Assert.False(scene.Options.gameObject.activeSelf);
    }
}
