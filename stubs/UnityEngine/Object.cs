// Stand-in for Unity's UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour, Transform and RectTransform:
// the scene graph, activation, cloning and destruction that the project's scripts rely on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Only the name is returned. Unity also appends the type in brackets.
            return name;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneHierarchy(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopySerializedFields(from, pair.Value, map);
                }
            }
            clone.transform.SetParent(parent);
            clone.Wake();
            return (T)map[original];
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T clone = Instantiate(original, parent);
            Transform t = clone is Component c ? c.transform : ((GameObject)(Object)clone).transform;
            t.position = position;
            // The rotation is set as the local rotation. Unity sets it in world space, so under a
            // rotated parent the results differ.
            t.localRotation = rotation;
            return clone;
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name, false);
            clone.activeSelfValue = source.activeSelf;
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.CopyFrom(source.transform);
            foreach (Component component in source.components)
            {
                if (component is Transform)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.gameObject = clone;
                clone.components.Add(copy);
                map[component] = copy;
                if (component is Behaviour b)
                {
                    ((Behaviour)copy).enabledValue = b.enabledValue;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CloneHierarchy(child.gameObject, map).transform.SetParent(clone.transform);
            }
            return clone;
        }

        private static void CopySerializedFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field))
                    {
                        field.SetValue(to, CopyValue(field.GetValue(from), map));
                    }
                }
            }
        }

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsInitOnly || field.IsNotSerialized)
            {
                return false;
            }
            if (field.DeclaringType.Assembly == typeof(Object).Assembly)
            {
                return true;
            }
            return (field.IsPublic || field.IsDefined(typeof(SerializeField))) && IsSerializableType(field.FieldType);
        }

        private static bool IsSerializableType(Type type)
        {
            // Recursing lets nested arrays and lists of lists count as serializable. Unity's
            // serializer does not support nested containers.
            if (type.IsArray)
            {
                return IsSerializableType(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(type.GetGenericArguments()[0]);
            }
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || type.IsDefined(typeof(SerializableAttribute), false);
        }

        // As Unity's serializer does: a serialized field of a list, array or serializable class is never null.
        internal static void InitializeSerializedFields(object target)
        {
            for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type fieldType = field.FieldType;
                    if (field.GetValue(target) != null || field.DeclaringType.Assembly == typeof(Object).Assembly || !IsSerialized(field) || typeof(Object).IsAssignableFrom(fieldType) || fieldType.IsValueType)
                    {
                        continue;
                    }
                    if (fieldType.IsArray)
                    {
                        field.SetValue(target, Array.CreateInstance(fieldType.GetElementType(), 0));
                    }
                    else if (fieldType == typeof(string))
                    {
                        field.SetValue(target, "");
                    }
                    else if (fieldType.GetConstructor(Type.EmptyTypes) != null && !fieldType.IsAbstract)
                    {
                        field.SetValue(target, Activator.CreateInstance(fieldType));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    IList newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(CopyValue(item, map));
                    }
                    return newList;
            }
            Type type = value.GetType();
            if (type.IsClass && !typeof(Delegate).IsAssignableFrom(type) && (type.Assembly == typeof(Object).Assembly || type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly))
            {
                object copy = Activator.CreateInstance(value.GetType(), true);
                CopySerializedFields(value, copy, map);
                return copy;
            }
            return value;
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj == null)
            {
                return;
            }
            PlayerLoop.ScheduleDestroy(obj, Time.time + t);
        }

        /// <summary>
        /// This does nothing here. Unity moves the object to a scene that survives scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindAnyObjectByType<T>();
        }

        public static T FindAnyObjectByType<T>() where T : Object
        {
            foreach (GameObject go in GameObject.AllInHierarchy())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T found)
                {
                    return found;
                }
                foreach (Component component in go.components)
                {
                    if (component is T match)
                    {
                        return match;
                    }
                }
            }
            return null;
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isPrefab;
        private readonly RectTransform rectTransform;

        public GameObject(string name = "GameObject") : this(name, true)
        {
        }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            // Every object gets a RectTransform. In Unity only UI objects have one, and others
            // have a plain Transform.
            rectTransform = new RectTransform();
            rectTransform.gameObject = this;
            components.Add(rectTransform);
            if (register)
            {
                roots.Add(this);
            }
        }

        // For the host: an object that stands for a prefab asset, never awake, only cloned.
        public static GameObject CreatePrefab(string name)
        {
            GameObject prefab = new GameObject(name, false);
            prefab.isPrefab = true;
            return prefab;
        }

        public Transform transform => rectTransform;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfValue || isPrefab)
                {
                    return false;
                }
                Transform parent = transform.parent;
                return parent == null ? roots.Contains(this) : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (!wasActive && activeInHierarchy)
            {
                Wake();
            }
            else if (wasActive && !activeInHierarchy)
            {
                foreach (Behaviour behaviour in Descendants().SelectMany(go => go.components).OfType<Behaviour>().ToList())
                {
                    behaviour.OnBecameInactive();
                }
            }
        }

        internal void Wake()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            // All Awake calls run before any OnEnable call. In Unity, each script's OnEnable
            // follows its own Awake, so across several components the order of calls differs.
            List<Behaviour> behaviours = ActiveDescendants().SelectMany(go => go.components).OfType<Behaviour>().ToList();
            foreach (Behaviour behaviour in behaviours)
            {
                behaviour.AwakeOnce();
            }
            foreach (Behaviour behaviour in behaviours)
            {
                if (behaviour.isActiveAndEnabled)
                {
                    behaviour.OnBecameActive();
                }
            }
        }

        internal IEnumerable<GameObject> Descendants()
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
            {
                foreach (GameObject go in child.gameObject.Descendants())
                {
                    yield return go;
                }
            }
        }

        internal IEnumerable<GameObject> ActiveDescendants()
        {
            return Descendants().Where(go => go.activeInHierarchy);
        }

        internal static IEnumerable<GameObject> AllInHierarchy()
        {
            return roots.ToList().SelectMany(root => root.Descendants());
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                return rectTransform;
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            InitializeSerializedFields(component);
            components.Add(component);
            if (component is Behaviour behaviour && activeInHierarchy)
            {
                behaviour.AwakeOnce();
                if (behaviour.enabled)
                {
                    behaviour.OnBecameActive();
                }
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Descendants().Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
        }

        internal override void DestroyNow()
        {
            foreach (GameObject go in Descendants().Reverse().ToList())
            {
                foreach (Component component in go.components.ToList())
                {
                    if (component is Behaviour behaviour)
                    {
                        behaviour.OnDestroyed();
                    }
                    component.destroyed = true;
                }
                go.destroyed = true;
            }
            transform.SetParent(null);
            roots.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        internal override void DestroyNow()
        {
            if (this is Behaviour behaviour)
            {
                behaviour.OnDestroyed();
            }
            gameObject.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;
        private bool awoken;
        private bool running;
        internal bool started;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                if (!gameObject.activeInHierarchy)
                {
                    return;
                }
                if (value)
                {
                    OnBecameActive();
                }
                else
                {
                    Call("OnDisable");
                    running = false;
                }
            }
        }

        public bool isActiveAndEnabled => enabledValue && !destroyed && gameObject.activeInHierarchy;

        internal void AwakeOnce()
        {
            if (awoken)
            {
                return;
            }
            awoken = true;
            Call("Awake");
        }

        internal void OnBecameActive()
        {
            if (!running && !destroyed)
            {
                running = true;
                Call("OnEnable");
            }
        }

        internal virtual void OnBecameInactive()
        {
            if (running)
            {
                running = false;
                Call("OnDisable");
            }
        }

        internal void OnDestroyed()
        {
            if (destroyed)
            {
                return;
            }
            OnBecameInactive();
            if (awoken)
            {
                Call("OnDestroy");
            }
        }

        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal void Call(string message)
        {
            Type type = GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(Behaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return PlayerLoop.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.stopped = true;
            }
        }

        internal override void OnBecameInactive()
        {
            PlayerLoop.StopCoroutines(this);
            base.OnBecameInactive();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Local position, rotation and scale are kept, so the world position changes with the new
        /// parent. Unity's SetParent keeps the world position by default.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            bool wasRoot = parentTransform == null && GameObject.roots.Contains(gameObject);
            parentTransform?.children.Remove(this);
            GameObject.roots.Remove(gameObject);
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            else if (wasRoot || !gameObject.isPrefab)
            {
                GameObject.roots.Add(gameObject);
            }
        }

        public Vector3 position
        {
            // Only the parents' positions add up. Parent rotation and scale are ignored, unlike
            // Unity.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public void Rotate(Vector3 eulers)
        {
            // The angles are added to the stored Euler angles. Unity composes the rotation as a
            // quaternion, so turns about several axes can differ.
            localEulerAngles += eulers;
        }

        public void SetSiblingIndex(int index)
        {
            // Root objects are not reordered here. Unity also reorders root objects in the scene.
            if (parentTransform == null)
            {
                return;
            }
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(Math.Clamp(index, 0, parentTransform.children.Count), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        internal virtual void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localScale = other.localScale;
            localRotation = other.localRotation;
        }

        internal bool IsHidden()
        {
            for (Transform t = this; t != null; t = t.parentTransform)
            {
                if (t.localScale.x == 0 || t.localScale.y == 0)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            // This is just the local x and y. Unity measures it from the anchor reference point,
            // which depends on anchors and pivot.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform rect)
            {
                sizeDelta = rect.sizeDelta;
                pivot = rect.pivot;
            }
        }
    }
}
