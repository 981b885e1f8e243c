/*
 * Runs the local join screen, where up to four slots (ids 0 to 3) are filled by controllers or
 * bots before play starts. The players dictionary maps slot id to OfflinePlayer and availableIds
 * holds the free slots, and AddPlayer and RemovePlayer keep the two in step. OpenPlayerSelection
 * resets both. On each call, OnUpdate polls every Rewired player for A (join, or hold to start), Y
 * and X (add or remove a bot, multiplayer only) and B (leave when no human has joined). UpdateText
 * and ToggleShouldHoldStart decide whether the hold-to-start bar is live and which localized
 * prompt is shown.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DralaLio.UI
{
    public class PlayerSelection : SingletonMB<PlayerSelection>
    {
        public TextMeshProUGUI playerSelectionMessage;
        public ModelHolderJoinScreen modelHolder;
        /// <summary>
        /// Keyed by slot id, not by Rewired player id; the controller is stored in each entry's
        /// InputIndex, which is -1 for bots.
        /// </summary>
        public Dictionary<int, OfflinePlayer> players = new Dictionary<int, OfflinePlayer>();
        /// <summary>
        /// Free slots in hand-out order: every join takes the first element.
        /// </summary>
        public List<int> availableIds = new List<int>() { 0, 1, 2, 3 };
        public GameObject NeedTwoPlayerText, ValidatePlayerText;

        public FMODUnity.EventReference addPlayerSoundEvent, removePlayerSoundEvent, pressB, pressUI, holdA;

        protected override void Initialize()
        {
            // The dictionary is only replaced when it is null, so entries already present survive
            // initialization.
            if (players == null)
            {
                players = new Dictionary<int, OfflinePlayer>();
            }
        }

        public void OpenPlayerSelection()
        {
            // Both collections are reset together so that slot ids and free slots stay consistent.
            players = new Dictionary<int, OfflinePlayer>();
            availableIds = new List<int>() { 0, 1, 2, 3 };
            // Called before the bar is emptied so that the prompt term and bot hints are refreshed
            // for the empty roster.
            ToggleShouldHoldStart(false);
            holdStartFill.fillAmount = 0;
            // In single player the bot hint object is hidden, though its add and remove parts are
            // still set to shown inside it.
            if (MainMenuUI.Instance.isSinglePlayer)
            {
                botsText.gameObject.SetActive(false);
                botsText.ShowAddBots();
                botsText.ShowRemoveBots();
            }
            else
            {
                botsText.gameObject.SetActive(true);
            }
        }

        public BotInstructionUI botsText;
        public Image holdStartFill;

        public float fillSpeed;
        public float unFillSpeed;
        public bool shouldHoldStart;

        public I2.Loc.Localize holdToStartLoc;
        public BrunoMikoski.AnimationSequencer.AnimationSequencerController validateSequence;

        /// <summary>
        /// The hold bar is resolved first. Once it fills, the method returns, so no joins, bot
        /// changes or back presses are processed on the frame the screen switches.
        /// </summary>
        public void OnUpdate()
        {
            UpdateText();
            if (shouldHoldStart)
            {
                // oneTouching becomes true when any player holds A and moreThanOneTouching when a
                // second one does; shouldPlay flags a fresh press this frame.
                bool oneTouching = false;
                bool moreThanOneTouching = false;
                bool shouldPlay = false;
                for (int i = 0; i < ReInput.players.playerCount; i++)
                {
                    Player player = ReInput.players.GetPlayer(i);
                    if (player.GetButton("ButtonA"))
                    {
                        if (oneTouching)
                        {
                            moreThanOneTouching = true;
                        }

                        oneTouching = true;
                    }
                    if (player.GetButtonDown("ButtonA"))
                    {
                        shouldPlay = true;
                    }
                }

                // The hold sound starts on a fresh press by a lone holder, or whenever someone
                // holds A while the bar is still empty, for example after it has drained back to
                // 0.
                if ((shouldPlay && !moreThanOneTouching) || (oneTouching && holdStartFill.fillAmount <= 0))
                {
                    PlayContiniousSound(holdA.Guid);
                }

                if (oneTouching)
                {
                    // With fillSpeed 0.5 the bar fills after 2 seconds of holding; releasing
                    // drains it at unFillSpeed and stops the sound without a fade.
                    holdStartFill.fillAmount += fillSpeed * Time.deltaTime;
                    
                }
                else
                {
                    holdStartFill.fillAmount -= unFillSpeed * Time.deltaTime;
                    StopContiniousSound(holdA.Guid);
                }

                if (holdStartFill.fillAmount >= 1)
                {
                    shouldHoldStart = false;
                    PlaySound(pressUI.Guid);
                    validateSequence.Play();
                    MainMenuUI.Instance.GoToModeSelectionScreen();
                    return;
                }
            }
            else
            {
                // When holding is not allowed the bar keeps draining, so a partly filled bar
                // empties gradually instead of jumping to 0.
                holdStartFill.fillAmount -= unFillSpeed * Time.deltaTime;
            }

            // In single player only the first controller may join; in multiplayer any unassigned
            // controller can take the first free slot.
            if (players.Count <= 0 || !MainMenuUI.Instance.isSinglePlayer)
            {
                //Input management
                for (int i = 0; i < ReInput.players.playerCount; i++)
                {
                    Player player = ReInput.players.GetPlayer(i);
                    if (player.GetButtonDown("ButtonA"))
                    {
                        int playerCount = players.Count;

                        // Skipped if this controller already owns a slot, all four slots are
                        // taken, or the join screen UI is not ready.
                        if (IsControllerAssigned(player.id) || availableIds.Count <= 0 || !JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().ReadyToRemove())
                        {
                            continue;
                        }

                        // The name uses the current count plus one, while the slot is
                        // availableIds[0]. After removals, for example, the second joiner can be
                        // named Player2 yet sit in slot 0.
                        AddPlayer($"Player{playerCount + 1}", availableIds[0], player.id);
                    }
                }
            }

            if (!MainMenuUI.Instance.isSinglePlayer)
            {
                for (int i = 0; i < ReInput.players.playerCount; i++)
                {
                    Player player = ReInput.players.GetPlayer(i);
                    if (player.GetButtonDown("ButtonY"))
                    {
                        // Bots are capped at three, and each is marked ready at once so it never
                        // holds up the start.
                        if (GetBotCount() < 3)
                        {
                            int playerCount = players.Count;

                            if (playerCount >= 4 || availableIds.Count <= 0 || !JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().ReadyToRemove())
                            {
                                continue;
                            }
                            int id = availableIds[0];
                            AddPlayer($"Player{playerCount + 1}", id, -1, isPlayerBot: true);
                            players[id].ToggleReady();
                        }
                    }
                }

                for (int i = 0; i < ReInput.players.playerCount; i++)
                {
                    Player player = ReInput.players.GetPlayer(i);
                    if (player.GetButtonDown("ButtonX"))
                    {
                        // Removal only goes ahead while the join screen UI reports it is ready.
                        if (JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().ReadyToRemove())
                        {
                            RemoveBot();
                        }
                    }
                }
            }

            for (int i = 0; i < ReInput.players.playerCount; i++)
            {
                Player player = ReInput.players.GetPlayer(i);
                if (player.GetButtonDown("ButtonB"))
                {
                    // Back only works when no human is in the roster; any bots are force-removed
                    // first.
                    if (JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().ReadyToRemove() && GetPlayerCount() <= 0)
                    {                      
                        // RemovePlayer only schedules the dictionary removal through a delayed
                        // coroutine, so the dictionary is not changed while this loop enumerates
                        // it.
                        foreach (OfflinePlayer _player in players.Values)
                        {
                            RemovePlayer(_player.PlayerId, true);
                        }

                        PlaySound(pressB.Guid);
                        MainMenuUI.Instance.GoToMainMenuFromPlayerSelection();
                    }
                }
            }

            // Each non-null entry is updated last, after this frame's joins and removals.
            foreach (OfflinePlayer _player in players.Values)
            {
                if (_player != null)
                {
                    _player.Update();
                }
            }

        }


        /// <summary>
        /// In single player, availableIds.Count == 3 is the test for one taken slot, and readiness
        /// is read from slot 0's menu model. In multiplayer every entry, bots included, must be
        /// ready, with at least two entries and one human. For example, one ready human plus one
        /// bot is enough.
        /// </summary>
        public void UpdateText()
        {
            if (MainMenuUI.Instance.isSinglePlayer)
            {
                if (availableIds.Count == 3 && players[0].MenuModel.ready)
                {
                    shouldHoldStart = true;
                    holdToStartLoc.SetTerm("hold_start");
                }
                else if (availableIds.Count == 3)
                {
                    holdToStartLoc.SetTerm("to_validate");
                }
                else
                {
                    holdToStartLoc.SetTerm("join");
                }
            }
            else
            {
                bool allPlayersReady = true;
                foreach (var item in players.Values)
                {
                    if (!item.ready)
                    {
                        allPlayersReady = false;
                    }
                }

                if (allPlayersReady && players.Count >= 2 && GetPlayerCount() >= 1)
                {
                    ToggleShouldHoldStart(true);
                }
                else
                {
                    ToggleShouldHoldStart(false);
                }
            }

             
        }

       

        /// <summary>
        /// Same test as the multiplayer branch of UpdateText, but CheckIfAllPlayersReady ignores
        /// bots, and no human is required.
        /// </summary>
        public void UpdateHoldToStart()
        {
            if (CheckIfAllPlayersReady() && players.Count >= 2)
            {
                ToggleShouldHoldStart(true);
            }
            else
            {
                ToggleShouldHoldStart(false);
            }
            
        }

        /// <summary>
        /// In single player the argument is ignored and the state is recomputed as in UpdateText.
        /// In multiplayer the value is applied directly, and when it is false a full room of four
        /// shows the validate prompt instead of join.
        /// </summary>
        public void ToggleShouldHoldStart(bool value)
        {
            if (MainMenuUI.Instance.isSinglePlayer)
            {
                if (availableIds.Count == 3 && players[0].MenuModel.ready)
                {
                    shouldHoldStart = true;
                    holdToStartLoc.SetTerm("hold_start");
                }
                else if (availableIds.Count == 3)
                {
                    holdToStartLoc.SetTerm("to_validate");
                }
                else
                {
                    holdToStartLoc.SetTerm("join");
                }
            }
            else
            {
                shouldHoldStart = value;
                if (value)
                {
                    holdToStartLoc.SetTerm("hold_start");
                }
                else
                {
                    if (players.Count == 4)
                    {
                        holdToStartLoc.SetTerm("to_validate");
                    }
                    else
                    {
                        holdToStartLoc.SetTerm("join");
                    }
                }

                // The add-bot hint hides when the room is full or the three-bot cap is reached;
                // the remove-bot hint shows whenever any bot is present.
                if (players.Count == 4 || GetBotCount() == 3)
                {
                    botsText.HideAddBots();
                }
                else if (players.Count < 4 && GetBotCount() < 3)
                {
                    botsText.ShowAddBots();
                }

                if (GetBotCount() > 0)
                {
                    botsText.ShowRemoveBots();
                }
                else
                {
                    botsText.HideRemoveBots();
                }
            }
        }

        /// <summary>
        /// Bots are skipped, and an empty roster returns true.
        /// </summary>
        public bool CheckIfAllPlayersReady()
        {
            foreach (var item in players.Values)
            {
                if (!item.isBot)
                {
                    if (!item.ready)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Fills every free slot with a replacement bot. Unlike AddPlayer, it neither takes slots
        /// out of availableIds nor attaches the spawned model to the player.
        /// </summary>
        public void AddReplacementBot()
        {
            for (int i = 0; i < availableIds.Count; i++)
            {
                OfflinePlayer player = new OfflinePlayer
                {
                    PlayerId = availableIds[i],
                    Name = "Bot" + availableIds[i],
                    isBot = true,
                    isReplacementBot = true,
                    InputIndex = -1
                };

                this.players[availableIds[i]] = player;
                modelHolder.SpawnOfflineCharacter(availableIds[i], players.Count);
            }
        }

        /// <summary>
        /// Compares against InputIndex, which holds the Rewired player id for humans.
        /// </summary>
        public bool IsControllerAssigned(int id)
        {
            foreach (OfflinePlayer player in players.Values)
            {
                if (player.InputIndex == id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike CheckIfAllPlayersReady, bots count here; an empty roster returns true.
        /// </summary>
        public bool ArePlayersReady()
        {
            foreach (OfflinePlayer player in players.Values)
            {
                if (!player.ready)
                {
                    return false;
                }
            }

            return true;
        }

        public void HideText()
        {
            ValidatePlayerText.SetActive(false);
            NeedTwoPlayerText.SetActive(false);
        }

        public void ShowText()
        {
            NeedTwoPlayerText.SetActive(true);
        }

        /// <summary>
        /// Counts non-bot entries; together with GetBotCount it sums to players.Count.
        /// </summary>
        int GetPlayerCount()
        {
            List<OfflinePlayer> humanPlayers = new List<OfflinePlayer>();
            foreach (var item in players.Values)
            {
                if (!item.isBot)
                {
                    humanPlayers.Add(item);
                }
            }

            return humanPlayers.Count;
        }

        public int GetBotCount()
        {
            List<OfflinePlayer> botsPlayers = new List<OfflinePlayer>();
            foreach (var item in players.Values)
            {
                if (item.isBot)
                {
                    botsPlayers.Add(item);
                }
            }

            return botsPlayers.Count;
        }

        [ContextMenu("AddPlayer")]
        [System.Obsolete]
        public void AddPlayer(string name, int index, int inputIndex, bool isPlayerBot = false)
        {
            // A taken slot is rejected before anything changes, so a duplicate neither consumes a
            // slot nor plays the sound.
            if (players.ContainsKey(index))
            {
                Debug.Log("player already joined " + index);
                return;
            }

            availableIds.Remove(index);
            PlaySound(addPlayerSoundEvent.Guid);
            OfflinePlayer player = new OfflinePlayer
            {
                PlayerId = index,
                Name = name,
                isBot = isPlayerBot,
                InputIndex = inputIndex
            };

            this.players[index] = player;

            // Only humans get menu input bound to their Rewired id; bots keep inputIndex -1 and
            // get no input object.
            if (!isPlayerBot)
            {
                PlayerInputMenu input = new PlayerInputMenu(inputIndex);
                player.SetInput(input);
            }

            // players.Count is read after insertion, so the first joiner passes 1 and the fourth
            // passes 4.
            JoinScreenPlayer spawnedPlayer = modelHolder.SpawnOfflineCharacter(index, players.Count);
            player.SetMenuModel(spawnedPlayer);
        }

        /// <summary>
        /// Fills free slots in order until max bots are placed; for example, max 2 with free slots
        /// 1, 2, 3 fills slots 1 and 2. availableIds is left unchanged and no menu model is
        /// attached.
        /// </summary>
        public void FillRoomWithBots(int max = 4)
        {
            for (int i = 0; i < availableIds.Count; i++)
            {
                if (max <= 0)
                {
                    break;
                }

                OfflinePlayer player = new OfflinePlayer
                {
                    PlayerId = availableIds[i],
                    Name = "Bot" + availableIds[i],
                    isBot = true,
                    InputIndex = -1
                };

                this.players[availableIds[i]] = player;
                modelHolder.SpawnOfflineCharacter(availableIds[i], players.Count);
                max--;
            }
        }

        [ContextMenu("RemoveBots")]
        public void RemoveBot()
        {
            Debug.Log("REMOVE BOTS");
            List<OfflinePlayer> bots = new List<OfflinePlayer>();
            foreach (var item in players.Values)
            {
                if (item.isBot)
                {
                    bots.Add(item);
                }
            }

            if (bots.Count > 0)
            {
                // Removes the last bot met while enumerating the dictionary, which is not
                // necessarily the one added most recently.
                RemovePlayer(bots[bots.Count - 1].PlayerId);
            }
        }

        public void RemovePlayer(int index, bool force = false)
        {
            // Checked against the count before removal, so going from two players to one turns
            // hold-to-start off.
            if (players.Count <= 2)
            {
                ToggleShouldHoldStart(false);
            }
            Debug.Log($"Trying to remove Player {gameObject.name} with id {index}");
            if (!players.ContainsKey(index))
            {
                Debug.LogWarning("player not found");
                return;
            }

            // In single player the freed slot goes to the front, so the next joiner reuses it; in
            // multiplayer it goes to the back.
            if (MainMenuUI.Instance.isSinglePlayer && !availableIds.Contains(index))
            {
                availableIds.Insert(0, index);
            }
            else if (!availableIds.Contains(index))
            {
                availableIds.Add(index);
            }



            // force is the silent path used when the roster is cleared on B.
            if (!force)
            {
                PlaySound(removePlayerSoundEvent.Guid);
            }

            // Teardown happens only when forced, or when the join screen is current and ready.
            // Skin removal, the UI animation and model destruction all line up with the 0.3 second
            // delay of the dictionary removal.
            if (force || (MainMenuUI.Instance.CurrentScreen == MenuScreen.PlayerSelection && JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().ReadyToRemove()))
            {
                OfflinePlayer player = players[index];
                InputManagerHolder.Instance.RemovePlayerSkin(index);
                StartCoroutine(RemovePlayer(index, 0.3f));
                modelHolder.playerPanelsOffline.Remove(player.MenuModel);
                JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().StartRemovePlayer(player.MenuModel, true, 0.3f, force);
                Destroy(player.MenuModel.gameObject, 0.3f);
            }
        }

        /// <summary>
        /// Keeps the entry counted in players until its removal animation has had time to play.
        /// </summary>
        public IEnumerator RemovePlayer(int index, float delay)
        {
            yield return new WaitForSeconds(delay);

            players.Remove(index);
        }

        void PlaySound(FMOD.GUID soundGUID)
        {
            SoundManagerDralaLio.Instance.soundPlayer.PlaySound(soundGUID, false);
        }

        /// <summary>
        /// Plays the looping hold sound; StopContiniousSound cuts it without a fade-out.
        /// </summary>
        void PlayContiniousSound(FMOD.GUID soundGUID)
        {
            SoundManagerDralaLio.Instance.soundPlayer.PlayContiniousSound(soundGUID, false);
        }

        void StopContiniousSound(FMOD.GUID soundGUID)
        {
            SoundManagerDralaLio.Instance.soundPlayer.StopContiniousSoundNoFadeout(soundGUID);
        }
    }
}
