// Stand-in for MoreMountains' Tools and TopDownEngine: the singleton base and the two level loaders, both loading through SceneManager.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MoreMountains.Tools
{
    public class MMSingleton<T> : MonoBehaviour where T : Component
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindAnyObjectByType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return instance;
            }
        }
    }

    public static class LoadingSceneManager
    {
        public static void LoadScene(string sceneToLoad)
        {
            SceneManager.LoadScene(sceneToLoad);
        }
    }
}

namespace MoreMountains.TopDownEngine
{
    using MoreMountains.Tools;

    public class LevelManager : MMSingleton<LevelManager>
    {
        public virtual void GotoLevel(string levelName, bool fadeOut = true)
        {
            // fadeOut is ignored, and the scene loads at once with no fade.
            LoadingSceneManager.LoadScene(levelName);
        }
    }
}
