// The main menu scene, built in code as the Unity editor had built and wired it: the managers, the menus, the join screen,
// the prefabs and the asset data (8 skins, 4 player setups, the modes with their scenes, the skin parts), with blank art.
using System.Collections.Generic;
using BrunoMikoski.AnimationSequencer;
using DralaLio.PlayerComponents;
using DralaLio.UI;
using FMODUnity;
using I2.Loc;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneBuilder;

public partial class MainMenuScene
{
    public GameObject Root;
    public MainMenuUI MainMenu;
    public EventSystem EventSystem;
    public RubanMenu Ruban;
    public GameObject Intro;
    public Button PlayButton, SingleButton, OnlineButton, OptionsButton, CreditsButton, QuitButton;
    public Credits Credits;
    public Options Options;
    public AudioOption AudioOption;
    public Slider MusicSlider, SfxSlider;
    public Image MusicFill, SfxFill, MusicBlock, SfxBlock, MusicToggleImage, SfxToggleImage;
    public Sprite ActivateSprite, StopSprite;

    /// <summary>
    /// These are set during Build and read by the other partial Build methods. They are not reset
    /// afterwards.
    /// </summary>
    private Transform managers;
    private Transform canvas;
    private MenuInputManager input;
    private InputManagerHolder inputManagerHolder;

    // Builds the scene inactive, then activates it, as Unity loads a scene.
    public static MainMenuScene Load(bool joiningScreen = false)
    {
        // The player loop is reset before anything is created, so the new scene's objects are
        // built from a fresh loop.
        PlayerLoop.Reset();
        MainMenuScene scene = new MainMenuScene();
        scene.Build(joiningScreen);
        // Activation happens only after Build has wired every field.
        scene.Root.SetActive(true);
        return scene;
    }

    /// <summary>
    /// This resolves an FMOD event reference from its event path.
    /// </summary>
    public static EventReference Ev(string path)
    {
        return EventReference.Find(path);
    }

    private void Build(bool joiningScreen)
    {
        Root = new GameObject("MainMenu");
        // The root stays inactive while the objects are added and wired.
        Root.SetActive(false);
        // Both FMOD Studio global parameters are set to 10 before any object is built.
        RuntimeManager.StudioSystem.setParameterByName("Music Volume", 10);
        RuntimeManager.StudioSystem.setParameterByName("SFX Volume", 10);

        managers = Node("Managers", Root).transform;
        Add<Camera>(Node("Main Camera", managers));
        EventSystem = Add<EventSystem>(Node("EventSystem", managers));
        Add<AddressableSceneManager>(Node("AddressableSceneManager", managers));
        Add<GameType>(Node("GameType", managers), new { gameGeneralData = BuildGeneralData() });
        Add<GameModeInventory>(Node("GameModeInventory", managers), new { MultiplayerModes = BuildModes() });
        Add<MatchInfoHolder>(Node("MatchInfoHolder", managers));
        Add<SoundManagerDralaLio>(Node("SoundManager", managers), new { hoverSound = Ev("event:/UI/Hover") });
        inputManagerHolder = Add<InputManagerHolder>(Node("InputManagerHolder", managers));
        input = Add<MenuInputManager>(Node("MenuInputManager", managers));
        Add<ClientGSHolder>(Node("ClientGSHolder", managers));
        Add<ControllerDisconnectHandler>(Node("ControllerDisconnectHandler", managers));
        // The menu controller assigner is left out when the scene is built for the joining screen.
        if (!joiningScreen)
        {
            Add<MenuControllerAssigner>(Node("MenuControllerAssigner", managers));
        }

        canvas = Node("Canvas", Root).transform;
        // The MainMenuUI object is created without a parent. It is attached under Root only after
        // its input fields have been set.
        GameObject mainMenuObject = new GameObject("MainMenuUI");
        MainMenu = Add<MainMenuUI>(mainMenuObject, new
        {
            titlePressA = Ev("event:/UI/TitlePressA"),
            mainMenuPressB = Ev("event:/UI/MainMenuPressB"),
            pressB = Ev("event:/UI/PressB"),
            uiPressed = Ev("event:/UI/Pressed"),
            startMatch = Ev("event:/UI/StartMatch")
        });
        // The order of these calls matters. BuildModeSelection must come before
        // BuildPlayerSelection, which reads ModeSelectionPanel. BuildPlayerSelection must come
        // before BuildOnline, which uses PlayerPrefab and ModelHolder.
        BuildIntro();
        BuildRuban();
        BuildCredits();
        BuildOptions();
        BuildModeSelection();
        BuildPlayerSelection();
        BuildOnline();

        Set(MainMenu, "input", input);
        Set(MainMenu, "inputManagerHolder", inputManagerHolder);
        mainMenuObject.transform.SetParent(Root.transform);
        // The joining screen is built last because it disables the MainMenu that was built above.
        if (joiningScreen)
        {
            BuildJoiningScreen();
        }
    }

    private static GameGeneralData BuildGeneralData()
    {
        (string name, Color color)[] colors =
        {
            ("Red", new Color(0.9f, 0.2f, 0.2f)), ("Blue", new Color(0.2f, 0.4f, 0.9f)), ("Green", new Color(0.2f, 0.8f, 0.3f)), ("Yellow", new Color(0.95f, 0.85f, 0.2f)),
            ("Purple", new Color(0.6f, 0.3f, 0.8f)), ("Orange", new Color(0.95f, 0.55f, 0.15f)), ("Pink", new Color(0.95f, 0.5f, 0.7f)), ("Cyan", new Color(0.3f, 0.85f, 0.9f))
        };
        GameGeneralData data = new GameGeneralData();
        // Eight skins are created, with skinIndex 0 to 7. Each skin has named sprites and a
        // texture, and its palette uses the same colour for the join-screen background and the
        // main UI.
        for (int i = 0; i < colors.Length; i++)
        {
            data.skins.Add(new PlayerSetupData
            {
                Icon = new Sprite { name = colors[i].name + " Icon" },
                IconBg = new Sprite { name = colors[i].name + " Icon Bg" },
                LifeSprite = new Sprite { name = colors[i].name + " Life" },
                texture = new Texture { name = colors[i].name + " Skin" },
                colorPalette = new PlayerColorPalette { joinscreenBGColor = colors[i].color, mainUiColor = colors[i].color },
                skinIndex = i
            });
        }
        // Every player setup slot receives an empty PlayerSetupData. The number of slots is the
        // existing length of the array.
        for (int i = 0; i < data.playerSetupDatas.Length; i++)
        {
            data.playerSetupDatas[i] = new PlayerSetupData();
        }
        return data;
    }

    private static List<MultiplayerModeData> BuildModes()
    {
        // Each mode's postcard sprite is named after its title, for example "Sumo Postcard". Its
        // scene list holds the given names in order.
        MultiplayerModeData Mode(MultiplayerGameMode mode, string title, string description, params string[] scenes)
        {
            return new MultiplayerModeData
            {
                multiplayerGameMode = mode,
                displayName = title,
                gameModeDescription = description,
                postcard = new Sprite { name = title + " Postcard" },
                sceneNames = new List<string>(scenes)
            };
        }

        return new List<MultiplayerModeData>
        {
            Mode(MultiplayerGameMode.DodgeBall, "Dodge Ball", "Hit the others with the balls and dodge theirs.", "DodgeBall_Beach", "DodgeBall_Temple"),
            Mode(MultiplayerGameMode.PoolTag, "Pool Tag", "Catch the others in the pool.", "PoolTag_Pool"),
            Mode(MultiplayerGameMode.Sumo, "Sumo", "Push the others off the ring.", "Sumo_Volcano"),
            Mode(MultiplayerGameMode.HotPotato, "Hot Potato", "Pass the bomb before it blows.", "HotPotato_Jungle"),
            Mode(MultiplayerGameMode.Golf, "Golf", "Kick the ball into the holes.", "Golf_Island")
        };
    }

    private void BuildIntro()
    {
        Intro = Node("Intro", canvas);
        Add<AnimatedLogo>(Node("Logo", Intro), new { originalSize = Vector3.one, idleLoopSequencer = Sequencer("IdleLoop", Intro.transform, 2f) });
        Tmp("PressA", Intro.transform, "Press A");
        // Showing the intro activates it and opens MainMenu's input. Hiding the intro deactivates
        // it and plays the ribbon's intro show. The Ruban lambda reads the field when it runs,
        // after BuildRuban has assigned it.
        AnimationSequencerController show = Sequencer("ShowIntro", Intro.transform, 0.5f, () => Intro.SetActive(true), MainMenu.ListenToInput);
        AnimationSequencerController hide = Sequencer("HideIntro", Intro.transform, 0.5f, () => Intro.SetActive(false), () => Ruban.PlayShowRubanIntro());
        Set(MainMenu, "showIntroAnimationSequencer", show);
        Set(MainMenu, "hideIntroAnimationSequencer", hide);
    }

    private void BuildRuban()
    {
        // The ribbon menu starts inactive.
        GameObject ruban = Node("Ruban", canvas, false);
        Ruban = Add<RubanMenu>(ruban);
        AnimatedLogo logo = Add<AnimatedLogo>(Node("Logo", ruban), new { originalSize = Vector3.one });
        Set(logo, "idleLoopSequencer", Sequencer("IdleLoop", logo.transform, 2f));
        Image ribbon = Img("Ribbon", ruban.transform);
        GameObject buttonsObject = Node("Buttons", ruban);
        // Play and Single call the same handler, with false for Play and true for Single.
        PlayButton = Btn("Play", buttonsObject.transform, () => MainMenu.GoToPlayerSelectionButton(false));
        SingleButton = Btn("Single", buttonsObject.transform, () => MainMenu.GoToPlayerSelectionButton(true));
        OnlineButton = Btn("Online", buttonsObject.transform, EnterOnline);
        OptionsButton = Btn("Options", buttonsObject.transform, MainMenu.GoToOptionsButton);
        CreditsButton = Btn("Credits", buttonsObject.transform, MainMenu.GoToCreditsButton);
        QuitButton = Btn("Quit", buttonsObject.transform, MainMenu.QuitGame);
        // The ButtonManager starts with Play selected, and its list keeps the on-screen button
        // order.
        ButtonManager buttons = Add<ButtonManager>(buttonsObject, new
        {
            buttons = new List<Button> { PlayButton, SingleButton, OnlineButton, OptionsButton, CreditsButton, QuitButton },
            selectedButton = PlayButton
        });
        Set(Ruban, "logo", logo);
        Set(Ruban, "buttons", buttons);
        Set(Ruban, "ruban", ribbon);
        // Both show sequencers set the logo and button scales to one and fill the ribbon
        // completely before enabling the buttons. Coming from the intro ends with GoToMainMenu,
        // and the ShowMainMenu sequencer below ends with ListenToInput.
        Ruban.showRubanfromIntroAnimationSequencer = Sequencer("ShowRuban", ruban.transform, 0.5f, () =>
        {
            logo.transform.localScale = Vector3.one;
            buttons.transform.localScale = Vector3.one;
            ribbon.fillAmount = 1;
        }, Ruban.EnableButtons, MainMenu.GoToMainMenu);
        Ruban.hideRubantoIntroAnimationSequencer = Sequencer("HideRuban", ruban.transform, 0.5f, Ruban.Hide, Ruban.DisableButtons, MainMenu.OnRubanHiden);
        Set(MainMenu, "rubanMenu", Ruban);
        Set(MainMenu, "hideMainMenuAnimationSequencer", Sequencer("HideMainMenu", ruban.transform, 0.5f, Ruban.Hide));
        AnimationSequencerController showMainMenu = Sequencer("ShowMainMenu", ruban.transform, 0.5f, () =>
        {
            logo.transform.localScale = Vector3.one;
            buttons.transform.localScale = Vector3.one;
            ribbon.fillAmount = 1;
        }, Ruban.EnableButtons, MainMenu.ListenToInput);
        // When ShowMainMenu starts, it closes the online canvas and the online holder, which
        // EnterOnline had opened.
        showMainMenu.onStart.AddListener(() =>
        {
            OnlineCanvas.SetActive(false);
            ModelHolder.OnlineHolder.gameObject.SetActive(false);
        });
        Set(MainMenu, "showMainMenuAnimationSequencer", showMainMenu);
    }

    private void EnterOnline()
    {
        // Before the online section is entered, menu input is ignored and the ribbon's buttons are
        // disabled and hidden. The canvas and holder are turned on before the manager is called.
        MainMenu.IgnorInput();
        Ruban.DisableButtons();
        Ruban.Hide();
        OnlineCanvas.SetActive(true);
        ModelHolder.OnlineHolder.gameObject.SetActive(true);
        SingletonMB<UIOnlineManager>.Instance.EnterOnlineSection();
    }

    private void BuildCredits()
    {
        GameObject credits = Node("Credits", canvas, false);
        GameObject scrollView = Node("ScrollView", credits);
        ScrollRect scrollRect = Add<ScrollRect>(scrollView);
        Tmp("Content", scrollView.transform, "DralaLio - a party game. Design, code, art and sound by the DralaLio team.");
        // The credits scroll at 0.2, pause for 1 second, and pause for 2 seconds at the end. The
        // scroll view's ScrollRect is printed by Game.Screen as a scroll position.
        Credits = Add<Credits>(credits, new { scrollSpeed = 0.2f, pauseTime = 1f, pauseAtEnd = 2f, scrollRect });
        Credits.showCreditsAnimationSequencer = Sequencer("ShowCredits", credits.transform, 0.5f, () => Credits.transform.position = Vector3.zero, MainMenu.ListenToInput);
        Credits.hideCreditsAnimationSequencer = Sequencer("HideCredits", credits.transform, 0.5f, () => Credits.gameObject.SetActive(false), () => Ruban.PlayShowRubanIntro());
        Set(MainMenu, "creditsMenu", Credits);
    }

    private void BuildOptions()
    {
        GameObject options = Node("Options", canvas, false);
        Button languageButton = Btn("Language", options.transform);
        Text languageText = Txt("LanguageText", languageButton.transform);
        UIMenuArrow left = Arrow("LeftArrow", options.transform);
        UIMenuArrow right = Arrow("RightArrow", options.transform);
        // The dropdown and both toggles start inactive. The toggles start on.
        Dropdown dropdown = Add<Dropdown>(Node("LanguageDropdown", options, false));
        Toggle musicToggle = Add<Toggle>(Node("MusicToggle", options, false), new { isOn = true });
        Toggle sfxToggle = Add<Toggle>(Node("SFXToggle", options, false), new { isOn = true });

        Slider VolumeSlider(string name, out Image fill, out Image block, out Image toggle)
        {
            GameObject go = Node(name, options);
            // Each volume slider moves in whole steps from 0 to 5, which gives six levels. Its
            // block and toggle icon images start hidden, and only the fill is visible.
            Slider slider = Add<Slider>(go, new { minValue = 0f, maxValue = 5f, wholeNumbers = true });
            Add<OnSelected>(go);
            fill = Img("Fill", go.transform);
            block = Img("Block", go.transform, false);
            toggle = Img("ToggleIcon", go.transform, false);
            return slider;
        }

        MusicSlider = VolumeSlider("MusicVolume", out MusicFill, out MusicBlock, out MusicToggleImage);
        SfxSlider = VolumeSlider("SFXVolume", out SfxFill, out SfxBlock, out SfxToggleImage);
        ActivateSprite = new Sprite { name = "Activate" };
        StopSprite = new Sprite { name = "Stop" };
        // The language button, its text and both arrows are given to Options, together with the
        // hidden dropdown and the toggles.
        Options = Add<Options>(options, new { languageDropDown = dropdown, languageText, languageButton, rightArrow = right, leftArrow = left, musicToggle, SFXToggle = sfxToggle });
        Options.showOptionsAnimationSequencer = Sequencer("ShowOptions", options.transform, 0.5f, () => Options.transform.position = Vector3.zero, MainMenu.ListenToInput);
        Options.hideOptionsAnimationSequencer = Sequencer("HideOptions", options.transform, 0.5f, () => Options.gameObject.SetActive(false), () => Ruban.PlayShowRubanIntro());
        AudioOption = Add<AudioOption>(options, new
        {
            sfxVolumeSlider = SfxSlider,
            fillSFXVolume = SfxFill,
            blockSFX = SfxBlock,
            toggleSFX = SfxToggleImage,
            musicVolumeSlider = MusicSlider,
            fillMusicVolume = MusicFill,
            blockMusic = MusicBlock,
            toggleMusic = MusicToggleImage,
            activateSprite = ActivateSprite,
            stopSprite = StopSprite
        });
        Set(MainMenu, "optionsMenu", Options);
        Set(MainMenu, "audioOption", AudioOption);
    }
}
