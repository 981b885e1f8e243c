// Stand-in for UnityEngine.UI, UnityEngine.Events and UnityEngine.SceneManagement: the widgets' values and events,
// UnityEvent, and scene loading without scene files (a load prints the scene, makes it active and fires sceneLoaded).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray())
            {
                listener();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        private List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        private static readonly Material defaultMaterial = new Material((Shader)null) { name = "Default UI Material" };
        private Material assignedMaterial;
        public Color color = Color.white;

        public Material material
        {
            get { return assignedMaterial ?? defaultMaterial; }
            set { assignedMaterial = value; }
        }

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        private float fill = 1f;
        public Sprite sprite;

        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Outline : Behaviour
    {
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;

        public void Select()
        {
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        internal bool IsNavigable()
        {
            return isActiveAndEnabled && interactable && !transform.IsHidden();
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float sliderValue;
        public float minValue;
        public float maxValue = 1f;
        public bool wholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get { return sliderValue; }
            set
            {
                float clamped = Mathf.Clamp(wholeNumbers ? (float)Math.Round(value) : value, minValue, maxValue);
                if (clamped == sliderValue)
                {
                    return;
                }
                sliderValue = clamped;
                onValueChanged.Invoke(clamped);
            }
        }

        internal void Move(float direction)
        {
            value += direction * (wholeNumbers ? 1f : (maxValue - minValue) / 10f);
        }
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// A plain field here, so setting it fires no event, unlike Unity's Toggle, whose isOn
        /// property invokes onValueChanged when the value changes.
        /// </summary>
        public bool isOn;
    }

    public class Dropdown : Selectable
    {
    }

    public class ScrollRect : Behaviour
    {
        private float position = 1f;

        public float verticalNormalizedPosition
        {
            get { return position; }
            set { position = Mathf.Clamp01(value); }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    using UnityEngine.Events;

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }

        public GameObject[] GetRootGameObjects()
        {
            return GameObject.roots.ToArray();
        }
    }

    public static class SceneManager
    {
        private static Scene activeScene = new Scene { name = "MainMenu" };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return activeScene;
        }

        /// <summary>
        /// Loads at once and keeps every existing object, unlike Unity, where a Single load
        /// completes on the next frame and destroys the previous scene's objects; the log line has
        /// no Unity counterpart.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Debug.Log("Loading scene " + sceneName);
            activeScene = new Scene { name = sceneName };
            sceneLoaded?.Invoke(activeScene, mode);
        }

        /// <summary>
        /// Empty body: the object stays where it is, whereas Unity moves the root object into the
        /// given scene.
        /// </summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
