// Stand-in for the Unity engine (UnityEngine): the player loop. Not part of Unity's API: the host calls
// RunFrame for each frame and Reset to unload the scene. Time is simulated: a frame is one fixed step of 0.02 s.
// Messages are found by name, private ones too, and go to active, enabled components only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int frame;

        /// <summary>
        /// Runs one frame, the given keys held down: Start, FixedUpdate, Update, the coroutines after
        /// yield return null, those on WaitForEndOfFrame, then the objects destroyed during the frame.
        /// </summary>
        public static void RunFrame(params KeyCode[] keys)
        {
            frame++;
            keysDown.UnionWith(keys);
            foreach (MonoBehaviour behaviour in Live().Where(b => !b.started))
            {
                behaviour.started = true;
                if (Send(behaviour, "Start") is IEnumerator routine)
                    StartRoutine(behaviour, routine);
            }
            // FixedUpdate goes out exactly once per frame here, while Unity sends it zero or more
            // times a frame, as many fixed steps as fit the elapsed time.
            foreach (MonoBehaviour behaviour in Live())
                Send(behaviour, "FixedUpdate");
            foreach (MonoBehaviour behaviour in Live())
                Send(behaviour, "Update");
            keysDown.Clear();
            foreach (Coroutine routine in routines.Where(r => !r.endOfFrame && r.frame < frame).ToList())
                Step(routine);
            foreach (Coroutine routine in routines.Where(r => r.endOfFrame).ToList())
                Step(routine);
            foreach (Object obj in toDestroy.ToList())
                Kill(obj);
            toDestroy.Clear();
            Time.time += Time.deltaTime;
        }

        /// <summary>
        /// Unloads the scene: every object is destroyed at once, and time starts again from zero.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject obj in objects.ToList())
                Kill(obj);
            objects.Clear();
            behaviours.Clear();
            routines.Clear();
            toDestroy.Clear();
            frame = 0;
            Time.time = 0f;
            RenderTexture.active = null;
        }

        static List<MonoBehaviour> Live() => behaviours.Where(b => b.awoken && !b.destroyed && b.isActiveAndEnabled).ToList();

        internal static void Register(MonoBehaviour behaviour)
        {
            behaviour.awoken = behaviour.live = behaviour.started = false;
            behaviours.Add(behaviour);
            if (behaviour.gameObject.activeInHierarchy)
                Wake(behaviour);
        }

        // Awake once, then OnEnable.
        static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.live && !behaviour.destroyed)
            {
                behaviour.live = true;
                Send(behaviour, "OnEnable");
            }
        }

        // An object turned active or inactive in the hierarchy, with its active children.
        internal static void Activate(GameObject obj, bool active)
        {
            foreach (MonoBehaviour behaviour in obj.components.OfType<MonoBehaviour>().ToList())
            {
                if (active)
                    Wake(behaviour);
                else if (behaviour.live)
                {
                    behaviour.live = false;
                    Send(behaviour, "OnDisable");
                    StopAll(behaviour);
                }
            }
            foreach (Transform child in obj.transform)
                if (child.gameObject.activeSelf)
                    Activate(child.gameObject, active);
        }

        static object Send(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = Find(behaviour.GetType(), message);
            try
            {
                return method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        static MethodInfo Find(Type type, string message)
        {
            if (messages.TryGetValue((type, message), out MethodInfo found))
                return found;
            for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messages[(type, message)] = found;
        }

        // Runs the routine at once, up to its first yield.
        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
            routines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopRoutine(IEnumerator routine)
        {
            foreach (Coroutine coroutine in routines.Where(r => r.routine == routine).ToList())
                End(coroutine);
        }

        static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in routines.Where(r => r.owner == owner).ToList())
                End(coroutine);
        }

        static void End(Coroutine coroutine)
        {
            coroutine.done = true;
            routines.Remove(coroutine);
        }

        static void Step(Coroutine coroutine)
        {
            if (coroutine.done)
                return;
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                End(coroutine);
                return;
            }
            // Any other yielded value, WaitForSeconds or a nested Coroutine included, resumes on
            // the next frame as null does, whereas Unity waits for the time to pass or the nested
            // routine to end.
            coroutine.endOfFrame = coroutine.routine.Current is WaitForEndOfFrame;
            coroutine.frame = frame;
        }

        internal static void QueueDestroy(Object obj) => toDestroy.Add(obj);

        /// <summary>
        /// Destroying here sends no OnDisable or OnDestroy, Reset's unloading included, unlike
        /// Unity, which sends OnDisable to an enabled behaviour and OnDestroy to an awoken one as
        /// it is destroyed.
        /// </summary>
        static void Kill(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform)
                    Kill(child.gameObject);
                foreach (Component component in gameObject.components.ToList())
                    Kill(component);
                gameObject.transform.Detach();
                objects.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                if (component is MonoBehaviour behaviour)
                {
                    behaviours.Remove(behaviour);
                    StopAll(behaviour);
                }
            }
            obj.destroyed = true;
        }
    }
}
