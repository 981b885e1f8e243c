/*
 * Runs a logo's idle animation through an AnimationSequencerController. Each replay first kills
 * any running loop and restores the stored originalSize scale and zero rotation. Hide collapses
 * the scale to zero, and Reset stops the loop and restores the size.
 */
using BrunoMikoski.AnimationSequencer;
using DG.Tweening;
using UnityEngine;

namespace DralaLio.UI
{
    public class AnimatedLogo : MonoBehaviour
    {
        public Vector3 originalSize;
        public AnimationSequencerController idleLoopSequencer;

        public void PlayIdleLoop()
        {
            // Killing first keeps a second Play from starting while the previous loop is still
            // running.
            StopIdleLoop();
            transform.localScale = originalSize;
            transform.localEulerAngles = Vector3.zero;
            idleLoopSequencer.Play();
        }

        public void StopIdleLoop()
        {
            idleLoopSequencer.Kill(false);
        }

        public void Hide()
        {
            transform.localScale = Vector3.zero;
        }

        public void Reset()
        {
            StopIdleLoop();
            transform.localScale = originalSize;
        }
    }
}
