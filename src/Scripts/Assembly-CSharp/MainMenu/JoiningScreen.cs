/*
 * Runs the main menu as a screen state machine inside a singleton MonoBehaviour. Each frame,
 * Update hands input to a handler for CurrentScreen unless a transition coroutine is running.
 * Handlers call GoToScreen, which shows and hides the canvases and model holders for the target
 * screen and only then records it as CurrentScreen. Local players are kept in a dictionary keyed
 * by Rewired player id, and Start shares that same dictionary with the PlayerSelection singleton.
 * Starting a match takes the chosen mode index, sets up GameType and MatchInfoHolder, and loads
 * the scene through LevelManager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using BrunoMikoski.AnimationSequencer;
using DG.Tweening;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using DralaLio.UI;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class JoiningScreen : SingletonMB<JoiningScreen>
{
	/// <summary>
	/// FadeLoading and FadeLoadingSinglePlayer both lead to GoToStartMatch. Update has no case for
	/// them or for MatchMaking, so no per-frame menu input is read on those screens.
	/// </summary>
	public enum MainMenuScreen
	{
		Intro,
		TypeSelection,
		PlayerSelection,
		ModeSelection,
		MatchMaking,
		FadeLoading,
		FadeLoadingSinglePlayer,
		SinglePlayerSelection,
		SinglePlayerModeSelection
	}

	/// <summary>
	/// Keyed by Rewired player id, not by join order, so keys can have gaps, e.g. {0, 2} after
	/// player 1 leaves. Start hands this same instance to PlayerSelection, so replacing the field
	/// would split the two views.
	/// </summary>
	public Dictionary<int, OfflinePlayer> players = new Dictionary<int, OfflinePlayer>();

	/// <summary>
	/// Gates the intro, type-selection and player-selection handlers; set when an animation
	/// sequence starts and cleared by ListenInput.
	/// </summary>
	public bool ignoreInput;

	[SerializeField]
	protected MenuInputManager input;

	public GameObject canvasIntro;

	public AnimatedLogo introLogo;

	public GameObject introPressA;

	public AnimationSequencerController hideIntroSequencer;

	public UI_TypeSelection canvasTypeSelection;

	public AnimatedLogo typeSelectionLogo;

	public GameObject typeSelectionButtons;

	public AnimationSequencerController TypeSelectionToIntroSequencer;

	public AnimationSequencerController TypeSelectionToPlayerSelectionSequencer;

	public GameObject playerSelection;

	public AnimationSequencerController PlayerSelectionToTypeSelectionSequencer;

	public Image modeSelectionBG;

	public UIModeSelection modeSelection;

	public GameObject canvasSinglePlayer;

	public GameObject singlePlayerSkinSelection;

	public UIModeSelection singlePlayerModeSelection;

	public OfflinePlayer singlePlayer;

	public ModelHolderJoinScreen modelHolder;

	public InputManagerHolder InputManagerHolder;

	public TextMeshProUGUI playerSelectionMessage;

	/// <summary>
	/// Becomes true on the first frame all joined players are ready, and is reset only when the
	/// move to ModeSelection happens.
	/// </summary>
	private bool waitingForNextScreenAfterReady;

	public float delayBetweenReadyAndNextScreen;

	/// <summary>
	/// Time.time stamp taken when the all-ready wait begins; compared against
	/// delayBetweenReadyAndNextScreen.
	/// </summary>
	private float waitStartTime;

	public float timeNeededOnHold;

	public Slider holdProgress;

	private GameModeInventory gameModeInventory;

	public MainMenuScreen CurrentScreen { get; protected set; }

	[EventRef]
	public string addPlayerSoundEvent = "";

	[EventRef]
	public string startGameSoundEvent = "";

	/// <summary>
	/// Non-null while a screen transition sequence runs; Update returns early until EndTransition
	/// clears it.
	/// </summary>
	public Coroutine transitionBetweenMenuCoroutine;

	public bool isDemo;

	protected override void Initialize()
	{
		// Going to Intro also runs Reset, so the menu starts with no joined players.
		GoToScreen(MainMenuScreen.Intro);
		ListenInput();
	}

	public void Start()
	{
		gameModeInventory = SingletonMB<GameModeInventory>.Instance;
		// Both selectors are built from the same MultiplayerModes list, so the index either one
		// returns can be used directly against MultiplayerModes in GoToStartMatch.
		modeSelection.Init(gameModeInventory.MultiplayerModes.Cast<GameModeData>().ToList());
		singlePlayerModeSelection.Init(gameModeInventory.MultiplayerModes.Cast<GameModeData>().ToList());
		SingletonMB<PlayerSelection>.Instance.players = players;
	}

	protected void Reset()
	{
		players.Clear();
		InputManagerHolder = SingletonMB<InputManagerHolder>.Instance;
		InputManagerHolder.Reset();
	}

	[System.Obsolete]
	protected virtual void Update()
	{
		if (transitionBetweenMenuCoroutine != null)
		{
			return;
		}
		// Screens without a case here get no per-frame input handling.
		switch (CurrentScreen)
		{
		case MainMenuScreen.Intro:
			ScreenIntro();
			break;
		case MainMenuScreen.TypeSelection:
			ReturnToStart();
			break;
		case MainMenuScreen.PlayerSelection:
			ScreenPlayerSelection();
			break;
		case MainMenuScreen.ModeSelection:
			ScreenModeSelection();
			break;
		case MainMenuScreen.SinglePlayerSelection:
			ScreenSinglePlayerSelection();
			break;
		case MainMenuScreen.SinglePlayerModeSelection:
			ScreenSinglePlayerModeSelection();
			break;
		}
	}

	public void IgnoreInput()
	{
		ignoreInput = true;
	}

	public void ListenInput()
	{
		ignoreInput = false;
	}

	protected virtual void ScreenIntro()
	{
		// IgnoreInput stops repeat presses while the hide sequence plays; some other caller must
		// call ListenInput afterwards.
		if (!ignoreInput && input.ButtonADown())
		{
			IgnoreInput();
			hideIntroSequencer.Play();
		}
	}

	public void GoToScreenTypeSelection()
	{
		GoToScreen(MainMenuScreen.TypeSelection);
	}

	public void GoToScreenTypeSelectionFromPlayerSelection()
	{
		// Sets the state directly instead of going through GoToScreen, so the fromPlayerSelection
		// variant of GoToTypeSelection runs rather than the default one.
		CurrentScreen = MainMenuScreen.TypeSelection;
		GoToTypeSelection(fromPlayerSelection: true);
	}

	public void GoToIntroScreen()
	{
		GoToScreen(MainMenuScreen.Intro);
	}

	private void ScreenSinglePlayerModeSelection()
	{
		// The else-if chain acts on one input per frame, with B (back) taking priority over A,
		// then left, then right.
		if (input.ButtonBDown())
		{
			GoToScreen(MainMenuScreen.SinglePlayerSelection);
		}
		else if (input.ButtonADown())
		{
			GoToScreen(MainMenuScreen.FadeLoadingSinglePlayer);
		}
		else if (input.GetLeftTriggred())
		{
			singlePlayerModeSelection.PreviousMode();
		}
		else if (input.GetRightTriggred())
		{
			singlePlayerModeSelection.NextMode();
		}
	}

	private void ScreenSinglePlayerSelection()
	{
		// These checks are independent. If A and B are both pressed in one frame, GoToScreen runs
		// twice and the screen ends on SinglePlayerModeSelection.
		if (input.ButtonBDown())
		{
			GoToScreen(MainMenuScreen.TypeSelection);
		}
		if (input.ButtonADown())
		{
			GoToScreen(MainMenuScreen.SinglePlayerModeSelection);
		}
		if (singlePlayer != null)
		{
			singlePlayer.Update();
		}
	}

	public void ToggleReady(int id, bool ready)
	{
		if (id < players.Count)
		{
			players[id].SetReady(ready);
		}
	}

	private void ReturnToStart()
	{
		if (ignoreInput)
		{
			return;
		}
		int playerCount = ReInput.players.playerCount;
		for (int i = 0; i < playerCount; i++)
		{
			// Any Rewired player can press B to go back. The IsPlaying check stops the sequence
			// from being restarted while it is running.
			if (ReInput.players.GetPlayer(i).GetButtonDown("ButtonB") && !TypeSelectionToIntroSequencer.IsPlaying)
			{
				IgnoreInput();
				TypeSelectionToIntroSequencer.Play();
			}
		}
	}

	private void ScreenPlayerSelection()
	{
		// Returns only when input is ignored and someone has joined; with zero players the join
		// logic still runs even while input is ignored.
		if (ignoreInput && players.Count >= 1)
		{
			return;
		}
		if (players.Count >= 2)
		{
			playerSelectionMessage.SetText("PRESS A TO VALIDATE");
		}
		else
		{
			playerSelectionMessage.SetText("NEED AT LEAST 2 PlAYERS");
		}
		// Joining and the ready check are skipped while the join UI's addPlayer is set.
		if (SingletonMB<JoinScreenUIManager>.Instance.GetCurrentJoinScreenUI().addPlayer == null)
		{
			bool allPlayersReady = true;
			if (players.Count >= 2)
			{
				foreach (OfflinePlayer player in players.Values)
				{
					if (!player.ready)
					{
						allPlayersReady = false;
					}
				}
			}
			int playerCount = ReInput.players.playerCount;
			for (int i = 0; i < playerCount; i++)
			{
				Player playerByIndex = ReInput.players.GetPlayer(i);
				// A Rewired player joins with A only if not already in the dictionary. The name is
				// one-based, e.g. Rewired id 0 becomes "Player1".
				if (playerByIndex.GetButtonDown("ButtonA") && !players.ContainsKey(playerByIndex.id) && SingletonMB<JoinScreenUIManager>.Instance.GetCurrentJoinScreenUI().ReadyToRemove())
				{
					AddPlayer("Player" + (playerByIndex.id + 1), playerByIndex.id);
				}
			}
			if (players.Count >= 2)
			{
				foreach (OfflinePlayer player in players.Values)
				{
					if (!player.ready)
					{
						allPlayersReady = false;
					}
				}
				// Worked case: with a delay of 1.0 and all players ready at t=10.0, the wait
				// starts at 10.0 and the screen changes on the first frame where Time.time is
				// above 11.0.
				if (allPlayersReady && !waitingForNextScreenAfterReady)
				{
					waitingForNextScreenAfterReady = true;
					waitStartTime = Time.time;
				}
				if (allPlayersReady && waitingForNextScreenAfterReady && Time.time - waitStartTime > delayBetweenReadyAndNextScreen)
				{
					GoToScreen(MainMenuScreen.ModeSelection);
					waitingForNextScreenAfterReady = false;
				}
				// In demo builds, the message is kept visible and the hold bar hidden until
				// everyone is ready and the delay has passed.
				if ((!allPlayersReady || !(Time.time - waitStartTime > delayBetweenReadyAndNextScreen)) && isDemo)
				{
					playerSelectionMessage.gameObject.SetActive(value: true);
					holdProgress.gameObject.SetActive(value: false);
				}
			}
		}
		// Keyboard shortcut: adds a player in the lowest free slot from 0 to 3 and marks it ready.
		// For example, with keys {0, 2} present it picks 1, and it does nothing once four players
		// exist.
		if (Input.GetKeyDown(KeyCode.Space))
		{
			if (players.Count < 4 && SingletonMB<JoinScreenUIManager>.Instance.GetCurrentJoinScreenUI().ReadyToRemove())
			{
				int id = Enumerable.Range(0, 4).First((int i) => !players.ContainsKey(i));
				AddPlayer("Player" + (id + 1), id);
				players[id].ToggleReady();
			}
		}
		// Runs last so players added this frame are updated too.
		foreach (OfflinePlayer player in players.Values)
		{
			if (player != null)
			{
				player.Update();
			}
		}
	}

	private void ScreenModeSelection()
	{
		if (input.ButtonBDown())
		{
			GoToScreen(MainMenuScreen.PlayerSelection);
		}
		else if (input.ButtonADown())
		{
			GoToScreen(MainMenuScreen.FadeLoading);
		}
		else if (input.GetLeftTriggred())
		{
			modeSelection.PreviousMode();
		}
		else if (input.GetRightTriggred())
		{
			modeSelection.NextMode();
		}
	}

	public void RemovePlayer(int index)
	{
		Debug.Log("Trying to remove Player " + base.name + " with id " + index);
		if (!players.ContainsKey(index))
		{
			Debug.LogWarning("player not found");
		}
		else {
			// Removal is allowed only on the player-selection screen and when the join UI reports
			// ReadyToRemove.
			if (CurrentScreen != MainMenuScreen.PlayerSelection || !SingletonMB<JoinScreenUIManager>.Instance.GetCurrentJoinScreenUI().ReadyToRemove())
			{
				return;
			}
			OfflinePlayer player = players[index];
			SingletonMB<InputManagerHolder>.Instance.RemovePlayerSkin(index);
			// The dictionary entry is removed after 0.2 s, the same delay used for the remove
			// animation and for destroying the model.
			StartCoroutine(RemovePlayer(index, 0.2f));
			modelHolder.playerPanelsOffline.Remove(player.MenuModel);
			SingletonMB<JoinScreenUIManager>.Instance.GetCurrentJoinScreenUI().StartRemovePlayer(player.MenuModel, true, 0.2f, false);
			Object.Destroy(player.MenuModel.gameObject, 0.2f);
			// Because removal is deferred, the dictionary still holds the leaving player here, so
			// a count of 1 means the last player is leaving and the menu plays its return to type
			// selection.
			if (players.Count == 1)
			{
				PlayerSelectionToTypeSelectionSequencer.Play();
			}
		}
	}

	/// <summary>
	/// Coroutine that waits the given delay before removing the entry, which keeps the player in
	/// the dictionary while its remove animation plays.
	/// </summary>
	public IEnumerator RemovePlayer(int index, float delay)
	{
		yield return new WaitForSeconds(delay);
		players.Remove(index);
	}

	[ContextMenu("AddPlayer")]
	[System.Obsolete]
	public void AddPlayer(string name, int index)
	{
		// A second join with the same id is ignored, so the sound and model spawn happen once per
		// id.
		if (players.ContainsKey(index))
		{
			Debug.Log("player already joined " + index);
			return;
		}
		PlaySound(addPlayerSoundEvent);
		OfflinePlayer offlinePlayer = new OfflinePlayer();
		offlinePlayer.PlayerId = index;
		offlinePlayer.Name = name;
		players[index] = offlinePlayer;
		PlayerInputMenu playerInputMenu = new PlayerInputMenu(index);
		offlinePlayer.SetInput(playerInputMenu);
		// A 3D menu model is spawned only on PlayerSelection. On other screens the player gets
		// input but no model.
		if (CurrentScreen != MainMenuScreen.SinglePlayerSelection && CurrentScreen == MainMenuScreen.PlayerSelection)
		{
			JoinScreenPlayer menuModel = modelHolder.SpawnOfflineCharacter(index, players.Count);
			offlinePlayer.SetMenuModel(menuModel);
		}
	}

	private void PlaySound(string name)
	{
		// Release after start lets FMOD free the one-shot instance once it has finished playing.
		EventInstance eventInstance = RuntimeManager.CreateInstance(name);
		eventInstance.start();
		eventInstance.release();
	}

	private void HoldButton()
	{
		// Worked case: with timeNeededOnHold at 2 and A held for 1.5 s, the ratio is 0.75. The int
		// cast is 1 only once the clamped ratio reaches 1.0, so the match starts only after a full
		// hold.
		float holdRatio = Mathf.Clamp01(input.ButtonATimePressed() / timeNeededOnHold);
		holdProgress.value = holdRatio;
		if ((int)holdRatio == 1)
		{
			GoToScreen(MainMenuScreen.FadeLoading);
		}
	}

	/// <summary>
	/// CurrentScreen is assigned after the branch, so the setup methods, including GoToStartMatch,
	/// still see the screen being left.
	/// </summary>
	public virtual void GoToScreen(MainMenuScreen screen)
	{
		switch (screen)
		{
		case MainMenuScreen.Intro:
			Reset();
			GoToIntro();
			break;
		case MainMenuScreen.TypeSelection:
			GoToTypeSelection();
			break;
		case MainMenuScreen.PlayerSelection:
			GoToPlayerSelection();
			break;
		case MainMenuScreen.ModeSelection:
			GoToModeSelection();
			break;
		case MainMenuScreen.FadeLoading:
		case MainMenuScreen.FadeLoadingSinglePlayer:
			GoToStartMatch();
			break;
		case MainMenuScreen.SinglePlayerSelection:
			GoToSinglePlayerSelection();
			break;
		case MainMenuScreen.SinglePlayerModeSelection:
			GoToSinglePlayerModeSelection();
			break;
		case MainMenuScreen.MatchMaking:
			modelHolder.LocalHolder.gameObject.SetActive(value: false);
			modelHolder.OnlineHolder.gameObject.SetActive(value: true);
			canvasTypeSelection.Show(state: false);
			SingletonMB<UIOnlineManager>.Instance.EnterOnlineSection();
			break;
		}
		CurrentScreen = screen;
	}

	protected void GoToIntro()
	{
		modelHolder.LocalHolder.gameObject.SetActive(value: false);
		modelHolder.OnlineHolder.gameObject.SetActive(value: false);
		modelHolder.SinglePlayerHolder.gameObject.SetActive(value: false);
		singlePlayerSkinSelection.gameObject.SetActive(value: false);
		introLogo.Hide();
		introPressA.transform.localScale = Vector3.zero;
		canvasIntro.SetActive(value: true);
		canvasTypeSelection.Show(state: false);
		modeSelection.gameObject.SetActive(value: false);
	}

	protected void GoToTypeSelection(bool fromPlayerSelection = false)
	{
		if (fromPlayerSelection)
		{
			modelHolder.LocalHolder.gameObject.SetActive(value: false);
			SingletonMB<JoinScreenUIManager>.Instance.GetCurrentJoinScreenUI().Reset();
		}
		modelHolder.OnlineHolder.gameObject.SetActive(value: false);
		modelHolder.SinglePlayerHolder.gameObject.SetActive(value: false);
		singlePlayerSkinSelection.gameObject.SetActive(value: false);
		canvasIntro.SetActive(value: false);
		if (!fromPlayerSelection)
		{
			typeSelectionLogo.StopIdleLoop();
			typeSelectionLogo.Hide();
			typeSelectionButtons.transform.localScale = Vector3.zero;
		}
		canvasTypeSelection.Show(state: true);
		modeSelection.gameObject.SetActive(value: false);
	}

	protected void GoToPlayerSelection()
	{
		modelHolder.LocalHolder.gameObject.SetActive(value: true);
		modelHolder.OnlineHolder.gameObject.SetActive(value: false);
		modelHolder.SinglePlayerHolder.gameObject.SetActive(value: false);
		modelHolder.LayoutUI.gameObject.SetActive(value: true);
		canvasIntro.SetActive(value: false);
		modeSelection.gameObject.SetActive(value: false);
		// Update stays paused until the join UI's hide-mode-selection sequence finishes.
		transitionBetweenMenuCoroutine = StartCoroutine(EndTransition(SingletonMB<JoinScreenUIManager>.Instance.GetCurrentJoinScreenUI().StartHideModeSelectionSequence()));
		foreach (OfflinePlayer player in players.Values)
		{
			// Returning here from mode selection disables every player's ready state, so all
			// players must ready up again.
			player.ReadyDisable();
		}
		holdProgress.value = 0f;
	}

	protected void GoToSinglePlayerSelection()
	{
		modelHolder.LocalHolder.gameObject.SetActive(value: false);
		modelHolder.OnlineHolder.gameObject.SetActive(value: false);
		modelHolder.SinglePlayerHolder.gameObject.SetActive(value: true);
		modelHolder.LayoutUI.gameObject.SetActive(value: false);
		singlePlayerModeSelection.gameObject.SetActive(value: false);
		singlePlayerSkinSelection.gameObject.SetActive(value: true);
		canvasIntro.SetActive(value: false);
		canvasTypeSelection.Show(state: false);
		playerSelection.SetActive(value: false);
		modeSelection.gameObject.SetActive(value: false);
		canvasSinglePlayer.gameObject.SetActive(value: true);
		holdProgress.value = 0f;
	}

	protected void GoToSinglePlayerModeSelection()
	{
		modelHolder.LocalHolder.gameObject.SetActive(value: false);
		modelHolder.OnlineHolder.gameObject.SetActive(value: false);
		modelHolder.SinglePlayerHolder.gameObject.SetActive(value: true);
		modelHolder.LayoutUI.gameObject.SetActive(value: false);
		singlePlayerModeSelection.gameObject.SetActive(value: true);
		singlePlayerSkinSelection.gameObject.SetActive(value: false);
		canvasIntro.SetActive(value: false);
		canvasTypeSelection.Show(state: false);
		playerSelection.SetActive(value: false);
		modeSelection.gameObject.SetActive(value: false);
		canvasSinglePlayer.gameObject.SetActive(value: true);
		holdProgress.value = 0f;
	}

	protected void GoToModeSelection()
	{
		canvasIntro.SetActive(value: false);
		modeSelection.gameObject.SetActive(value: false);
		modeSelectionBG.gameObject.SetActive(value: true);
		// The background slides to local y 0 over 1.5 s with a bounce, and the same 1.5 is passed
		// to the show sequence.
		modeSelectionBG.rectTransform.DOLocalMoveY(0f, 1.5f).SetEase(Ease.OutBounce);
		transitionBetweenMenuCoroutine = StartCoroutine(EndTransition(SingletonMB<JoinScreenUIManager>.Instance.GetCurrentJoinScreenUI().StartShowModeSelectionSequence(1.5f)));
	}

	private IEnumerator EndTransition(IEnumerator transition)
	{
		// Runs the nested sequence to completion before clearing the field, which is what lets
		// Update run handlers again.
		yield return StartCoroutine(transition);
		transitionBetweenMenuCoroutine = null;
	}

	public void ModeSelectionBGSetActive(bool val)
	{
		modeSelectionBG.gameObject.SetActive(val);
	}

	protected void GoToStartMatch()
	{
		// CurrentScreen still holds the screen being left, so pressing A on single-player mode
		// selection reads the single-player selector and every other path reads the multiplayer
		// one.
		int currentModeId = (CurrentScreen == MainMenuScreen.SinglePlayerModeSelection ? singlePlayerModeSelection : modeSelection).GetCurrentModeId();
		MultiplayerModeData multiplayerModeData = gameModeInventory.MultiplayerModes[currentModeId];
		SingletonMB<GameType>.Instance.InitializeGameModeData(multiplayerModeData);
		// Reads the mode back from GameType, so the scene name comes from whatever data GameType
		// stored rather than the entry looked up above.
		multiplayerModeData = SingletonMB<GameType>.Instance.gameModeData;
		SingletonMB<GameType>.Instance.InitializeGameScene();
		string sceneName = SingletonMB<GameType>.Instance.GetSceneName(multiplayerModeData);
		// Match info lists one entry per joined player, in dictionary enumeration order, along
		// with the mode index.
		SingletonMB<MatchInfoHolder>.Instance.SetMatchInfo(sceneName, LoadingSceneMode.Additive, players.Values.Select((OfflinePlayer el) => el.GetPlayerMatchInfo()).ToList(), currentModeId);
		MMSingleton<LevelManager>.Instance.GotoLevel(sceneName, false);
	}
}
