/*
 * Stand-in for Unity's player loop: the host part (tests, the example) creates objects, steps frames
 * and reads the log through Engine. One frame runs Start, FixedUpdate, Update, coroutines,
 * LateUpdate, OnGUI, then the deferred destroys, a pending scene load and the end of one-frame input,
 * on simulated time at 1/60 s a frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame here lasts exactly this long, so Time advances by a fixed step. In Unity the
        /// frame length follows real time and varies from frame to frame.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static bool creatingAsset;
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static string pendingScene;
        internal static bool inFixedUpdate;

        /// <summary>What the engine logged, in order.</summary>
        public static readonly List<(LogType type, string message)> Log = new List<(LogType, string)>();
        /// <summary>Prints each log line to the console as well (the example sets it).</summary>
        public static bool Echo;
        /// <summary>Builds a scene's objects when SceneManager loads it (scenes themselves are the host's part).</summary>
        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
        /// <summary>Raised by Reset so the other stand-ins can clear their own state.</summary>
        public static event Action Resetting;

        public static IEnumerable<string> Errors
        {
            get { return Log.Where(l => l.type == LogType.Error || l.type == LogType.Exception).Select(l => l.message); }
        }

        /// <summary>Forgets every object and all engine state, for a fresh scene.</summary>
        public static void Reset(string sceneName = "Title")
        {
            foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            objects = new List<GameObject>();
            destroyQueue.Clear();
            pendingScene = null;
            Log.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Application.Reset();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            QualitySettings.level = 0;
            GUI.Reset();
            SceneManager.Reset(sceneName);
            SceneBuilders.Clear();
            Resetting?.Invoke();
        }

        /// <summary>Creates a GameObject that is not in the scene (a prefab asset): it gets no messages.</summary>
        public static GameObject Asset(string name)
        {
            creatingAsset = true;
            try { return new GameObject(name); } finally { creatingAsset = false; }
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.Advance();
            RunStarts();
            // FixedUpdate runs exactly once a frame here while timeScale is above zero. Unity runs
            // it zero or more times a frame, once for each fixed step (0.02 s by default) that
            // scaled time has covered.
            if (Time.timeScale > 0f)
            {
                inFixedUpdate = true;
                try { Broadcast("FixedUpdate"); } finally { inFixedUpdate = false; }
            }
            Broadcast("Update");
            foreach (MonoBehaviour mb in Behaviours(false)) foreach (Coroutine co in mb.coroutines.ToList()) if (!co.done && mb.gameObject.activeInHierarchy) co.Tick();
            Broadcast("LateUpdate");
            GUI.BeginPass();
            // OnGUI gets a single call a frame between BeginPass and EndPass. Unity calls it once
            // for each GUI event, which is at least a layout and a repaint pass per frame.
            Broadcast("OnGUI");
            GUI.EndPass();
            FlushDestroys();
            if (pendingScene != null) LoadPendingScene();
            Input.EndFrame();
        }

        public static void Step(int frames) { for (int i = 0; i < frames; i++) Step(); }

        /// <summary>Runs frames until the given simulated unscaled seconds have passed.</summary>
        public static void Run(float seconds) { Step(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4))); }

        /// <summary>Runs frames until Application.Quit, in real time when asked, at most maxSeconds of game time.</summary>
        public static void RunUntilQuit(float maxSeconds, bool realTime)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!Application.quitRequested && Time.unscaledTime < maxSeconds)
            {
                Step();
                if (realTime)
                {
                    int wait = (int)(Time.unscaledTime * 1000 - clock.ElapsedMilliseconds);
                    if (wait > 0) System.Threading.Thread.Sleep(wait);
                }
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours(bool needEnabled)
        {
            foreach (GameObject go in objects.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
                    if (!mb.destroyed && mb.awoken && (!needEnabled || mb.enabledValue) && go.activeInHierarchy) yield return mb;
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in Behaviours(true))
            {
                if (mb.started) continue;
                mb.started = true;
                Call(mb, "Start");
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in Behaviours(true)) if (mb.started && mb.enabledValue) Call(mb, message);
        }

        static MethodInfo Find(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
                if (found != null) break;
            }
            return methods[(type, name, args)] = found;
        }

        /// <summary>Calls a message by name, as Unity does; an exception is logged and the loop goes on.</summary>
        internal static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = Find(mb.GetType(), name, args.Length);
            if (m == null) return;
            try
            {
                object result = m.Invoke(mb, args);
                // Any message that returns an IEnumerator is started as a coroutine here, Update
                // included. Unity accepts a coroutine only for Start and some event messages, and
                // logs an error for others such as Update.
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void WakeComponent(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken) return;
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.enabledValue && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static void Wake(GameObject go) { if (go.activeInHierarchy) Activated(go); }

        internal static void Activated(GameObject go)
        {
            if (!go.activeSelfValue) return;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.destroyed || !go.activeInHierarchy) continue;
                if (!mb.awoken) WakeComponent(mb);
                else if (mb.enabledValue) Call(mb, "OnEnable");
            }
            foreach (Transform child in go.transform.children.ToList()) Activated(child.gameObject);
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                mb.StopAllCoroutines();
                if (mb.awoken && mb.enabledValue && !mb.destroyed) Call(mb, "OnDisable");
            }
            foreach (Transform child in go.transform.children.ToList()) if (child.gameObject.activeSelfValue) Deactivated(child.gameObject);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj && !obj.destroyQueued) { obj.destroyQueued = true; destroyQueue.Add(obj); }
        }

        static void FlushDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (obj is GameObject go) DestroyNow(go);
                else if (obj is Component c && c) DestroyComponent(c);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                if (mb.awoken && mb.enabledValue && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                if (mb.awoken) Call(mb, "OnDestroy");
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        internal static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            foreach (Component c in go.components.ToList()) if (!(c is Transform)) DestroyComponent(c);
            go.transform.SetParent(null);
            go.destroyed = true;
            go.transform.destroyed = true;
            objects.Remove(go);
        }

        static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.dontDestroy).ToList()) DestroyNow(go);
            SceneManager.Activate(name);
            if (SceneBuilders.TryGetValue(name, out Action build)) build();
            SceneManager.RaiseLoaded(name);
        }

        #region Serialization

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly) yield return f;
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && t.GetConstructor(Type.EmptyTypes) != null;
        }

        /// <summary>Fills null serialized fields as Unity's serializer leaves them: "", empty arrays and lists, new [Serializable] instances.</summary>
        internal static void ApplySerializedDefaults(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                object value = f.GetValue(target);
                Type t = f.FieldType;
                if (value != null)
                {
                    if (IsSerializableClass(t)) ApplySerializedDefaults(value, depth + 1);
                    continue;
                }
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (IsSerializableClass(t))
                {
                    object inst = Activator.CreateInstance(t);
                    ApplySerializedDefaults(inst, depth + 1);
                    f.SetValue(target, inst);
                }
            }
        }

        /// <summary>Instantiate: clones a GameObject with its children and components, references inside it pointing at the clones; the caller wakes it.</summary>
        internal static T Clone<T>(T original) where T : Object
        {
            GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.ToList()) if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.activeSelfValue = source.activeSelfValue;
            go.tag = source.tag;
            go.layer = source.layer;
            if (source.transform.GetType() != typeof(Transform)) go.AddComponent(source.transform.GetType());
            go.transform.CopyFrom(source.transform);
            map[source] = go;
            map[source.transform] = go.transform;
            go.activeSelfValue = false;
            foreach (Component c in source.components) if (!(c is Transform)) map[c] = go.AddComponent(c.GetType());
            go.activeSelfValue = source.activeSelfValue;
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
            if (from is Behaviour b) ((Behaviour)to).enabledValue = b.enabledValue;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (value != null && IsSerializableClass(value.GetType()))
            {
                object copy = Activator.CreateInstance(value.GetType());
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }

        #endregion
    }
}
