/*
 * Drives the title and main menu as a screen state machine: CurrentScreen picks which handler
 * Update runs each frame, and ignoreInput gates all of them. Most transitions first block input
 * and start an animation sequence. Input comes back through DelayActivateInput or a later call to
 * ListenToInput or GoToMainMenu. The ruban button handlers store the target screen in
 * CurrentScreen before hiding the ruban, and OnRubanHiden then opens that screen. Confirming a
 * mode may pass through difficulty selection before StartMatchCoroutine fills GameType and
 * MatchInfoHolder from the chosen mode and players and loads the match scene.
 */
using UnityEngine;
using Rewired;
using System;
using UnityEngine.UI;
using I2.Loc;
using BrunoMikoski.AnimationSequencer;
using System.Collections;
using System.Linq;
using FMODUnity;

namespace DralaLio.UI
{
    public class MainMenuUI : SingletonMB<MainMenuUI>
    {
        // Fields
        [SerializeField] protected MenuInputManager input;
        [SerializeField] protected InputManagerHolder inputManagerHolder;
        /// <summary>
        /// Starts true, so no screen handler runs until ListenToInput is called; most transitions
        /// set it back to true while their animations play.
        /// </summary>
        [SerializeField] public bool ignoreInput = true;

        // Properties
        public MenuScreen CurrentScreen { get; protected set; }

        [SerializeField] AnimationSequencerController showIntroAnimationSequencer, hideIntroAnimationSequencer;

        [SerializeField] RubanMenu rubanMenu;
        [SerializeField] AnimationSequencerController hideMainMenuAnimationSequencer, showMainMenuAnimationSequencer;
        [SerializeField] Credits creditsMenu;
        [SerializeField] Options optionsMenu;
        [SerializeField] AudioOption audioOption;
        [SerializeField] public PlayerSelection playerSelection;

        [SerializeField] AnimationSequencerController showModeSelectionAnimationSequencer;
        [SerializeField] public GameObject modeSelectionBGOverlay;

        public ModeSelection modeSelection;

        /// <summary>
        /// Holds the running match-start coroutine; while it is non-null, GoToStartMatch starts
        /// nothing new and ModeSelectionScreen ignores input.
        /// </summary>
        Coroutine startMatchCoroutine = null;

        /// <summary>
        /// Set by GoToPlayerSelectionButton; it decides whether confirming a mode opens difficulty
        /// selection and whether StartMatchCoroutine fills the room with bots.
        /// </summary>
        public bool isSinglePlayer = false;

        // FMOD sounds
        public FMODUnity.EventReference titlePressA;
        public FMODUnity.EventReference mainMenuPressB;
        public FMODUnity.EventReference pressB;
        public FMODUnity.EventReference uiPressed;
        public FMODUnity.EventReference startMatch;

        // Methods
        public void Start()
        {
            // Input stays blocked while the intro sequence shows; the intro screen only reacts
            // once ListenToInput is called.
            IgnorInput();
            // Show intro animation sequence
            showIntroAnimationSequencer.Play();

            // The current screen starts at Intro
            GoToScreen(MenuScreen.Intro);

            // Init modes to play
            modeSelection.Init(SingletonMB<GameModeInventory>.Instance.MultiplayerModes.Cast<GameModeData>().ToList());
        }
        protected void Reset()
        {
            // Replaces the serialized reference with the singleton instance before resetting it;
            // GoToScreen runs this on every entry to the intro.
            inputManagerHolder = SingletonMB<InputManagerHolder>.Instance;
            inputManagerHolder.Reset();
        }

        protected virtual void Update()
        {
            if (ignoreInput)
                return;

            switch (CurrentScreen)
            {
                case MenuScreen.Intro:
                    IntroScreen();
                    break;
                case MenuScreen.MainMenu:
                    MainMenuScreen();
                    break;
                case MenuScreen.Credits:
                    CreditsScreen();
                    break;
                case MenuScreen.Options:
                    OptionsScreen();
                    break;
                case MenuScreen.PlayerSelection:
                    // Player selection input waits until both the intro hide sequence and the main
                    // menu hide sequence have stopped playing.
                    if (hideIntroAnimationSequencer.IsPlaying || hideMainMenuAnimationSequencer.IsPlaying)
                        return;

                    PlayerSelectionScreen();
                    break;
                case MenuScreen.ModeSelection:
                    ModeSelectionScreen();
                    break;
                case MenuScreen.ModeSettings:
                    ModeSettingsScreen();
                    break;
                case MenuScreen.DifficultySettings:
                    DifficultySettingsScreen();
                    break;
                default:
                    break;
            }
        }

        public virtual void GoToScreen(MenuScreen screen)
        {
            // Only Intro and ModeSelection reset anything on entry; every other screen just
            // updates CurrentScreen.
            switch (screen)
            {
                case MenuScreen.Intro:
                    Reset();
                    break;
                case MenuScreen.ModeSelection:
                    modeSelection.modeSelection.Reset();
                    break;
            }
            CurrentScreen = screen;
        }

        public void QuitGame()
        {
            Application.Quit();
        }

        public void ListenToInput()
        {
            ignoreInput = false;
        }
        public void IgnorInput()
        {
            ignoreInput = true;
        }

        protected virtual void IntroScreen()
        {
            // PlayHideIntro repeats the ignoreInput check, so outside calls to it are also refused
            // while input is blocked.
            if (input.ButtonADown())
            {
                PlayHideIntro();
            }
        }

        private void MainMenuScreen()
        {
            // Any Rewired player can back out here; this reads each player directly rather than
            // going through input.
            for (int i = 0; i < ReInput.players.playerCount; i++)
            {
                var player = ReInput.players.GetPlayer(i);
                if (player.GetButtonDown("ButtonB"))
                {
                    IgnorInput();
                    PlaySound(mainMenuPressB.Guid);
                    rubanMenu.PlayHideRubanIntro();
                    // Set directly, without GoToScreen, so no reset runs yet; when OnRubanHiden is
                    // later called it sees Intro and runs GoToIntroScreen, which replays the intro
                    // and calls GoToScreen(Intro).
                    CurrentScreen = MenuScreen.Intro;
                }
            }
        }

        private void CreditsScreen()
        {
            for (int i = 0; i < ReInput.players.playerCount; i++)
            {
                var player = ReInput.players.GetPlayer(i);
                if (player.GetButtonDown("ButtonB"))
                {
                    IgnorInput();
                    PlaySound(pressB.Guid);
                    creditsMenu.PlayHideCredits();
                    // Input stays blocked here; GoToMainMenu is the shown path that re-enables it.
                    CurrentScreen = MenuScreen.MainMenu;
                }
            }
        }

        private void OptionsScreen()
        {
            for (int i = 0; i < ReInput.players.playerCount; i++)
            {
                var player = ReInput.players.GetPlayer(i);
                if (player.GetButtonDown("ButtonB"))
                {
                    IgnorInput();
                    PlaySound(pressB.Guid);
                    optionsMenu.PlayHideOptions();
                    CurrentScreen = MenuScreen.MainMenu;
                }
            }

            // Left wins over right when both triggers read as pressed; Options only acts on either
            // while its language button is selected.
            if (input.GetLeftTriggred())
            {
                optionsMenu.LeftTrigger();
            }
            else if (input.GetRightTriggred())
            {
                optionsMenu.RightTrigger();
            }

            audioOption.UpdateOption();
        }

        private void PlayerSelectionScreen()
        {
            playerSelection.OnUpdate();
        }

        private void ModeSelectionScreen()
        {
            if (ignoreInput)
            { 
                return;
            }

            // Once a match start has begun, mode selection input is ignored.
            if (startMatchCoroutine != null)
            {
                return;
            }

            if (input.ButtonBDown())
            {
                IgnorInput();
                PlaySound(pressB.Guid);
                GoToPlayerSelectionFromModeSelection();
            }
            else if (input.ButtonADown())
            {
                // Any bot involvement (single player, or at least one bot added) goes to
                // difficulty selection first and stores the current difficulty as the bot level.
                // Example: two humans, no bots, not single player, skip to GoToStartMatch.
                if (isSinglePlayer || playerSelection.GetBotCount() > 0)
                 {
                    IgnorInput();
                    PlaySound(uiPressed.Guid);
                    // Input returns after 0.5 s while the mode description sequence hides.
                    StartCoroutine(DelayActivateInput(0.5f));
                    modeSelection.hideModeDescriptionSequence.Play();
                    SingletonMB<GameType>.Instance.botLevel = modeSelection.modeSelection.GetCurrentDifficulty();
                    CurrentScreen = MenuScreen.DifficultySettings;
                    return;
                }

                GoToStartMatch();
            }
            else if (input.GetLeftTriggred())
            {
                modeSelection.PreviousMode();
            }
            else if (input.GetRightTriggred())
            {
                modeSelection.NextMode();
            }

            // Change to settings screen
            else if (input.ButtonYDown() && modeSelection.modeSelection.CanPlayAnim())
            {
                // Flipping only starts when the current post card can animate; input returns after
                // 0.8 s.
                IgnorInput();
                StartCoroutine(DelayActivateInput(0.8f));
                modeSelection.modeSelection.postCardManager.GetCurrentPostCard().FlipToSettings();
                CurrentScreen = MenuScreen.ModeSettings;
            }
        }

        private void DifficultySettingsScreen()
        {
            // Backing out sets ModeSelection directly, not through GoToScreen, so
            // modeSelection.modeSelection is not reset and the chosen mode stays.
            if (input.ButtonBDown())
            {
                IgnorInput();
                PlaySound(pressB.Guid);
                StartCoroutine(DelayActivateInput(0.5f));
                modeSelection.hideDifficultySequence.Play();
                CurrentScreen = MenuScreen.ModeSelection;
            }

            else if (input.ButtonADown())
            {
                // Starts the match with the difficulty now held by modeSelection; GoToStartMatch
                // ignores repeated presses.
                GoToStartMatch();
            }

            else if (input.GetLeftTriggred())
            {
                modeSelection.DecreaseDifficulty();
            }

            else if (input.GetRightTriggred())
            {
                modeSelection.IncreaseDifficulty();
            }
        }

        private void ModeSettingsScreen()
        {
            if (ignoreInput)
            {
                return;
            }

            // Y and B both flip back. If the card cannot animate yet, the press is dropped and the
            // trigger handling below still runs.
            if (input.ButtonYDown() || input.ButtonBDown())
            {
                if (modeSelection.modeSelection.CanPlayAnim())
                {
                    IgnorInput();
                    StartCoroutine(DelayActivateInput(0.8f));
                    modeSelection.modeSelection.postCardManager.GetCurrentPostCard().FlipToImage();
                    CurrentScreen = MenuScreen.ModeSelection;
                    return;
                }
            }

            if(input.GetLeftTriggred())
            {
                modeSelection.modeSelection.postCardManager.GetCurrentPostCard().LeftTrigger();
            }
            else if(input.GetRightTriggred())
            {
                modeSelection.modeSelection.postCardManager.GetCurrentPostCard().RightTrigger();
            }
        }

        public void GoToMainMenuFromPlayerSelection()
        {
            // Input stays blocked after this; entering MainMenu through GoToScreen resets nothing.
            IgnorInput();
            GoToScreen(MenuScreen.MainMenu);
            showMainMenuAnimationSequencer.Play();
        }

        public void GoToPlayerSelectionFromModeSelection()
        {
            // Clears the hold-to-start fill so it starts from empty on the next visit.
            playerSelection.holdStartFill.fillAmount = 0f;
            StartCoroutine(JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().StartHideModeSelectionSequence());

            // Hide ready stamps
            for (int i = 0; i < playerSelection.players.Count; i++)
            {
                // Indices 0 to Count-1 are read directly, and null entries are skipped.
                if (playerSelection.players[i] != null)
                {
                    playerSelection.players[i].ReadyDisable();
                }
            }
            // Entering PlayerSelection through GoToScreen performs no reset.
            GoToScreen(MenuScreen.PlayerSelection);
        }

        public void PlayHideIntro()
        {
            // Refuses while input is blocked, so repeated A presses during the hide trigger it
            // only once.
            if (ignoreInput)
                return;

            IgnorInput();
            PlaySound(titlePressA.Guid);
            hideIntroAnimationSequencer.Play();
            // The ruban is put in its hidden state before its object is activated.
            rubanMenu.Hide();
            rubanMenu.gameObject.SetActive(true);
        }

        public void PlayShowIntro()
        {
            showIntroAnimationSequencer.Play();
        }

        private void PlaySound(FMOD.GUID soundGUID)
        {
            SingletonMB<SoundManagerDralaLio>.Instance.soundPlayer.PlaySound(soundGUID, false);
        }

        public void PlayUIPressed()
        {
            SingletonMB<SoundManagerDralaLio>.Instance.soundPlayer.PlaySound(uiPressed.Guid, false);
        }

        public void HidePlayerSelectionText()
        {
            playerSelection.HideText();
        }

        /// <summary>
        /// Re-enables input as well as setting the screen, unlike the back-out handlers that lead
        /// here.
        /// </summary>
        public void GoToMainMenu()
        {
            ListenToInput();
            GoToScreen(MenuScreen.MainMenu);
        }

        public void GoToIntroScreen()
        {
            PlayShowIntro();
            GoToScreen(MenuScreen.Intro);
        }

        public void GoToModeSelectionScreen()
        {
            // Activate mode select
            IgnorInput();
            modeSelectionBGOverlay.SetActive(true);
            showModeSelectionAnimationSequencer.Play();
            StartCoroutine(JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().StartShowModeSelectionSequence(1.55f));
            // Entering ModeSelection through GoToScreen resets modeSelection.modeSelection; input
            // stays blocked after this call.
            GoToScreen(MenuScreen.ModeSelection);
        }

        public void GoToCreditsScreen()
        {
            creditsMenu.Hide();
            creditsMenu.gameObject.SetActive(true);
            creditsMenu.PlayShowCredits();
            GoToScreen(MenuScreen.Credits);
        }

        public void GoToOptionsScreen()
        {
            optionsMenu.Hide();
            optionsMenu.gameObject.SetActive(true);
            optionsMenu.PlayShowOptions();
            GoToScreen(MenuScreen.Options);
        }

        protected void GoToStartMatch()
        {
            // Keeps a single match start even if A reaches both the mode and the difficulty screen
            // handlers in quick succession.
            if (startMatchCoroutine == null)
                startMatchCoroutine = StartCoroutine(StartMatchCoroutine());
        }

        public IEnumerator StartMatchCoroutine()
        {
            // Sets the FMOD global parameter named Game State to the playing state before any
            // other match setup.
            RuntimeManager.StudioSystem.setParameterByName("Game State", (float)GameState.playing);
            PlaySound(startMatch.Guid);
            // Scaling the model holder to zero hides the menu models while the panels hide.
            playerSelection.modelHolder.gameObject.transform.localScale = Vector3.zero;
            // Fill with bots if its singleplayer
            if (isSinglePlayer)
            {
                // PoolTag gets FillRoomWithBots(1), and every other mode gets FillRoomWithBots(4).
                // The mode is read by the same id that later builds the match.
                switch (SingletonMB<GameModeInventory>.Instance.MultiplayerModes[modeSelection.GetCurrentModeId()].multiplayerGameMode)
                {
                    case MultiplayerGameMode.PoolTag:
                        playerSelection.FillRoomWithBots(1);
                        break;

                    default:
                        playerSelection.FillRoomWithBots(4);
                        break;
                }
                SingletonMB<GameType>.Instance.singlePlayer = true;
            }
            else
            {
                SingletonMB<GameType>.Instance.singlePlayer = false;
                SingletonMB<JoinScreenUIManager>.Instance.GetCurrentJoinScreenUI().HideModeSelectionPlayerPanels();
            }

            // Counts entries through the PlayerSelection singleton, not the playerSelection field;
            // exactly three entries add one replacement bot, while two or four add none.
            if (SingletonMB<PlayerSelection>.Instance.players.Count == 3)
            {
                playerSelection.AddReplacementBot();
            }

            // Hide all panels
            
            SingletonMB<JoinScreenUIManager>.Instance.GetCurrentJoinScreenUI().modeSelection.hideSequence.Play();
            SingletonMB<JoinScreenUIManager>.Instance.GetCurrentJoinScreenUI().postCardManager.GetCurrentPostCard().Hide();
            // The 0.6 s wait lets the hide sequence and post card hide run before the scene is set
            // up.
            yield return new WaitForSeconds(0.6f);

            int id = modeSelection.GetCurrentModeId();
            GameModeInventory modes = SingletonMB<GameModeInventory>.Instance;

            MultiplayerModeData modeData = modes.MultiplayerModes[id];

            // GetSceneName is given GameType.gameModeData only after InitializeGameModeData and
            // InitializeGameScene have run.
            SingletonMB<GameType>.Instance.InitializeGameModeData(modeData);

            SingletonMB<GameType>.Instance.InitializeGameScene();
            string sceneName = SingletonMB<GameType>.Instance.GetSceneName(SingletonMB<GameType>.Instance.gameModeData);

            // set mode parameter to match it's game mode (map)
            RuntimeManager.StudioSystem.setParameterByName("Game Mode (map)", (float)SingletonMB<GameType>.Instance.gameModeData.multiplayerGameMode);

            // Match info is collected from every player entry before their menu models are
            // destroyed below.
            SingletonMB<MatchInfoHolder>.Instance.SetMatchInfo(sceneName, LoadingSceneMode.Match,
                playerSelection.players.Values.Select(el => el.GetPlayerMatchInfo()).ToList(), id);

            foreach (var player in playerSelection.players.Values)
            {
                
                Destroy(player.MenuModel);
            }

            // The path is built from the scene name: a name X loads
            // Assets/Scenes/Finished/Multiplayer/X.unity.
            SingletonMB<AddressableSceneManager>.Instance.LoadAddressableLevel("Assets/Scenes/Finished/Multiplayer/" + sceneName + ".unity", true);

            // Set directly at the end of the coroutine, after the load request.
            ignoreInput = true;
        }

        /// <summary>
        /// Routes by the CurrentScreen that a handler stored before the ruban was hidden. MainMenu
        /// and every other unlisted screen do nothing here.
        /// </summary>
        public void OnRubanHiden()
        {
            switch (CurrentScreen)
            {
                case MenuScreen.Intro:
                    GoToIntroScreen();
                    break;
                case MenuScreen.Credits:
                    GoToCreditsScreen();
                    break;
                case MenuScreen.Options:
                    GoToOptionsScreen();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only the target screen is stored; the credits open when OnRubanHiden runs.
        /// </summary>
        public void GoToCreditsButton()
        {
            IgnorInput();
            rubanMenu.PlayHideRubanIntro();
            CurrentScreen = MenuScreen.Credits;
        }

        public void GoToOptionsButton()
        {
            IgnorInput();
            rubanMenu.PlayHideRubanIntro();
            CurrentScreen = MenuScreen.Options;
        }

        public void GoToPlayerSelectionButton(bool singlePlayer)
        {
            // Kept for the whole flow, where it later decides difficulty selection and bot
            // filling.
            isSinglePlayer = singlePlayer;
            rubanMenu.DisableButtons();
            playerSelection.modelHolder.LocalHolder.gameObject.SetActive(true);
            SingletonMB<JoinScreenUIManager>.Instance.SetLocalJoinScreen();
            SingletonMB<JoinScreenUIManager>.Instance.GetCurrentJoinScreenUI().ResetBackgroundPlaceHolder();
            playerSelection.gameObject.SetActive(true);
            playerSelection.OpenPlayerSelection();
            hideMainMenuAnimationSequencer.Play();
            // Set directly, without GoToScreen; Update then waits for the main menu hide sequence
            // before handing input to PlayerSelection.
            CurrentScreen = MenuScreen.PlayerSelection;
        }

        // Coroutines
        public IEnumerator DelayActivateInput(float time)
        {
            yield return new WaitForSeconds(time);
            ListenToInput();
        }
    }

    /// <summary>
    /// Intro is 0 and the rest follow in order up to DifficultySettings = 7; Update has a case for
    /// each value.
    /// </summary>
    public enum MenuScreen
    {
        Intro = 0,
        MainMenu,
        Credits,
        Options,
        PlayerSelection,
        ModeSelection,
        ModeSettings,
        DifficultySettings
    }
}
