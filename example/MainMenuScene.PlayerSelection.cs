// The main menu scene, continued: the player selection, the join screen with its player model and background prefabs,
// the model holder, and the mode selection with its postcards and difficulty.
using System.Collections.Generic;
using BrunoMikoski.AnimationSequencer;
using DralaLio.PlayerComponents;
using DralaLio.UI;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

public partial class MainMenuScene
{
    public PlayerSelection PlayerSelection;
    public ModelHolderJoinScreen ModelHolder;
    public JoinScreenUI JoinScreen;
    public ModeSelection ModeSelection;
    public UIModeSelection ModeSelectionPanel;
    public JoinScreenPlayer PlayerPrefab;
    public PlayerJoinScreenBackground BackgroundPrefab;

    /// <summary>
    /// This must run after BuildModeSelection, because it reads ModeSelectionPanel and its
    /// postCardManager. It must also run before BuildOnline, which uses PlayerPrefab and
    /// ModelHolder.
    /// </summary>
    private void BuildPlayerSelection()
    {
        // The prefabs are built first because ModelHolder and JoinScreenUI take them as fields.
        PlayerPrefab = BuildPlayerPrefab();
        BackgroundPrefab = BuildBackgroundPrefab();

        GameObject holder = Node("ModelHolder", Root);
        // The local, online and single-player holders all start inactive, and the offline player
        // panel list starts empty. EnterOnline and the ShowMainMenu sequencer switch OnlineHolder
        // on and off.
        ModelHolder = Add<ModelHolderJoinScreen>(holder, new
        {
            LayoutUI = Node("LayoutUI", holder),
            LocalHolder = Node("LocalHolder", holder, false).transform,
            OnlineHolder = Node("OnlineHolder", holder, false).transform,
            SinglePlayerHolder = Node("SinglePlayerHolder", holder, false).transform,
            playerPanel = PlayerPrefab,
            playerPanelsOffline = new List<JoinScreenPlayer>()
        });

        GameObject joinScreen = Node("JoinScreen", canvas);
        GameObject instructionObject = Node("InstructionBackground", joinScreen);
        // The instruction background covers the full 1920 × 1080 screen. It gets its own Hibiscus
        // texture and an empty change list.
        PlayerJoinScreenBackground instruction = Add<PlayerJoinScreenBackground>(instructionObject, new { bg = Add<Image>(instructionObject), hibiscus = new Texture { name = "Hibiscus" }, currentBackGroundChange = new List<PlayerJoinScreenBackground>() });
        ((RectTransform)instructionObject.transform).sizeDelta = new Vector2(1920, 1080);
        Image modeSelectionBackground = Img("ModeSelectionBackground", joinScreen.transform, false);
        GameObject positions = Node("ModeSelectionPanelPositions", joinScreen);
        List<RectTransform> panelPositions = new List<RectTransform>();
        // Four anchor positions are placed 480 apart, at x = 0, 480, 960 and 1440. Four 480-wide
        // panels, the width used by the panel and background prefabs, together span 1920.
        for (int i = 0; i < 4; i++)
        {
            RectTransform position = (RectTransform)Node("Position" + i, positions).transform;
            position.localPosition = new Vector3(i * 480, 0, 0);
            panelPositions.Add(position);
        }
        // Every player and panel list starts empty. The mode selection and the post card manager
        // are shared with ModeSelectionPanel.
        JoinScreen = Add<JoinScreenUI>(joinScreen, new
        {
            transitionTime = 0.3f,
            joinTime = 0.3f,
            playerSpawnTime = 0.3f,
            playerBackgroundPrefab = BackgroundPrefab,
            instructionBackground = instruction,
            playerBackground = new List<PlayerJoinScreenBackground>(),
            playerBackgroundBis = new List<PlayerJoinScreenBackground>(),
            modeSelectionPlayerPanelsPositions = panelPositions,
            modeSelectionPlayerPanels = new List<ModeSelectionPlayerPanel>(),
            modeSelectionPlayerPanelsBis = new List<ModeSelectionPlayerPanel>(),
            modeSelectionPlayerPanelPrefab = BuildModeSelectionPlayerPanelPrefab(),
            modeSelectionBackground,
            modeSelection = ModeSelectionPanel,
            postCardManager = ModeSelectionPanel.postCardManager,
            playerWaiting = new List<AddPlayer>()
        });
        // The current join screen and the local join screen both point to the same JoinScreenUI.
        Add<JoinScreenUIManager>(Node("JoinScreenUIManager", managers), new { currentJoinScreenUI = JoinScreen, localJoinScreen = JoinScreen });

        // The player selection canvas starts inactive. BuildJoiningScreen activates it when the
        // second menu is built.
        GameObject selection = Node("PlayerSelection", canvas, false);
        GameObject bots = Node("BotsInstruction", selection);
        BotInstructionUI botsText = Add<BotInstructionUI>(bots, new
        {
            addBots = Tmp("AddBots", bots.transform, "Y: add a bot").gameObject,
            addBotsIcon = Img("AddBotsIcon", bots.transform).gameObject,
            removeBots = Tmp("RemoveBots", bots.transform, "X: remove a bot").gameObject,
            removeBotsIcon = Img("RemoveBotsIcon", bots.transform).gameObject
        });
        GameObject hold = Node("HoldToStart", selection);
        Image holdFill = Img("Fill", hold.transform);
        // The hold-to-start fill starts at zero, so no hold progress is shown until the player
        // holds the button.
        holdFill.fillAmount = 0;
        PlayerSelection = Add<PlayerSelection>(selection, new
        {
            playerSelectionMessage = Tmp("Message", selection.transform),
            modelHolder = ModelHolder,
            NeedTwoPlayerText = Tmp("NeedTwoPlayers", selection.transform, "Need at least 2 players").gameObject,
            ValidatePlayerText = Tmp("ValidatePlayers", selection.transform, "Press A when ready").gameObject,
            addPlayerSoundEvent = Ev("event:/UI/AddPlayer"),
            removePlayerSoundEvent = Ev("event:/UI/RemovePlayer"),
            pressB = Ev("event:/UI/PressB"),
            pressUI = Ev("event:/UI/Pressed"),
            holdA = Ev("event:/UI/HoldA"),
            botsText,
            holdStartFill = holdFill,
            fillSpeed = 1f,
            unFillSpeed = 2f,
            holdToStartLoc = Loc(Tmp("Text", hold.transform)),
            validateSequence = Sequencer("Validate", selection.transform, 0.3f)
        });
        // MainMenu is given the player selection directly rather than through Set.
        MainMenu.playerSelection = PlayerSelection;
    }

    /// <summary>
    /// This prefab gives PlayerSkin the body renderer whose material textures _Body, _Arms and
    /// _Legs are printed by Game.Screen. It also gives TextureBuilder a parts library of three
    /// textures per part, for example "Arms 1" to "Arms 3".
    /// </summary>
    private JoinScreenPlayer BuildPlayerPrefab()
    {
        GameObject prefab = GameObject.CreatePrefab("JoinScreenPlayer");
        GameObject model = Node("Model", prefab);
        // The material is made from the shader found under the name "Player".
        Renderer body = Add<Renderer>(Node("Body", model), new { sharedMaterial = new Material(Shader.Find("Player")) });
        List<Texture> Parts(string part)
        {
            return new List<Texture> { new Texture { name = part + " 1" }, new Texture { name = part + " 2" }, new Texture { name = part + " 3" } };
        }
        Add<PlayerSkin>(prefab, new { bodyRenderer = body });
        Add<TextureBuilder>(prefab, new { partsLibrary = new SkinPartsLibrary { Body = Parts("Body"), Arms = Parts("Arms"), Legs = Parts("Legs") } });
        return Add<JoinScreenPlayer>(prefab, new
        {
            animator = Add<Animator>(prefab),
            modelHolder = model,
            nameTagBG = Img("NameTag", prefab.transform),
            sidePunchScale = 0.2f,
            sidePunchDuration = 0.2f,
            sidePunchVibration = 5,
            swapColor = Ev("event:/UI/SwapColor"),
            switchItem = Ev("event:/UI/SwitchItem"),
            setReady = Ev("event:/UI/SetReady")
        });
    }

    /// <summary>
    /// A colour background prefab is built first so that the player background prefab can refer to
    /// it. Both are 480 × 1080, and both share the same Hibiscus texture object.
    /// </summary>
    private static PlayerJoinScreenBackground BuildBackgroundPrefab()
    {
        Texture hibiscus = new Texture { name = "Hibiscus" };
        GameObject colorPrefab = GameObject.CreatePrefab("ColorBackground");
        ((RectTransform)colorPrefab.transform).sizeDelta = new Vector2(480, 1080);
        PlayerJoinScreenBackground colorBackground = Add<PlayerJoinScreenBackground>(colorPrefab, new { bg = Add<Image>(colorPrefab), hibiscus, currentBackGroundChange = new List<PlayerJoinScreenBackground>() });

        GameObject prefab = GameObject.CreatePrefab("PlayerBackground");
        ((RectTransform)prefab.transform).sizeDelta = new Vector2(480, 1080);
        Image image = Add<Image>(prefab);
        GameObject paramHolder = Node("Params", prefab);
        GameObject panel = Node("SkinCustomization", paramHolder);
        Transform cursorHolder = Node("Cursor", panel).transform;
        GameObject readyHolder = Node("ReadyText", paramHolder);
        TextMeshProUGUI readyText = Tmp("Text", readyHolder.transform, "ready");
        return Add<PlayerJoinScreenBackground>(prefab, new
        {
            hibiscus,
            placeholderColor = new Color(0.5f, 0.5f, 0.5f),
            bg = image,
            playerAnchor = (RectTransform)Node("PlayerAnchor", prefab).transform,
            colorBackgroundPrefab = colorBackground,
            paramHolder,
            botsInstruction = Node("BotsInstruction", paramHolder),
            leftArrow = Arrow("LeftArrow", paramHolder.transform),
            rightArrow = Arrow("RightArrow", paramHolder.transform),
            readyValidation = Img("ReadyCheckMark", paramHolder.transform),
            skinCustomizationPanel = Add<CanvasGroup>(panel, new { alpha = 0f }),
            skinCustomizationIcons = new[] { Img("Body", panel.transform), Img("Arms", panel.transform), Img("Legs", panel.transform) },
            colorChangeDuration = 0.3f,
            currentBackGroundChange = new List<PlayerJoinScreenBackground>(),
            customizationPanelTweenDistance = 40f,
            customizationPanelTweenDuration = 0.2f,
            cursorHolder,
            cursorBG = Img("CursorBG", cursorHolder).transform,
            downArrow = Img("DownArrow", panel.transform),
            upArrow = Img("UpArrow", panel.transform),
            botLocalisation = Loc(readyText),
            readyTextHolder = readyHolder.transform,
            readyText
        });
    }

    /// <summary>
    /// The panel prefab's background is 480 × 1080, matching one of the four mode selection
    /// positions.
    /// </summary>
    private static ModeSelectionPlayerPanel BuildModeSelectionPlayerPanelPrefab()
    {
        GameObject prefab = GameObject.CreatePrefab("ModeSelectionPlayerPanel");
        Image background = Img("Background", prefab.transform);
        background.rectTransform.sizeDelta = new Vector2(480, 1080);
        return Add<ModeSelectionPlayerPanel>(prefab, new { playerAnchor = (RectTransform)Node("PlayerAnchor", prefab).transform, background, revealDuration = 0.5f });
    }

    private void BuildModeSelection()
    {
        GameObject root = Node("ModeSelection", canvas);
        ModeSelectionPanel = BuildModeSelectionPanel("ModeSelectionPanel", root.transform);
        // The description and difficulty roots are found as the parents of the title and the
        // bronze medal. This depends on BuildModeSelectionPanel putting the title under
        // Description and the medal under Difficulty.
        GameObject description = ModeSelectionPanel.gameModeTitle.transform.parent.gameObject;
        GameObject difficulty = ModeSelectionPanel.bronzeMedal.transform.parent.gameObject;
        ModeSelection = Add<ModeSelection>(root, new { modeSelection = ModeSelectionPanel });
        ModeSelection.showModeSelectionAnimationSequencer = Sequencer("ShowModeSelection", root.transform, 0.5f);
        // Hiding the mode selection deactivates the panel object.
        ModeSelection.hideModeSelectionAnimationSequencer = Sequencer("HideModeSelection", root.transform, 0.3f, () => ModeSelectionPanel.gameObject.SetActive(false));
        ModeSelection.showModeDescriptionSequence = Sequencer("ShowModeDescription", root.transform, 0.2f, () => description.SetActive(true));
        ModeSelection.showDifficultySequence = Sequencer("ShowDifficulty", root.transform, 0.2f, () => difficulty.SetActive(true));
        // The two hide sequencers switch between the description and difficulty views: hiding one
        // plays the show sequencer of the other. Those show sequencers are created on the lines
        // above because .Play is bound to them here.
        ModeSelection.hideModeDescriptionSequence = Sequencer("HideModeDescription", root.transform, 0.2f, () => description.SetActive(false), ModeSelection.showDifficultySequence.Play);
        ModeSelection.hideDifficultySequence = Sequencer("HideDifficulty", root.transform, 0.2f, () => difficulty.SetActive(false), ModeSelection.showModeDescriptionSequence.Play);
        MainMenu.modeSelection = ModeSelection;
        // The overlay image is created inactive under the canvas.
        MainMenu.modeSelectionBGOverlay = Img("ModeSelectionOverlay", canvas, false).gameObject;
        // MainMenu gets its own 1.5-second ShowModeSelection sequencer on its own transform,
        // separate from the one on the mode selection root.
        Set(MainMenu, "showModeSelectionAnimationSequencer", Sequencer("ShowModeSelection", MainMenu.transform, 1.5f));
    }

    /// <summary>
    /// Three panels are built from this method: the main one, the single-player one and the online
    /// one. Each panel and its difficulty block start inactive. Only the bronze medal is visible,
    /// and the level text reads "easy".
    /// </summary>
    private static UIModeSelection BuildModeSelectionPanel(string name, Transform parent)
    {
        GameObject panel = Node(name, parent, false);
        GameObject description = Node("Description", panel);
        TextMeshProUGUI title = Tmp("Title", description.transform);
        TextMeshProUGUI text = Tmp("Text", description.transform);
        GameObject difficulty = Node("Difficulty", panel, false);
        TextMeshProUGUI level = Tmp("Level", difficulty.transform, "easy");

        GameObject cards = Node("PostCards", panel);
        List<ModePostcard> postCards = new List<ModePostcard>();
        string[] cardNames = { "PreviousCard", "CurrentCard", "NextCard" };
        for (int i = 0; i < cardNames.Length; i++)
        {
            GameObject card = Node(cardNames[i], cards);
            // The cards are placed at x = -600, 0 and 600 for the previous, current and next card.
            card.transform.localPosition = new Vector3((i - 1) * 600, 0, 0);
            GameObject imageSide = Node("ImageSide", card);
            // Each card shows its image side, and the settings side with the round count starts
            // hidden.
            GameObject settingsSide = Node("SettingsSide", card, false);
            postCards.Add(Add<ModePostcard>(card, new
            {
                image = Add<Image>(card),
                title = Tmp("Title", imageSide.transform),
                imageSide,
                settingsSide,
                roundCountText = Tmp("RoundCount", settingsSide.transform)
            }));
        }

        return Add<UIModeSelection>(panel, new
        {
            leftArrow = Arrow("LeftArrow", panel.transform),
            rightArrow = Arrow("RightArrow", panel.transform),
            gameModeTitle = title,
            gameModeDescription = text,
            gameModeTitleLoc = Loc(title),
            gameModeDescriptionLoc = Loc(text),
            postCardManager = Add<PostCardManager>(cards, new { postCards }),
            hideSequence = Sequencer("Hide", panel.transform, 0.3f),
            difficultyText = Loc(level),
            bronzeMedal = Img("BronzeMedal", difficulty.transform),
            silverMedal = Img("SilverMedal", difficulty.transform, false),
            goldMedal = Img("GoldMedal", difficulty.transform, false),
            gameModeSwitch = Ev("event:/UI/GameModeSwitch"),
            difficultySwitch = Ev("event:/UI/DifficultySwitch")
        });
    }
}
