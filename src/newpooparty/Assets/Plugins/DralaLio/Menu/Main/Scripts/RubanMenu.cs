/*
 * Controls the main menu ribbon: Hide collapses the logo and buttons to zero scale and empties the
 * ribbon fill, two animation sequencers play it in from or back to the intro, and button enabling
 * is passed through.
 */
using BrunoMikoski.AnimationSequencer;


using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace DralaLio.UI
{
	public class RubanMenu : MonoBehaviour
	{
		[SerializeField]
		private AnimatedLogo logo;
		[SerializeField]
		private ButtonManager buttons;
		[SerializeField]
		private Image ruban;

		public AnimationSequencerController showRubanfromIntroAnimationSequencer;
		public AnimationSequencerController hideRubantoIntroAnimationSequencer;

		public void Hide()
		{
			logo.transform.localScale = Vector3.zero;
			buttons.transform.localScale = Vector3.zero;
			ruban.fillAmount = 0;
		}

		/// <summary>
		/// True while either sequencer is running.
		/// </summary>
		public bool IsTransitionPlaying(){ return showRubanfromIntroAnimationSequencer.IsPlaying || hideRubantoIntroAnimationSequencer.IsPlaying; }
		
		public void PlayShowRubanIntro()
		{
			showRubanfromIntroAnimationSequencer.Play();
		}

		public void PlayHideRubanIntro()
		{
			hideRubantoIntroAnimationSequencer.Play();
		}

		public void DisableButtons()
		{
			buttons.DisableButtons();
		}

		public void EnableButtons()
		{
			buttons.EnableButtons();
		}
	}
}
