/*
 * Lays out the join screen, where each joined player gets a column of the 1920-wide screen. Every
 * player has two backgrounds from the same prefab: a visible one in playerBackground that tweens,
 * and an inactive twin at the same index in playerBackgroundBis. The twin snaps at once to the
 * target rect, so its playerAnchor gives the model's final spot before any tween ends. Outside
 * single-player, three or fewer players leave one extra column for instructionBackground. Adds and
 * removes share the single addPlayer handle, and offline adds that arrive while it is busy wait in
 * playerWaiting until AddPlayer drains them. The class also runs the show and hide sequences of
 * the mode-selection screen, which builds per-player panels with hidden copies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

namespace DralaLio.UI
{
    
    /// <summary>
    /// Holds the color and player of an offline add request that waits in playerWaiting until the
    /// running add finishes.
    /// </summary>
    public class AddPlayer:UnityEngine.Object
    {
        public Color color;
        public JoinScreenPlayer player;

        public AddPlayer(Color color, JoinScreenPlayer player)
        {
            this.color = color;
            this.player = player;
        }
    }
    
    public class JoinScreenUI : MonoBehaviour
    {
        /// <summary>
        /// Durations: transitionTime resizes existing columns, joinTime reveals or removes one
        /// column, and playerSpawnTime reveals the model and its parameters. Passing skipAnim to
        /// AddPlayer makes all three zero.
        /// </summary>
        public float transitionTime;
        public float joinTime;
        public float playerSpawnTime;
        public PlayerJoinScreenBackground playerBackgroundPrefab;
        /// <summary>
        /// Fills the extra column that exists while three or fewer players are shown.
        /// </summary>
        public PlayerJoinScreenBackground instructionBackground;
        /// <summary>
        /// Must stay index-aligned with playerBackgroundBis, because removals find a twin by the
        /// index of its visible partner.
        /// </summary>
        public List<PlayerJoinScreenBackground> playerBackground;
        public List<PlayerJoinScreenBackground> playerBackgroundBis;
        
        /// <summary>
        /// Parent transform for each mode-selection slot, used in the order of the players
        /// dictionary.
        /// </summary>
        public List<RectTransform> modeSelectionPlayerPanelsPositions;
        public List<ModeSelectionPlayerPanel> modeSelectionPlayerPanels;
        public List<ModeSelectionPlayerPanel> modeSelectionPlayerPanelsBis;
        public ModeSelectionPlayerPanel modeSelectionPlayerPanelPrefab;
        public Image modeSelectionBackground;
        public UIModeSelection modeSelection;

        public PostCardManager postCardManager;

        public Sequence showModeSelectionSequence;

        /// <summary>
        /// Non-null while an add or remove coroutine runs. Callers test it through ReadyToRemove
        /// before removing.
        /// </summary>
        public Coroutine addPlayer;
        /// <summary>
        /// First-in, first-out queue. Each finished AddPlayer starts entry 0.
        /// </summary>
        public List<AddPlayer> playerWaiting;

        public void Reset()
        {
            // Stops the running add or remove, then destroys every background under this object,
            // inactive twins included, because of the true argument.
            if (addPlayer != null)
            {
                StopCoroutine(addPlayer);
            }

            playerBackground.Clear();
            playerBackgroundBis.Clear();
            
            PlayerJoinScreenBackground[] backgrounds = GetComponentsInChildren<PlayerJoinScreenBackground>(true);
            foreach (var back in backgrounds)
            {
                Destroy(back.gameObject);
            }

            addPlayer = null;
        }

        public void ResetBackgroundPlaceHolder()
        {
            RectTransform bgRect = instructionBackground.GetComponent<RectTransform>();
            // Restores the full-screen 1920x1080 instruction rect, which is the layout with no
            // player columns.
            bgRect.sizeDelta = new Vector2(1920, 1080);
            bgRect.anchoredPosition = Vector3.zero;
        }

        public void StopAddPlayerCoroutine()
        {
            if (addPlayer != null)
            {
                StopCoroutine(addPlayer);
                addPlayer = null;
            }
        }
        

        [ContextMenu("add")]
        public Coroutine StartAddPlayer(Color color, JoinScreenPlayer player, bool offline = true, bool skipAnim = false)
        {
            // When offline and busy, the request is queued and the running coroutine is returned
            // so the caller can wait on it. An online request always starts at once and replaces
            // the handle.
            if (addPlayer != null && offline)
            {
                AddPlayer newPlayer = new AddPlayer(color, player);
                playerWaiting.Add(newPlayer);
                
                return addPlayer;
            }
            
            return addPlayer = StartCoroutine(AddPlayer(color, player, offline, skipAnim:skipAnim));
        }
        
        public bool ReadyToRemove()
        {
            return addPlayer == null;
        }

        public Coroutine StartRemovePlayer(JoinScreenPlayer player, bool offline = true, float delay = 0, bool force = false)
        {
            // A non-forced remove while busy does nothing and returns the running coroutine, so
            // the caller has to retry later. Forcing starts the remove anyway and overwrites the
            // handle.
            if (addPlayer != null && !force)
            {
                return addPlayer;
            }

            addPlayer = StartCoroutine(RemovePlayer(player,offline,delay, force));
            return addPlayer;
        }

        public void StartRemoveAllPlayer(JoinScreenPlayer player, bool offline = true, float delay = 0)
        {
            // Leaves the addPlayer handle untouched, so several removals can run side by side, yet
            // each non-forced one still clears the handle when it ends.
            StartCoroutine(RemovePlayer(player, offline, delay));
        }

        public IEnumerator RemovePlayer(JoinScreenPlayer player, bool offline = true, float delay = 0, bool force = false)
        {
            
            yield return new WaitForSeconds(delay);
            
            // Forcing removes the column at once, with no tween and no relayout of the remaining
            // columns.
            if (force)
            {
                // The index is read before Remove, because Remove shifts the list and the twin at
                // that same index has to go too.
                int index = playerBackground.IndexOf(player.playerJoinScreenBackground);
                if (offline)
                {
                    playerBackground.Remove(player.playerJoinScreenBackground);
                    playerBackgroundBis.RemoveAt(index);
                }
                else
                {
                    // Online backgrounds are found by peer id, and every match is removed from
                    // both lists.
                    RemoveBackgroundFromPeerId(player.GetPlayerId());
                }
                Destroy(player.playerJoinScreenBackground.gameObject);
                
                addPlayer = null;
            }
            else
            {
                if (player.playerJoinScreenBackground != null)
                {
                    // When the removal tween completes, it destroys the visible background and the
                    // twin at the matching index.
                    player.playerJoinScreenBackground.StartTweenRemove(joinTime).OnComplete(() =>
                    {
                        int bisIndex = playerBackground.IndexOf(player.playerJoinScreenBackground);
                        Destroy(player.playerJoinScreenBackground.gameObject);
                        Destroy(playerBackgroundBis[bisIndex].gameObject);
                    });
                }
                // Captured before the wait, so the twin index still matches the list as it was
                // when the removal began.
                int index = playerBackground.IndexOf(player.playerJoinScreenBackground);
                yield return new WaitForSeconds(joinTime);
                if (offline)
                {
                    playerBackground.Remove(player.playerJoinScreenBackground);
                    playerBackgroundBis.RemoveAt(index);
                }
                else
                {
                    RemoveBackgroundFromPeerId(player.GetPlayerId());
                }
                
                // Re-tweens the remaining columns to the widths for the new count.
                UpdatePos(offline);
                
                addPlayer = null;
            }

            
        }

        public void RemoveBackgroundFromPeerId(int peerId)
        {
            // Matches are collected first and removed afterwards, so neither list changes while it
            // is being scanned. No match leaves both lists as they were, and duplicates are all
            // removed.
            List<PlayerJoinScreenBackground> toRemove = new List<PlayerJoinScreenBackground>();

            for (int i = 0; i < playerBackground.Count; i++)
            {
                if (playerBackground[i].playerId == peerId)
                {
                    toRemove.Add(playerBackground[i]);
                }
            }

            for (int j = 0; j < toRemove.Count; j++)
            {
                playerBackground.Remove(toRemove[j]);
                Destroy(toRemove[j].gameObject);
            }

            toRemove.Clear();
            
            for (int i = 0; i < playerBackgroundBis.Count; i++)
            {
                if (playerBackgroundBis[i].playerId == peerId)
                {
                    toRemove.Add(playerBackgroundBis[i]);
                }
            }

            for (int j = 0; j < toRemove.Count; j++)
            {
                playerBackgroundBis.Remove(toRemove[j]);
                Destroy(toRemove[j].gameObject);
            }
            
            toRemove.Clear();
        }

        /// <summary>
        /// Builds every column at once with no tweens, for example when restoring a known set of
        /// players.
        /// </summary>
        public void SpawnPlayersBackgrounds(List<JoinScreenPlayer> playersToAdd)
        {
            List<Vector3> pos = GeneratePosition(playersToAdd.Count);
            
            for (int i = 0; i < playersToAdd.Count; i++)
            {
                // Each player gets a visible background and an inactive twin with the same player
                // id.
                PlayerJoinScreenBackground newBg = Instantiate(playerBackgroundPrefab, transform);
                PlayerJoinScreenBackground bg = Instantiate(playerBackgroundPrefab, transform);

                newBg.playerId = playersToAdd[i].GetPlayerId();
                bg.playerId = playersToAdd[i].GetPlayerId();
                bg.gameObject.SetActive(false);

                playersToAdd[i].playerJoinScreenBackground = newBg;
                newBg.ArrowsSetActive(false);
                playersToAdd[i].readyCheckMark = newBg.readyValidation;
                playersToAdd[i].ShowArrows(false);
                
                
                newBg.GetComponent<Image>().color = InputManagerHolder.Instance.GetSkinFromIndex(playersToAdd[i].SkinId).colorPalette.mainUiColor;
                
                // Placing the background first among the siblings draws it behind its siblings.
                newBg.transform.SetAsFirstSibling();
                playerBackground.Add(newBg);
                playerBackgroundBis.Add(bg);

                
                
                RectTransform bgRect = newBg.GetComponent<RectTransform>();
                RectTransform biRect = bg.GetComponent<RectTransform>();
                
                bgRect.anchoredPosition3D = pos[i];
                biRect.anchoredPosition3D = pos[i];
                // With three or fewer players one column is spare. For example, 2 players give
                // 1920/3 = 640 px each, while 4 players give 1920/4 = 480 px. The twin copies the
                // visible background's height.
                if (playersToAdd.Count <= 3)
                {
                    bgRect.sizeDelta = new Vector2(1920/(playersToAdd.Count+1),bgRect.sizeDelta.y );
                    biRect.sizeDelta = new Vector2(1920/(playersToAdd.Count+1),bgRect.sizeDelta.y );
                }
                else
                {
                    bgRect.sizeDelta = new Vector2(1920/(playersToAdd.Count),bgRect.sizeDelta.y );
                    biRect.sizeDelta = new Vector2(1920/(playersToAdd.Count),bgRect.sizeDelta.y );
                }
                
            }
        }
        
        /// <summary>
        /// Adds one column in steps. It creates the pair, resizes the existing columns and the
        /// instruction column, places the model, waits transitionTime, reveals the new background
        /// over joinTime, then reveals the model and its parameters over playerSpawnTime. Finally
        /// it clears the handle and, 0.6 s later, starts the next queued add.
        /// </summary>
        public IEnumerator AddPlayer(Color color, JoinScreenPlayer player, bool offline = true, bool skipAnim = false)
        {
            
            PlayerJoinScreenBackground newBg = Instantiate(playerBackgroundPrefab, transform);
            PlayerJoinScreenBackground bg = Instantiate(playerBackgroundPrefab, transform);

            // The peer id is set only online, because RemoveBackgroundFromPeerId is the only
            // lookup by id. Offline backgrounds keep the prefab's value.
            if (!offline)
            {
                 newBg.playerId = player.GetPlayerId();
                 bg.playerId = player.GetPlayerId();
            }
            
            bg.gameObject.SetActive(false);
            newBg.gameObject.SetActive(false);
            newBg.paramHolder.gameObject.SetActive(false);

            player.playerJoinScreenBackground = newBg;
            player.leftArrow = newBg.leftArrow;
            player.rightArrow = newBg.rightArrow;
            player.readyCheckMark = newBg.readyValidation;
            
            newBg.GetComponent<Image>().color = color;
            // Index 1 fixes where the new background sits in the drawing order among its siblings.
            newBg.transform.SetSiblingIndex(1);
            playerBackground.Add(newBg);
            playerBackgroundBis.Add(bg);

            List<Vector3> pos = GeneratePosition(playerBackground.Count);

            float duration = transitionTime;
            if (skipAnim) duration = 0;
            
            // Example in multiplayer with 2 players: count becomes 3, each column is 640 px, and
            // the instruction column tweens to pos[2] = (1280,0,0). With 4 players, count stays 4
            // and the instruction column is not moved.
            int count = playerBackground.Count;
            if (playerBackground.Count <= 3 && !MainMenuUI.Instance.isSinglePlayer)
            {
                count++;
                if (!MainMenuUI.Instance.isSinglePlayer) instructionBackground.StartTweenSize(pos[count-1],1920/count, duration, false);
                
            }
            for (int i = 0; i < playerBackground.Count; i++)
            {
                // The newest background is skipped because StartTweenReveal brings it in at its
                // slot later.
                if (i != playerBackground.Count - 1)
                {
                    playerBackground[i].StartTweenSize(pos[i],1920/count, duration, false);
                }
                // Twins are snapped at once, so that their anchors already show the final layout.
                var b = playerBackgroundBis[i].GetComponent<RectTransform>();
                b.sizeDelta = new Vector2(1920/count, b.sizeDelta.y);
                b.anchoredPosition3D = pos[i];
            }

            ModelHolderJoinScreen.Instance.UpdatePos(duration, true, offline);

            // The model goes to the newest twin's anchor, the last entry, passing through screen
            // space with Camera.main and then pushed 1 unit along z.
            List<Vector3> playerPos = GeneratePlayerPosition();
            Vector2 playerScreenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, playerPos[playerPos.Count-1]);
            player.gameObject.transform.position = Camera.main.ScreenToWorldPoint(playerScreenPos) + new Vector3(0,0,1f);
            // The first player has no columns to move aside, so the resize wait is skipped.
            if (playerBackground.Count != 1)
            {
                yield return new WaitForSeconds(duration);
            }

            duration = joinTime;
            if (skipAnim) duration = 0;
            
            newBg.gameObject.SetActive(true);
            newBg.StartTweenReveal(pos[playerBackground.Count-1],1920/count, duration);
            
            yield return new WaitForSeconds(duration);
            
            player.gameObject.SetActive(true);
            newBg.paramHolder.gameObject.SetActive(true);
            
            duration = playerSpawnTime;
            if (skipAnim) duration = 0;
            player.StartTweenReveal(duration);
            newBg.StartTweenParamReveal(duration);
            
            // The handle is cleared before the 0.6 s pause, so an add requested during that pause
            // starts at once instead of queuing.
            addPlayer = null;
            yield return new WaitForSeconds(0.6f);
            if (playerWaiting.Count > 0)
            {
                // StartAddPlayer's defaults make every queued entry resume as offline and
                // animated.
                StartAddPlayer(playerWaiting[0].color, playerWaiting[0].player);
                playerWaiting.RemoveAt(0);
            }
        }

        /// <summary>
        /// Returns the left x offsets of equal columns. For example, 2 players in multiplayer give
        /// 3 slots with a step of 1920/3 = 640, so the offsets are 0, 640 and 1280. A count of 0
        /// gives an empty list.
        /// </summary>
        public List<Vector3> GeneratePosition(int count)
        {
            List<Vector3> pos = new List<Vector3>();
            if (count > 0)
            {
                if (count <= 3 && !MainMenuUI.Instance.isSinglePlayer) count++;
                // The division is between integers, so for example 7 columns step by 274 px.
                float step = 1920/ count;
                for (int i = 0; i < count; i++)
                {
                    pos.Add(new Vector3(step * i,0,0));
                }
            }

            return pos;
        }

        /// <summary>
        /// Gives the world position of each twin's anchor, in the same order as the players'
        /// columns.
        /// </summary>
        public List<Vector3> GeneratePlayerPosition()
        {
            List<Vector3> pos = new List<Vector3>();

            for (int i = 0; i < playerBackgroundBis.Count; i++)
            {
                pos.Add(playerBackgroundBis[i].playerAnchor.transform.position);
            }

            return pos;
        }

        /// <summary>
        /// Lays the columns out again after a removal and moves the instruction column to the last
        /// slot.
        /// </summary>
        public void UpdatePos( bool offline = true)
        {
            List<Vector3> pos = GeneratePosition(playerBackground.Count);
            
            int count = playerBackground.Count;
            // Here the extra column is added whenever three or fewer remain, with no single-player
            // check.
            if (count <= 3)
            {
                count++;
            }
            for (int i = 0; i < playerBackground.Count; i++)
            {
                if (i != playerBackground.Count)
                {
                    playerBackground[i].StartTweenSize(pos[i], 1920/count, transitionTime, false);
                }

                var b = playerBackgroundBis[i].GetComponent<RectTransform>();
                b.sizeDelta = new Vector2(1920/count, b.sizeDelta.y);
                b.anchoredPosition3D = pos[i];
            }
            
            // With no players left, pos is empty and count is 1, so the instruction column tweens
            // to the origin at the full 1920 px.
            if (pos.Count > 0) instructionBackground.StartTweenSize(pos[count-1],1920/count, transitionTime, false);
            else instructionBackground.StartTweenSize(Vector3.zero,1920/count, transitionTime, false);
            
            ModelHolderJoinScreen.Instance.UpdatePos(transitionTime,false,  offline);
        }

        public void ClearBackgrounds()
        {
            // Destroys both lists' objects and empties the lists, but leaves the running coroutine
            // and the queue untouched.
            for (int i = 0; i < playerBackground.Count; i++)
            {
                Destroy(playerBackground[i].gameObject);
            }
            
            for (int i = 0; i < playerBackgroundBis.Count; i++)
            {
                Destroy(playerBackgroundBis[i].gameObject);
            }
            playerBackground.Clear();
            playerBackgroundBis.Clear();
        }
        
        public void SpawnModeSelectionPlayerPanels()
        {
            SpawnModeSelectionPlayerPanels(PlayerSelection.Instance.players);
        }

        /// <summary>
        /// Each player gets a visible panel and an inactive copy under slot i, taken in the
        /// dictionary's enumeration order. This needs at least as many slot transforms as there are
        /// players.
        /// </summary>
        public void SpawnModeSelectionPlayerPanels(Dictionary<int, OfflinePlayer> players)
        {
            modeSelectionPlayerPanels = new List<ModeSelectionPlayerPanel>();
            modeSelectionPlayerPanelsBis = new List<ModeSelectionPlayerPanel>();
            int i = 0;
            foreach (var itemId in players.Keys)
            {
                ModeSelectionPlayerPanel modeSelectionPlayerPanel =
                    Instantiate(modeSelectionPlayerPanelPrefab,
                        modeSelectionPlayerPanelsPositions[i]);
                
                ModeSelectionPlayerPanel modeSelectionPlayerPanelBis = Instantiate(modeSelectionPlayerPanelPrefab,
                    modeSelectionPlayerPanelsPositions[i]);

                // i%2 == 1 passes true for slots 1 and 3.
                modeSelectionPlayerPanel.Initialize(i%2 == 1, itemId, players[itemId].MenuModel);
                modeSelectionPlayerPanelBis.Initialize(i%2 == 1, itemId, players[itemId].MenuModel);
                
                modeSelectionPlayerPanels.Add(modeSelectionPlayerPanel);
                modeSelectionPlayerPanelsBis.Add(modeSelectionPlayerPanelBis);
                    
                modeSelectionPlayerPanelBis.gameObject.SetActive(false);
                // The hidden copy's anchor later gives the target that Reveal uses.
                modeSelectionPlayerPanel.hiddenCopy = modeSelectionPlayerPanelBis;
                
                i++;
            }

            for (int j = 0; j < modeSelectionPlayerPanels.Count; j++)
            {
                modeSelectionPlayerPanels[j].Reset();
            }
            ShowModeSelectionPlayerPanels();
        }

        public void ShowModeSelectionPlayerPanels()
        {
            for (int i = 0; i < modeSelectionPlayerPanels.Count; i++)
            {
                modeSelectionPlayerPanels[i].gameObject.SetActive(true);
                // Relies on the two panel lists being parallel, so panel i reveals toward its own
                // copy's anchor.
                modeSelectionPlayerPanels[i].Reveal(modeSelectionPlayerPanelsBis[i].playerAnchor.transform.position);
            }
        }

        public void HideModeSelectionPlayerPanels()
        {
            for (int i = 0; i < modeSelectionPlayerPanels.Count; i++)
            {
                modeSelectionPlayerPanels[i].Hide();
            }
        }

        /// <summary>
        /// Does anything only when panels exist or the game is single-player. Multiplayer hides and
        /// destroys the panels, while single-player just waits 0.4 s. Then player selection
        /// returns, the models go back to where they were, the overlay slides off, and input
        /// resumes.
        /// </summary>
        public IEnumerator StartHideModeSelectionSequence()
        {
            // we only hide the backgrounds if we play more than one
            if (modeSelectionPlayerPanels.Count > 0 || MainMenuUI.Instance.isSinglePlayer)
            {
                if (!MainMenuUI.Instance.isSinglePlayer) HideModeSelectionPlayerPanels();
                postCardManager.HideCard();
                if (MainMenuUI.Instance != null) MainMenuUI.Instance.modeSelection.PlayHideModeSelection();
                
                if (!MainMenuUI.Instance.isSinglePlayer)
                {
                    // The first panel's revealDuration is used as the wait for every panel.
                    yield return new WaitForSeconds(modeSelectionPlayerPanels[0].revealDuration);
                    for (int i = modeSelectionPlayerPanels.Count - 1; i >= 0; i--)
                    {
                        // The lists still hold these destroyed entries until the next spawn
                        // replaces both lists.
                        Destroy(modeSelectionPlayerPanels[i].gameObject);
                    }
                    for (int i = modeSelectionPlayerPanelsBis.Count - 1; i >= 0; i--)
                    {
                        Destroy(modeSelectionPlayerPanelsBis[i].gameObject);
                    }   
                }else
                {
                    yield return new WaitForSeconds(0.4f);
                }
                
                // We let the bg overlay remain
                MainMenuUI.Instance.modeSelectionBGOverlay.SetActive(true);
                MainMenuUI.Instance.playerSelection.ShowText();
                
                modeSelectionBackground.gameObject.SetActive(false);
                MainMenuUI.Instance.playerSelection.gameObject.SetActive(true);
                
                if (!MainMenuUI.Instance.isSinglePlayer)
                {
                    // we move back player model to their position
                    List<Vector3> playerPos = GeneratePlayerPosition();
                    for (int i = 0; i < modeSelectionPlayerPanels.Count; i++)
                    {
                        Vector2 playerScreenPos = RectTransformUtility.WorldToScreenPoint(Camera.main,playerPos[i]);
                        // Restores each model to its lastPos at unit scale.
                        modeSelectionPlayerPanels[i].playerModel.transform.position =
                            modeSelectionPlayerPanels[i].playerModel.lastPos;
                        modeSelectionPlayerPanels[i].playerModel.transform.localScale = Vector3.one;
                    }
                }
                else
                {
                    PlayerSelection.Instance.modelHolder.ShowPlayers();
                }
                   

                // The wait matches the 0.75 s slide, so input resumes only once the overlay has
                // finished moving.
                MainMenuUI.Instance.modeSelectionBGOverlay.transform.DOLocalMoveY(1359, 0.75f);
                yield return new WaitForSeconds(0.75f);

                if (MainMenuUI.Instance != null) MainMenuUI.Instance.ListenToInput();
            }
        }
        
        /// <summary>
        /// After the delay, swaps player selection for mode selection. Multiplayer spawns the
        /// panels, while single-player hides the models. It shows the postcard, waits for the
        /// panels' reveal in multiplayer, then enables the mode selection and input.
        /// </summary>
        public IEnumerator StartShowModeSelectionSequence(float delay)
        {
            yield return new WaitForSeconds(delay);
            if (MainMenuUI.Instance != null) MainMenuUI.Instance.HidePlayerSelectionText();
            modeSelectionBackground.gameObject.SetActive(true);
            MainMenuUI.Instance.modeSelectionBGOverlay.SetActive(false);
            
            MainMenuUI.Instance.modeSelection.PlayShowModeSelection();
            
            if (!MainMenuUI.Instance.isSinglePlayer)
            {
                SpawnModeSelectionPlayerPanels();
            }
            else
            {
                PlayerSelection.Instance.modelHolder.HidePlayers();
            }
            postCardManager.ShowCard(MainMenuUI.Instance.isSinglePlayer);

            if (MainMenuUI.Instance != null) MainMenuUI.Instance.modeSelection.gameObject.SetActive(true);
            
            if (!MainMenuUI.Instance.isSinglePlayer)
            {
                // Multiplayer needs at least one spawned panel, because the first panel's reveal
                // time sets this wait.
                yield return new WaitForSeconds(modeSelectionPlayerPanels[0].revealDuration);
            }

            modeSelection.gameObject.SetActive(true);
            
            MainMenuUI.Instance.ListenToInput();
        }
    }
}
