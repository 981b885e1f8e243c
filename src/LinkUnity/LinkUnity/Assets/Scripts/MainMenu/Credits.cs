/*
 * Shows and hides the credits panel through two animation sequencers and, every frame, scrolls a
 * ScrollRect from top to bottom in a loop. Two countdown timers form a small state machine.
 * timeToStartScroll holds the scroll at the top, timeToReset holds it at the bottom and then jumps
 * back to the top. PlayShowCredits arms the first pause, so it should run each time the panel
 * opens.
 */
using BrunoMikoski.AnimationSequencer;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Rewired;

namespace DralaLio.UI
{
    public class Credits : MonoBehaviour
    {
        public float scrollSpeed = 0.2f; // Speed of scrolling
        public float pauseTime = 1f; // Time before starting scroll
        public float pauseAtEnd = 2f; // Time before resetting scroll
        private bool scrolling = false; // Flag to control scrolling state

        public AnimationSequencerController showCreditsAnimationSequencer;
        public AnimationSequencerController hideCreditsAnimationSequencer;
        public ScrollRect scrollRect;

        public float timeToStartScroll;
        public float timeToReset;
        
        public void Hide()
        {
            // Moves the panel off to the side instead of deactivating it, so Update keeps running
            // while the panel is hidden.
            transform.position = new Vector3( 1800, 0, 0);
        }

        public bool IsTransitionPlaying()
        {
            return showCreditsAnimationSequencer.IsPlaying || hideCreditsAnimationSequencer.IsPlaying;
        }

        public void PlayShowCredits()
        {
            showCreditsAnimationSequencer.Play();
            scrollRect.verticalNormalizedPosition = 1;
            timeToStartScroll = pauseTime;
            // Clearing the reset timer sends Update into the start-pause branch on the next frame.
            timeToReset = 0;
        }
        
        public void Update()
        {
            // Handle timer to reset scroll
            if(timeToReset>0)
            {
                // While the end pause counts down, the reset branch takes priority and no
                // scrolling happens.
                timeToReset -= Time.deltaTime;
                if (timeToReset <= 0)
                {
                    scrollRect.verticalNormalizedPosition = 1;
                    timeToStartScroll = pauseTime;
                }
            }
            else
            {
                // Handle timer to start scroll
                if (timeToStartScroll > 0)
                {
                    timeToStartScroll -= Time.deltaTime;
                    return;
                }
                
                // Calculate new scroll position
                scrollRect.verticalNormalizedPosition -= scrollSpeed * Time.deltaTime;

                // Check if scroll has reached the end
                if (scrollRect.verticalNormalizedPosition <= 0)
                {
                    // This is set once, because the next frame enters the reset branch. With the
                    // defaults, each cycle is a 1 s pause, a 5 s scroll, a 2 s hold and then a
                    // jump back to the top.
                    timeToReset = pauseAtEnd; // Set pause time before reset
                }
            }
        }

        public void SelectScrollView()
        {
            Debug.Log("Selecting scroll view");
        }
        
        public void PlayHideCredits()
        {
            hideCreditsAnimationSequencer.Play();
        }
    }
}
