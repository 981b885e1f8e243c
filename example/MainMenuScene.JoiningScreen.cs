// The main menu scene, continued: the second main menu, JoiningScreen with its type selection (started with `-- JoiningScreen`).
// MainMenuUI stays, disabled, with its input open, since the join-screen classes consult it.
using DralaLio.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

public partial class MainMenuScene
{
    public JoiningScreen JoiningScreen;
    public UI_TypeSelection TypeSelection;
    public Button LocalButton, TypeSingleButton, TypeOnlineButton;

    /// <summary>
    /// Build calls this last, so MainMenu, PlayerSelection, ModeSelectionPanel, ModelHolder,
    /// OnlineCanvas, input and inputManagerHolder all exist by the time it reads them.
    /// </summary>
    private void BuildJoiningScreen()
    {
        MainMenu.enabled = false;
        MainMenu.ListenToInput();
        // The first menu's intro is hidden, and the player selection canvas is switched on for the
        // join-screen flow.
        Intro.SetActive(false);
        PlayerSelection.gameObject.SetActive(true);

        GameObject root = Node("JoiningScreen", Root);
        GameObject intro = Node("IntroCanvas", root);
        // The intro canvas and the type selection canvas each get their own logo. Each logo's
        // idle-loop sequencer is attached through Set using the field name.
        AnimatedLogo introLogo = Add<AnimatedLogo>(Node("Logo", intro), new { originalSize = Vector3.one });
        Set(introLogo, "idleLoopSequencer", Sequencer("IdleLoop", intro.transform, 2f));
        GameObject introPressA = Tmp("PressA", intro.transform, "Press A").gameObject;
        // ShowIntro plays by itself whenever its object is enabled. Its callbacks start the logo's
        // idle loop and scale PressA to one.
        Sequencer("ShowIntro", intro.transform, 0.5f, introLogo.PlayIdleLoop, () => introPressA.transform.localScale = Vector3.one).autoplayOnEnable = true;

        GameObject typeSelection = Node("TypeSelection", root);
        GameObject panel = Node("Panel", typeSelection);
        AnimatedLogo typeLogo = Add<AnimatedLogo>(Node("Logo", panel), new { originalSize = Vector3.one });
        Set(typeLogo, "idleLoopSequencer", Sequencer("IdleLoop", panel.transform, 2f));
        GameObject buttons = Node("Buttons", panel);
        TypeSelection = Add<UI_TypeSelection>(typeSelection, new { panel });
        // The Local button runs two handlers: the type selection's own handler, then the
        // transition sequencer. The lambda reads JoiningScreen when it is clicked, so it is fine
        // that the field is only assigned further down.
        LocalButton = Btn("Local", buttons.transform, TypeSelection.GoToPlayerSelectionButton);
        LocalButton.onClick.AddListener(() => JoiningScreen.TypeSelectionToPlayerSelectionSequencer.Play());
        TypeSingleButton = Btn("Single", buttons.transform, TypeSelection.GoToPlayeSinglePlayerSelectionButton);
        // The online canvas is activated before the matchmaking handler runs.
        TypeOnlineButton = Btn("Online", buttons.transform, () =>
        {
            OnlineCanvas.SetActive(true);
            TypeSelection.GoToPlayerMatchMakingButton();
        });
        // LocalButton is given to the type selection as its main button.
        Set(TypeSelection, "typeSelectionMainButton", LocalButton.gameObject);
        Sequencer("ShowTypeSelection", panel.transform, 0.5f, typeLogo.PlayIdleLoop, () => buttons.transform.localScale = Vector3.one).autoplayOnEnable = true;

        GameObject playerSelection = Node("PlayerSelectionCanvas", root);
        GameObject singlePlayer = Node("SinglePlayer", root, false);
        // The component is added after every object it references has been built. The
        // single-player canvas and the hold-progress slider both start inactive.
        JoiningScreen = Add<JoiningScreen>(root, new
        {
            input,
            canvasIntro = intro,
            introLogo,
            introPressA,
            canvasTypeSelection = TypeSelection,
            typeSelectionLogo = typeLogo,
            typeSelectionButtons = buttons,
            playerSelection,
            modeSelectionBG = Img("ModeSelectionBG", root.transform, false),
            modeSelection = ModeSelectionPanel,
            canvasSinglePlayer = singlePlayer,
            singlePlayerSkinSelection = Tmp("SkinSelection", singlePlayer.transform, "Choose your skin").gameObject,
            singlePlayerModeSelection = BuildModeSelectionPanel("SinglePlayerModeSelection", singlePlayer.transform),
            modelHolder = ModelHolder,
            InputManagerHolder = inputManagerHolder,
            playerSelectionMessage = Tmp("Message", playerSelection.transform),
            delayBetweenReadyAndNextScreen = 1f,
            timeNeededOnHold = 1f,
            holdProgress = Add<Slider>(Node("HoldProgress", playerSelection, false)),
            addPlayerSoundEvent = "event:/UI/AddPlayer",
            startGameSoundEvent = "event:/UI/StartGame"
        });
        // These sequencers are assigned after Add because their callbacks are method groups on
        // JoiningScreen. Building a delegate from an instance method needs that instance to exist
        // already.
        JoiningScreen.hideIntroSequencer = Sequencer("HideIntro", intro.transform, 0.5f, JoiningScreen.GoToScreenTypeSelection, JoiningScreen.ListenInput);
        JoiningScreen.TypeSelectionToIntroSequencer = Sequencer("TypeSelectionToIntro", typeSelection.transform, 0.5f, JoiningScreen.GoToIntroScreen, JoiningScreen.ListenInput);
        JoiningScreen.TypeSelectionToPlayerSelectionSequencer = Sequencer("TypeSelectionToPlayerSelection", typeSelection.transform, 0.5f, () => TypeSelection.Show(false));
        JoiningScreen.PlayerSelectionToTypeSelectionSequencer = Sequencer("PlayerSelectionToTypeSelection", playerSelection.transform, 0.8f, JoiningScreen.GoToScreenTypeSelectionFromPlayerSelection);
    }
}
