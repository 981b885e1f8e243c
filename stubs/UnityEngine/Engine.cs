// Stand-in for the rest of UnityEngine that the project calls: Debug, PlayerPrefs, Application, Input, Camera,
// RectTransformUtility, Animator, the blank assets (Texture, Sprite, Material, Shader), CanvasRenderer, CanvasGroup and the attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static event Action<string> Logged;

        public static void Log(object message)
        {
            Write(message?.ToString());
        }

        public static void LogWarning(object message)
        {
            Write("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Write("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: " + exception);
        }

        private static void Write(string line)
        {
            Console.WriteLine(line);
            Logged?.Invoke(line);
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory while the process runs. Unity saves them to disk so they last
        /// between runs.
        /// </summary>
        private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            ints[key] = value;
        }

        public static void DeleteAll()
        {
            ints.Clear();
        }
    }

    public static class Application
    {
        public static bool isQuitting { get; private set; }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            isQuitting = true;
        }
    }

    public enum KeyCode
    {
        Space
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        // For the host: the key goes down during the next frame.
        public static void PressKey(KeyCode key)
        {
            pending.Add(key);
        }

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(pending);
            pending.Clear();
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// This returns the first Camera found, whatever its tag. Unity returns the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // The position comes back unchanged. Unity projects it through the camera's view and
            // projection.
            return position;
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            // The point comes back unchanged instead of being projected to the screen.
            return worldPoint;
        }
    }

    public class Animator : Behaviour
    {
        public string lastTrigger;
        public string currentState;

        public void SetTrigger(string name)
        {
            lastTrigger = name;
        }

        public void Play(string stateName)
        {
            currentState = stateName;
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class Texture : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // A new shader comes back for any name. Unity returns null for a name it doesn't know.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        private Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            name = shader?.name;
        }

        public Material(Material source)
        {
            name = source?.name;
            if (source != null)
            {
                properties = new Dictionary<string, object>(source.properties);
            }
        }

        public Texture GetTexture(string property)
        {
            return properties.TryGetValue(property, out object value) ? (Texture)value : null;
        }

        public void SetTexture(string property, Texture texture)
        {
            properties[property] = texture;
        }

        public void SetColor(string property, Color color)
        {
            properties[property] = color;
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        private Material instance;

        public Material material
        {
            get { return instance ?? (instance = new Material(sharedMaterial)); }
            set { instance = value; }
        }
    }

    public class CanvasRenderer : Component
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
