/*
 * Screen-level wrapper for mode selection. It passes mode and difficulty changes, initialization
 * and the current mode id straight through to the UIModeSelection in modeSelection, and starts the
 * show and hide animation sequences on request. Hiding moves the object away instead of
 * deactivating it.
 */
using System.Collections.Generic;
using TMPro;
using DG.Tweening;
using UnityEngine;
using BrunoMikoski.AnimationSequencer;

namespace DralaLio.UI
{
    public class ModeSelection : MonoBehaviour
    {
        public UIModeSelection modeSelection;
        public AnimationSequencerController 
            showModeSelectionAnimationSequencer, 
            hideModeSelectionAnimationSequencer,
            showModeDescriptionSequence, 
            hideModeDescriptionSequence,
            hideDifficultySequence,
            showDifficultySequence;

        /// <summary>
        /// Only the world position changes, so the object stays active and can be brought back by
        /// moving or animating it again.
        /// </summary>
        public void Hide()
        {
            // Send it away
            transform.position = new Vector3(0f, 1300f, 0f);
        }

        public void PlayShowModeSelection()
        {
            showModeSelectionAnimationSequencer.Play();
        }

        public void PlayHideModeSelection()
        {
            hideModeSelectionAnimationSequencer.Play();
        }


        public void PreviousMode()
        {
            modeSelection.PreviousMode();
        }

        public void NextMode()
        {
            modeSelection.NextMode();
        }

        public void IncreaseDifficulty()
        {
            modeSelection.IncreaseDifficulty();
        }

        public void DecreaseDifficulty()
        {
            modeSelection.DecreaseDifficulty();
        }



        /// <summary>
        /// The mode list is handed on as is; this class keeps no copy.
        /// </summary>
        public void Init(List<GameModeData> availableModes)
        {
            modeSelection.Init(availableModes);
        }

        public int GetCurrentModeId()
        {
            return modeSelection.GetCurrentModeId();
        }
    }
}
