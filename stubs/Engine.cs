// Stand-in for the Unity engine, a whole host program that can't be had here. It holds only the
// members that the game's scripts, the list view stand-in and the start call, and does their work:
// a hierarchy of GameObjects, script messages found by name, coroutines, scaled time and a frame
// loop that the host (the start or a test) drives one frame at a time. Sound goes to Engine.Audio.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: the scenes in build order, the sound device and the frame loop.
    /// </summary>
    public static class Engine
    {
        public static Action[] Scenes;
        public static Action<string> Audio;
        public static IReadOnlyList<GameObject> Roots => s_Roots;

        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static double s_Time;
        internal static double s_RealTime;
        internal static int s_PendingScene = -1;
        private static bool s_Loading;
        private static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Drops the current scene and builds the one at buildIndex; its scripts wake once all its
        /// objects and fields are set, as when a scene file is read.
        /// </summary>
        public static void LoadScene(int buildIndex)
        {
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Loading = true;
            Scenes[buildIndex]();
            s_Loading = false;
            foreach (GameObject root in s_Roots.ToArray())
            {
                if (root.activeSelf)
                {
                    Activate(root, true);
                }
            }
        }

        /// <summary>
        /// One frame: a pending scene load, then Start, Update, the coroutines and LateUpdate.
        /// </summary>
        public static void Step(float deltaTime)
        {
            if (s_PendingScene >= 0)
            {
                int index = s_PendingScene;
                s_PendingScene = -1;
                LoadScene(index);
            }
            s_RealTime += deltaTime;
            s_Time += deltaTime * Time.timeScale;
            foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
            {
                if (behaviour.m_Active && !behaviour.m_Started)
                {
                    behaviour.m_Started = true;
                    Send(behaviour, "Start");
                }
            }
            SendAll("Update");
            foreach (Coroutine coroutine in s_Coroutines.ToArray())
            {
                if (s_Coroutines.Contains(coroutine) && s_Time >= coroutine.m_ResumeAt)
                {
                    coroutine.Advance();
                }
            }
            SendAll("LateUpdate");
        }

        private static void SendAll(string message)
        {
            foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
            {
                if (behaviour.m_Active)
                {
                    Send(behaviour, message);
                }
            }
        }

        /// <summary>
        /// Only parameterless methods are found. A message written as an IEnumerator, such as a
        /// coroutine Start, is merely called here, which builds the enumerator without running it;
        /// Unity runs such a Start as a coroutine.
        /// </summary>
        internal static object Send(MonoBehaviour behaviour, string message)
        {
            (Type, string) key = (behaviour.GetType(), message);
            if (!s_Methods.TryGetValue(key, out MethodInfo method))
            {
                method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                s_Methods[key] = method;
            }
            return method?.Invoke(behaviour, null);
        }

        internal static void Wake(Component component)
        {
            if (s_Loading || !(component is MonoBehaviour behaviour) || behaviour.m_Active)
            {
                return;
            }
            if (!behaviour.m_Awoken)
            {
                behaviour.m_Awoken = true;
                s_Behaviours.Add(behaviour);
                Send(behaviour, "Awake");
            }
            behaviour.m_Active = true;
            Send(behaviour, "OnEnable");
        }

        /// <summary>
        /// Sends OnEnable (Awake first, once) or OnDisable to the scripts of an object that became
        /// active or inactive in the hierarchy, and of its children that are active themselves.
        /// </summary>
        internal static void Activate(GameObject gameObject, bool active)
        {
            foreach (Component component in gameObject.m_Components.ToArray())
            {
                if (active)
                {
                    Wake(component);
                }
                else if (component is MonoBehaviour behaviour && behaviour.m_Active)
                {
                    behaviour.m_Active = false;
                    s_Coroutines.RemoveAll(c => c.m_Owner == behaviour);
                    Send(behaviour, "OnDisable");
                }
            }
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                GameObject child = gameObject.transform.GetChild(i).gameObject;
                if (child.activeSelf)
                {
                    Activate(child, active);
                }
            }
        }
    }

    public sealed class SerializeField : Attribute
    {
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public enum TextAnchor
    {
        MiddleLeft,
        MiddleRight,
    }

    public static class Debug
    {
        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// The value is only stored here and changes nothing. In Unity it controls whether the
        /// device screen may dim.
        /// </summary>
        public static int sleepTimeout { get; set; }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// This counts only the deltas handed to Engine.Step and ignores wall-clock time between
        /// frames. Unity's realtimeSinceStartup reads the real clock.
        /// </summary>
        public static float realtimeSinceStartup => (float)Engine.s_RealTime;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    /// <summary>
    /// A running routine: a yielded IEnumerator runs to its end before the one that yielded it goes on.
    /// </summary>
    internal sealed class Coroutine
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal double m_ResumeAt;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_Stack.Push(routine);
        }

        internal void Advance()
        {
            while (m_Stack.Count > 0 && Engine.s_Coroutines.Contains(this))
            {
                IEnumerator top = m_Stack.Peek();
                if (!top.MoveNext())
                {
                    m_Stack.Pop();
                }
                else if (top.Current is IEnumerator inner)
                {
                    m_Stack.Push(inner);
                }
                else
                {
                    if (top.Current is WaitForSeconds wait)
                    {
                        m_ResumeAt = Engine.s_Time + wait.m_Seconds;
                    }
                    return;
                }
            }
            Engine.s_Coroutines.Remove(this);
        }
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// Copies an object with its children and components under parent; references inside the
        /// copied hierarchy are pointed at the copies.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, copies);
            foreach (Component component in copies.Values.OfType<Component>())
            {
                for (Type type = component.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(component) is Object value && copies.TryGetValue(value, out Object replacement))
                        {
                            field.SetValue(component, replacement);
                        }
                    }
                }
            }
            copy.transform.SetParent(parent);
            copy.SetActive(original.activeSelf);
            return copy;
        }

        private static GameObject Copy(GameObject original, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(original.name, original.transform.GetType());
            copy.SetActive(false);
            copies[original] = copy;
            if (copy.transform is RectTransform rect)
            {
                rect.sizeDelta = ((RectTransform)original.transform).sizeDelta;
            }
            foreach (Component component in original.m_Components.Skip(1))
            {
                // MemberwiseClone copies every field, serialized or not, and shares any non-Object
                // reference, such as an array or a UnityEvent, between original and copy. Unity's
                // Instantiate copies serialized values.
                Component clone = (Component)component.MemberwiseClone();
                if (clone is MonoBehaviour behaviour)
                {
                    behaviour.m_Awoken = behaviour.m_Started = behaviour.m_Active = false;
                }
                copy.m_Components.Add(clone);
                copies[component] = clone;
            }
            for (int i = 0; i < original.transform.childCount; i++)
            {
                GameObject child = original.transform.GetChild(i).gameObject;
                GameObject childCopy = Copy(child, copies);
                childCopy.transform.SetParent(copy.transform);
                childCopy.SetActive(child.activeSelf);
            }
            return copy;
        }

        /// <summary>
        /// Destruction happens at once, sending OnDisable through SetActive and detaching the
        /// object. Unity defers destruction to the end of the frame and also sends OnDestroy.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            obj.SetActive(false);
            obj.transform.SetParent(null);
            Engine.s_Roots.Remove(obj);
            Engine.s_Behaviours.RemoveAll(b => b.transform.IsChildOf(obj.transform));
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        private bool m_ActiveSelf = true;

        /// <summary>
        /// A new root of the current scene; with RectTransform among components its transform is one.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.m_GameObject = this;
            m_Components.Add(transform);
            Engine.s_Roots.Add(this);
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        public Transform transform { get; }
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T GetComponent<T>()
        {
            return m_Components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.m_GameObject = this;
            m_Components.Add(component);
            if (activeInHierarchy)
            {
                Engine.Wake(component);
            }
            return component;
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy)
            {
                Engine.Activate(this, value);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public override string ToString()
        {
            return m_GameObject.name;
        }
    }

    public class Transform : Component
    {
        private readonly List<Transform> m_Children = new List<Transform>();

        public Transform parent { get; private set; }
        public int childCount => m_Children.Count;

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        /// <summary>
        /// A child by name, or a path of names split by '/'; inactive children are found too.
        /// </summary>
        public Transform Find(string n)
        {
            Transform found = this;
            foreach (string part in n.Split('/'))
            {
                found = found.m_Children.FirstOrDefault(c => c.gameObject.name == part);
                if (found == null)
                {
                    return null;
                }
            }
            return found;
        }

        public void SetParent(Transform p)
        {
            bool was = gameObject.activeInHierarchy;
            if (parent == null)
            {
                Engine.s_Roots.Remove(gameObject);
            }
            else
            {
                parent.m_Children.Remove(this);
            }
            parent = p;
            if (p == null)
            {
                Engine.s_Roots.Add(gameObject);
            }
            else
            {
                p.m_Children.Add(this);
            }
            if (was != gameObject.activeInHierarchy)
            {
                Engine.Activate(gameObject, !was);
            }
        }

        /// <summary>
        /// On a root object parent is null, so this throws here, whereas Unity reorders root
        /// objects too.
        /// </summary>
        public void SetAsFirstSibling()
        {
            parent.m_Children.Remove(this);
            parent.m_Children.Insert(0, this);
        }

        public bool IsChildOf(Transform p)
        {
            return this == p || (parent != null && parent.IsChildOf(p));
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical,
        }

        public Vector2 sizeDelta { get; set; }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// The flag is only stored: clearing it sends no OnDisable and does not stop Update, unlike
        /// Unity.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_Active;

        /// <summary>
        /// Runs the routine at once up to its first yield, then on with the frames.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            Engine.s_Coroutines.Add(coroutine);
            coroutine.Advance();
        }

        public void StartCoroutine(string methodName)
        {
            StartCoroutine((IEnumerator)Engine.Send(this, methodName));
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.s_Coroutines.RemoveAll(c => c.m_Owner == this && c.m_Routine == routine);
        }
    }

    public sealed class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// Its sound device is Engine.Audio, which hears each call as a line of text.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play()
        {
            Engine.Audio?.Invoke(gameObject.name + ": play " + clip?.name);
        }

        public void Stop()
        {
            Engine.Audio?.Invoke(gameObject.name + ": stop");
        }

        public void PlayOneShot(AudioClip audioClip)
        {
            Engine.Audio?.Invoke(gameObject.name + ": one-shot " + audioClip?.name);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene at sceneBuildIndex replaces the current one at the next frame.
        /// </summary>
        public static void LoadSceneAsync(int sceneBuildIndex)
        {
            // This returns nothing and the load waits for the start of the next Engine.Step. Unity
            // returns an AsyncOperation and loads over several frames.
            Engine.s_PendingScene = sceneBuildIndex;
        }
    }
}
