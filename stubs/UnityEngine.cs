// Stand-in for the Unity engine's scene and frame loop (UnityEngine): objects, components and
// coroutines, with EngineLoop.Frame playing the part of Unity's player loop. Not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static void Destroy(Object obj)
        {
            var gameObject = obj as GameObject;
            if (gameObject != null)
            {
                EngineLoop.objects.Remove(gameObject);
                foreach (var component in gameObject.components.ToArray())
                    Destroy(component);
                return;
            }
            var destroyed = (Component)obj;
            destroyed.gameObject.components.Remove(destroyed);
            EngineLoop.starting.Remove(destroyed);
            EngineLoop.coroutines.RemoveAll(c => c.owner == destroyed);
            EngineLoop.SendMessage(destroyed, "OnDestroy");
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            EngineLoop.objects.Add(this);
            transform = AddComponent<Transform>();
            foreach (var type in components)
                AddComponent(type);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// A RectTransform takes the place of the object's Transform, as in Unity. Awake is called
        /// at once; Start waits for the next frame.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            component.name = name;
            if (component is Transform)
            {
                components.Remove(transform);
                transform = (Transform)component;
            }
            components.Add(component);
            EngineLoop.starting.Add(component);
            EngineLoop.SendMessage(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (var component in components)
                if (component is T)
                    return component as T;
            return null;
        }

        public static GameObject Find(string name)
        {
            return EngineLoop.objects.Find(o => o.name == name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>() where T : class
        {
            return gameObject.components.OfType<T>().ToArray();
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the routine at once up to its first yield, then resumes it each frame.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            EngineLoop.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }
    }

    /// <summary>
    /// No hierarchy here: every object is at the root, so position is localPosition.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation;

        public Vector3 position
        {
            get { return localPosition; }
            set { localPosition = value; }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal bool done;
        private readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        private Coroutine waitingFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            routines.Push(routine);
        }

        /// <summary>
        /// A yielded IEnumerator runs to its end before the routine goes on; a yielded Coroutine
        /// is waited for; anything else resumes the routine next frame.
        /// </summary>
        internal void Step()
        {
            if (waitingFor != null && !waitingFor.done)
                return;
            waitingFor = null;
            while (routines.Count > 0)
            {
                var routine = routines.Peek();
                if (!MoveNext(routine))
                {
                    routines.TryPop(out routine);
                    continue;
                }
                var nested = routine.Current as IEnumerator;
                if (nested != null)
                {
                    routines.Push(nested);
                    continue;
                }
                waitingFor = routine.Current as Coroutine;
                return;
            }
            done = true;
        }

        /// <summary>
        /// As in Unity, an exception is logged and ends the coroutine.
        /// </summary>
        private bool MoveNext(IEnumerator routine)
        {
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                routines.Clear();
                return false;
            }
        }
    }

    /// <summary>
    /// The engine's part: one call to Frame is one frame of Unity's player loop.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> starting = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>
        /// Sets Time, calls Start on the components added since the last frame (as a coroutine
        /// when it returns IEnumerator), then Update on every component, then resumes coroutines.
        /// </summary>
        public static void Frame(float deltaTime = 1 / 60f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var toStart = starting.ToArray();
            starting.Clear();
            foreach (var component in toStart)
            {
                var routine = SendMessage(component, "Start") as IEnumerator;
                if (routine != null)
                    ((MonoBehaviour)component).StartCoroutine(routine);
            }
            foreach (var gameObject in objects.ToArray())
                foreach (var component in gameObject.components.ToArray())
                    SendMessage(component, "Update");
            foreach (var coroutine in coroutines.ToArray())
                coroutine.Step();
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>
        /// Empties the scene, the prefs and the clock, as a new run of the player would.
        /// </summary>
        public static void Reset()
        {
            objects.Clear();
            starting.Clear();
            coroutines.Clear();
            PlayerPrefs.ints.Clear();
            Time.time = 0;
        }

        internal static object SendMessage(Component component, string message)
        {
            for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null)
                    continue;
                try
                {
                    return method.Invoke(component, null);
                }
                catch (TargetInvocationException e)
                {
                    // Unity logs what a message throws and goes on with the frame.
                    Debug.LogError(e.InnerException);
                    return null;
                }
            }
            return null;
        }
    }
}
