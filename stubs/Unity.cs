// Stand-in for the Unity engine (UnityEngine, its scene manager, events, UI and networking namespaces):
// plain objects, components and coroutines, only what the plugin, the example and the tests use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class Object
    {
        private string _name;
        internal bool destroyed;
        public virtual string name { get => _name; set => _name = value; }
        public HideFlags hideFlags { get; set; }

        // As in Unity, a destroyed object counts as false and equals null
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => !a || !b ? !a && !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();

        // Copies the whole hierarchy of a GameObject under the given parent
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)(Object)((GameObject)(Object)original).Copy(parent);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject go) go.Destroy();
            else if (obj is Component c) { c.gameObject.components.Remove(c); c.destroyed = true; }
        }

        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).keptOnLoad = true;

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;

        public GameObject(string name)
        {
            this.name = name;
            transform = Attach(new Transform());
            all.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => activeSelf = value;

        private T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        // AddComponent runs Awake at once, as Unity does
        public T AddComponent<T>() where T : Component, new()
        {
            T component = Attach(new T());
            Send(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return new T[0];
            return components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }

        // Calls the method of that name on every component, private ones too
        public void SendMessage(string methodName)
        {
            foreach (Component c in components.ToArray()) Send(c, methodName);
        }

        private static void Send(Component c, string methodName)
        {
            for (Type t = c.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) { m.Invoke(c, null); return; }
            }
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name) { activeSelf = activeSelf };
            copy.transform.SetParent(parent);
            foreach (Component c in components.Where(c => !(c is Transform))) copy.Attach(c.Copy());
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Copy(copy.transform);
            return copy;
        }

        internal void Destroy()
        {
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Destroy();
            transform.SetParent(null);
            foreach (Component c in components) c.destroyed = true;
            destroyed = true;
            all.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        // A member-wise copy; Instantiate binds it to the copied GameObject
        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        public int GetSiblingIndex() => parent == null ? 0 : parent.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (parent == null) return;
            parent.children.Remove(this);
            parent.children.Insert(Math.Min(index, parent.children.Count), this);
        }
    }

    public class RectTransform : Component
    {
        public Vector2 anchorMin, anchorMax, pivot, sizeDelta, anchoredPosition;
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine) => EngineLoop.Resume(this, routine);
    }

    public class WaitForSecondsRealtime
    {
        public float waitTime;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }

    // The stand-in's frame loop: the example and tests call Step where the engine's loop would run
    public static class EngineLoop
    {
        private static float clock;
        private static readonly List<(MonoBehaviour owner, IEnumerator routine, float wakeAt)> waiting = new List<(MonoBehaviour, IEnumerator, float)>();

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner || !routine.MoveNext()) return;
            float wait = routine.Current is WaitForSecondsRealtime w ? w.waitTime : 0f;
            waiting.Add((owner, routine, clock + wait));
        }

        // Advances the clock and resumes each coroutine whose wait is over
        public static void Step(float seconds)
        {
            clock += seconds;
            var due = waiting.Where(w => w.wakeAt <= clock).ToList();
            foreach (var w in due)
            {
                waiting.Remove(w);
                Resume(w.owner, w.routine);
            }
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    // Player preferences, kept in memory
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue) => ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
        public static void DeleteKey(string key) => ints.Remove(key);
        public static void DeleteAll() => ints.Clear();
        public static void Save() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Loading a scene destroys every object but those kept by DontDestroyOnLoad
        public static void LoadScene(string sceneName)
        {
            foreach (GameObject go in GameObject.all.Where(g => g.transform.parent == null && !g.keptOnLoad).ToArray()) go.Destroy();
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();

        // Listeners added at run time are not copied
        internal override Component Copy()
        {
            Button copy = (Button)base.Copy();
            copy.onClick = new Events.UnityEvent();
            return copy;
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}
