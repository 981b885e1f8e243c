/*
 * Drives a carousel for choosing a game mode and a bot difficulty. Init supplies the mode list.
 * UpdateModeDisplay then shows the selected mode's title and description and passes the previous,
 * current and next modes to the postcard manager. NextMode and PreviousMode move the index with
 * wrap-around and start the postcard manager's slide. They refresh the display at once and again
 * when the slide completes, and they refuse new switches while it plays. Difficulty is stored as
 * the set of active medal images, and each change also writes the matching bot level to the
 * GameType singleton.
 */
using System.Collections.Generic;
using BrunoMikoski.AnimationSequencer;
using DG.Tweening;
using FMODUnity;
using I2.Loc;
using DralaLio.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIModeSelection : MonoBehaviour
{
    #region Fields


    [Header("Transform")]
    public UIMenuArrow leftArrow;
    public UIMenuArrow rightArrow;

    public TextMeshProUGUI gameModeTitle;
    public TextMeshProUGUI gameModeDescription;

    public Localize gameModeTitleLoc;
    public Localize gameModeDescriptionLoc;

    public ModePostcard modePostcardPrefab;

    private List<GameModeData> availableModes;
    /// <summary>
    /// Index into availableModes, kept within 0 to Count-1 by the wrap-around in NextMode and
    /// PreviousMode.
    /// </summary>
    private int modeSelected;

    public PostCardManager postCardManager;
    public Sequence waitPostcardUpdate;
    public AnimationSequencerController hideSequence;

    [Header("Difficulty")]
    public Localize difficultyText;

    public Image bronzeMedal;
    public Image silverMedal;
    public Image goldMedal;

    [Header("Sounds")]
    public EventReference gameModeSwitch;
    public EventReference difficultySwitch;
    #endregion

    #region Methods
    public void Init(List<GameModeData> availableModes)
    {
        this.availableModes = availableModes;
    }

    /// <summary>
    /// Builds a new list of the base element type, so the caller's list itself is not kept.
    /// </summary>
    public void Init(List<MultiplayerModeData> availableModes)
    {
        this.availableModes = new List<GameModeData>();
        for (int i = 0; i < availableModes.Count; i++) {
            this.availableModes.Add(availableModes[i]);
        }
    }

    void OnEnable()
    {
        // Refreshes on every activation, and does nothing until Init has supplied modes.
        UpdateModeDisplay();
    }

    public void Reset()
    {
        modeSelected = 0;
        UpdateModeDisplay();
    }

    private void UpdateModeDisplay()
    {
        // A null or empty list leaves the display untouched, which also keeps the modulo below
        // from dividing by zero.
        if (availableModes != null && availableModes.Count > 0)
        {
            gameModeDescription.text = availableModes[modeSelected].gameModeDescription;
            gameModeTitle.text = availableModes[modeSelected].displayName;
            // The same strings serve both as direct text and as localization terms.
            gameModeTitleLoc.SetTerm(availableModes[modeSelected].displayName);
            gameModeDescriptionLoc.SetTerm(availableModes[modeSelected].gameModeDescription);
            List<GameModeData> displayedModes = new List<GameModeData>();

            // Neighbours wrap. With 4 modes and index 0, previous is 3 and next is 1. With a
            // single mode, all three entries are that mode.
            int previousMode = modeSelected - 1;
            if (previousMode < 0) {
                previousMode = availableModes.Count - 1;
            }

            displayedModes.Add(availableModes[previousMode]);
            displayedModes.Add(availableModes[modeSelected]);

            int nextMode = modeSelected + 1;
            nextMode %= availableModes.Count;
            displayedModes.Add(availableModes[nextMode]);

            postCardManager.UpdatePostCard(displayedModes);
        }
    }

    public void NextMode() {
        if (!CanPlayAnim()) {
            return;
        }

        PlaySound(gameModeSwitch.Guid);
        rightArrow.Animate();

        modeSelected++;
        modeSelected %= availableModes.Count;

        // The returned sequence gates CanPlayAnim. The display is refreshed now and again once the
        // sequence completes.
        waitPostcardUpdate = postCardManager.PreviousMode();

        UpdateModeDisplay();
        waitPostcardUpdate.OnComplete(UpdateModeDisplay);
    }

    public void PreviousMode() {
        if (!CanPlayAnim()) {
            return;
        }

        PlaySound(gameModeSwitch.Guid);

        leftArrow.Animate();

        modeSelected--;

        // Wraps to the last mode, so from 0 with 3 modes the index becomes 2.
        if (modeSelected < 0) {
            modeSelected = availableModes.Count - 1;
        }

        waitPostcardUpdate = postCardManager.NextMode();

        UpdateModeDisplay();
        waitPostcardUpdate.OnComplete(UpdateModeDisplay);
    }

    /// <summary>
    /// Medals stack: bronze alone is easy, bronze plus silver is medium, and all three are hard.
    /// Each call moves up at most one step. At hard, it sets the same values again.
    /// </summary>
    public void IncreaseDifficulty() {
        PlaySound(difficultySwitch.Guid);
        rightArrow.Animate();
        if (silverMedal.gameObject.activeSelf) {
            goldMedal.gameObject.SetActive(true);
            difficultyText.SetTerm("hard");
            SingletonMB<GameType>.Instance.botLevel = BotLevel.brave;
            return;
        }
        if (bronzeMedal.gameObject.activeSelf) {
            silverMedal.gameObject.SetActive(true);
            difficultyText.SetTerm("medium");
            SingletonMB<GameType>.Instance.botLevel = BotLevel.good;
        }
    }

    /// <summary>
    /// Removes the highest active medal. Bronze is never turned off here, so at easy only the sound
    /// and the arrow change.
    /// </summary>
    public void DecreaseDifficulty() {
        PlaySound(difficultySwitch.Guid);
        leftArrow.Animate();
        if (goldMedal.gameObject.activeSelf) {
            goldMedal.gameObject.SetActive(false);
            difficultyText.SetTerm("medium");
            SingletonMB<GameType>.Instance.botLevel = BotLevel.good;
            return;
        }
        if (silverMedal.gameObject.activeSelf) {
            silverMedal.gameObject.SetActive(false);
            difficultyText.SetTerm("easy");
            SingletonMB<GameType>.Instance.botLevel = BotLevel.dumb;
        }
    }

    /// <summary>
    /// Reads the difficulty back from the medals, highest first, so it matches the bot level
    /// written by the switch methods.
    /// </summary>
    public BotLevel GetCurrentDifficulty() {
        if (goldMedal.gameObject.activeSelf) {
            return BotLevel.brave;
        }

        if (silverMedal.gameObject.activeSelf) {
            return BotLevel.good;
        }

        return BotLevel.dumb;
    }
    
    public int GetCurrentModeId() {
        return modeSelected;
    }

    /// <summary>
    /// Returns false while the last switch's postcard sequence is playing, so rapid presses cannot
    /// overlap slides. The difficulty methods do not check this.
    /// </summary>
    public bool CanPlayAnim() {
        if(waitPostcardUpdate != null && waitPostcardUpdate.IsPlaying()) {
            return false;
        }

        return true;
    }

    private void PlaySound(FMOD.GUID soundGUID) {
        SingletonMB<SoundManagerDralaLio>.Instance.soundPlayer.PlaySound(soundGUID, false);
    }

    #endregion
}
