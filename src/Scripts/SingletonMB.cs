/*
 * Base for singleton components: each Awake stores that instance as Instance, replacing any
 * earlier one, then calls Initialize.
 */
using UnityEngine;

public abstract class SingletonMB<T> : MonoBehaviour where T : SingletonMB<T>
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        Instance = (T)this;
        Initialize();
    }

    protected virtual void Initialize()
    {
    }
}
