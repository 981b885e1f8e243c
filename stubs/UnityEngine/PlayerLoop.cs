// Stand-in for Unity's player loop, Time and coroutines: the host calls PlayerLoop.RunFrame once a frame;
// it reads input, calls Start and Update, resumes coroutines, moves tweens and destroys what was destroyed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Unlike Unity, where deltaTime follows real elapsed time and varies by frame, this stub
        /// keeps a fixed step that RunFrame adds to Time.time, so a WaitForSeconds(0.5f) begun at
        /// time 0 resumes on frame 30, when time reaches 30/60.
        /// </summary>
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal float resumeTime;
        internal int stepFrame;
        internal bool stopped;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public static class PlayerLoop
    {
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object target, float time)> toDestroy = new List<(Object, float)>();

        // For the host: destroys every object and brings time, input, tweens, sound and settings back to the start.
        public static void Reset()
        {
            foreach (GameObject root in GameObject.roots.ToList())
            {
                root.DestroyNow();
            }
            coroutines.Clear();
            toDestroy.Clear();
            Time.time = 0;
            Time.frameCount = 0;
            Input.BeginFrame();
            Rewired.ReInput.Reset();
            DG.Tweening.DOTween.KillAll();
            FMODUnity.RuntimeManager.Reset();
            I2.Loc.LocalizationManager.CurrentLanguage = "English";
            PlayerPrefs.DeleteAll();
        }

        // Runs one frame of the game.
        public static void RunFrame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            Rewired.ReInput.BeginFrame(Time.deltaTime);
            Input.BeginFrame();

            List<Behaviour> behaviours = ActiveBehaviours();
            foreach (Behaviour behaviour in behaviours)
            {
                if (!behaviour.started && behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            }
            foreach (Behaviour behaviour in behaviours)
            {
                if (behaviour.started && behaviour.isActiveAndEnabled)
                {
                    behaviour.Call("Update");
                }
            }
            ResumeCoroutines(false);
            DG.Tweening.DOTween.Update(Time.deltaTime);
            ResumeCoroutines(true);

            foreach ((Object target, float time) in toDestroy.ToList())
            {
                if (time <= Time.time + 0.0001f)
                {
                    toDestroy.Remove((target, time));
                    if (!target.destroyed)
                    {
                        target.DestroyNow();
                    }
                }
            }
        }

        private static List<Behaviour> ActiveBehaviours()
        {
            return GameObject.AllInHierarchy().Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<Behaviour>().ToList();
        }

        internal static void ScheduleDestroy(Object target, float time)
        {
            toDestroy.Add((target, time));
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in coroutines.Where(c => c.owner == (object)owner))
            {
                coroutine.stopped = true;
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.stopped || coroutine.done)
                {
                    coroutines.Remove(coroutine);
                    continue;
                }
                // WaitForEndOfFrame resumes in the pass after tweens update, since nothing is
                // rendered here, whereas Unity resumes it after the frame's rendering.
                bool ready = coroutine.waitingFor switch
                {
                    WaitForEndOfFrame => endOfFrame,
                    WaitForSeconds => !endOfFrame && coroutine.stepFrame < Time.frameCount && Time.time + 0.0001f >= coroutine.resumeTime,
                    Coroutine inner => !endOfFrame && (inner.done || inner.stopped),
                    _ => !endOfFrame && coroutine.stepFrame < Time.frameCount
                };
                if (ready)
                {
                    Step(coroutine);
                }
            }
        }

        private static void Step(Coroutine coroutine)
        {
            while (!coroutine.stopped)
            {
                if (coroutine.stack.Count == 0)
                {
                    coroutine.done = true;
                    return;
                }
                IEnumerator top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine.done = true;
                    return;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                coroutine.waitingFor = current;
                coroutine.stepFrame = Time.frameCount;
                if (current is WaitForSeconds wait)
                {
                    coroutine.resumeTime = Time.time + wait.seconds;
                }
                return;
            }
        }
    }
}
