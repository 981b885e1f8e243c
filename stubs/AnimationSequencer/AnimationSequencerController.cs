// Stand-in for BrunoMikoski's AnimationSequencer plug-in: a component whose animation lasts `duration` seconds;
// Play invokes onStart, runs it (IsPlaying), then invokes onFinished; the scene wires both as the editor did.
// With autoplayOnEnable it plays each time its object is enabled.
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace BrunoMikoski.AnimationSequencer
{
    public class AnimationSequencerController : MonoBehaviour
    {
        public float duration = 0.5f;
        public UnityEvent onStart = new UnityEvent();
        public UnityEvent onFinished = new UnityEvent();
        public bool autoplayOnEnable;
        private Sequence playing;

        private void OnEnable()
        {
            if (autoplayOnEnable)
            {
                Play();
            }
        }

        public bool IsPlaying => playing != null && playing.IsPlaying();

        public void Play()
        {
            Kill();
            onStart.Invoke();
            playing = DOTween.Sequence().AppendInterval(duration);
            playing.OnComplete(() =>
            {
                playing = null;
                onFinished.Invoke();
            });
        }

        public void Kill(bool complete = false)
        {
            if (playing != null)
            {
                Sequence sequence = playing;
                playing = null;
                sequence.Kill(complete);
            }
        }
    }
}
