// Stand-in for the engine's player loop: object registry, messages found by reflection (Awake,
// OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnTrigger...), waking
// after a scene or copy is built, Instantiate's copy of serialized fields, end-of-frame Destroy,
// scene loading through builders that the host registers, and the frame itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<GameObject> pendingWake = new List<GameObject>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        static int building;
        static float fixedTime;
        internal static string pendingScene;
        internal static AsyncOperation pendingLoad;
        internal static event Action timers, tweens, lateUpdate, reset;

        public static bool quitRequested { get; internal set; }
        public static string activeScene { get; private set; }

        public static void RegisterScene(string name, Action builder) => sceneBuilders[name] = builder;

        // Builds a scene at once, as the engine does for the first scene of the player.
        public static void LoadScene(string name)
        {
            foreach (var root in objects.Where(g => g.transform.parent is null && !g.dontDestroyOnLoad).ToList()) DestroyNow(root);
            activeScene = name;
            building++;
            try { sceneBuilders[name](); }
            finally { building--; }
            WakePending();
        }

        // Empties the world (every object destroyed with its messages), the clock, timers and tweens.
        public static void Reset()
        {
            foreach (var root in objects.Where(g => g.transform.parent is null).ToList()) DestroyNow(root);
            objects.Clear(); behaviours.Clear(); pendingDestroy.Clear(); pendingWake.Clear();
            building = 0; fixedTime = 0; pendingScene = null; pendingLoad = null; quitRequested = false; activeScene = null;
            Time.time = Time.deltaTime = 0; Time.timeScale = 1; Time.frameCount = 0;
            Input.mousePosition = Vector3.zero;
            Physics.Reset();
            reset?.Invoke();
        }

        public static void Frame(float dt)
        {
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            Input.BeginFrame();
            foreach (var b in behaviours.ToArray())
                if (b.enableCalled && !b.startCalled && !b.destroyed) { b.startCalled = true; Send(b, "Start"); }
            fixedTime += Time.deltaTime;
            // Fixed steps have no cap here, unlike Unity, which limits them with
            // Time.maximumDeltaTime, so a long frame runs every step it owes. Time.time also keeps
            // the frame's value inside FixedUpdate, where Unity reports Time.fixedTime.
            while (fixedTime >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedTime -= Time.fixedDeltaTime;
                float d = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Call("FixedUpdate");
                Physics.Step();
                Time.deltaTime = d;
            }
            Call("Update");
            timers?.Invoke();
            tweens?.Invoke();
            Call("LateUpdate");
            lateUpdate?.Invoke();
            ProcessDestroys();
            EndOfFrameLoad();
        }

        static void Call(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b.enableCalled && b.startCalled && !b.destroyed) Send(b, message);
        }

        internal static void Send(Behaviour b, string message, object arg = null)
        {
            var m = Message(b.GetType(), message);
            if (m == null) return;
            try { m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static MethodInfo Message(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return messageCache[(type, name)] = m;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (building > 0) pendingWake.Add(go);
        }

        internal static GameObject Root(Object o) => (o is GameObject g ? g : ((Component)o).gameObject).transform.root.gameObject;

        internal static List<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject> { go };
            foreach (var child in go.transform.children.ToArray()) list.AddRange(Subtree(child.gameObject));
            return list;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            Serialization.FillNulls(c, 0);
            if (c is Behaviour b)
            {
                behaviours.Add(b);
                if (building > 0) { if (!pendingWake.Contains(go)) pendingWake.Add(go); }
                else if (go.activeInHierarchy) Wake(go);
            }
            return c;
        }

        static void Wake(GameObject go)
        {
            foreach (var b in go.components.OfType<Behaviour>().ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (b.destroyed) continue;
                if (!b.awakeCalled) { b.awakeCalled = true; Send(b, "Awake"); }
                if (b.enabledValue && !b.enableCalled && !b.destroyed && go.activeInHierarchy) { b.enableCalled = true; Send(b, "OnEnable"); }
            }
        }

        static void WakePending()
        {
            while (pendingWake.Count > 0)
            {
                var list = pendingWake.ToList();
                pendingWake.Clear();
                foreach (var go in list) if (go.activeInHierarchy) Wake(go);
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelfValue == value) return;
            bool was = go.activeInHierarchy;
            go.activeSelfValue = value;
            ActiveChanged(go, was);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (building > 0 || go.activeInHierarchy == wasActive) return;
            foreach (var g in Subtree(go))
            {
                if (wasActive) Disable(g);
                else if (g.activeInHierarchy) Wake(g);
            }
        }

        static void Disable(GameObject g)
        {
            foreach (var b in g.components.OfType<Behaviour>().ToArray())
                if (b.enableCalled) { b.enableCalled = false; Send(b, "OnDisable"); }
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            b.enabledValue = value;
            if (building > 0 || b.destroyed) return;
            if (value && b.gameObject.activeInHierarchy) Wake(b.gameObject);
            else if (!value && b.enableCalled) { b.enableCalled = false; Send(b, "OnDisable"); }
        }

        internal static void Destroy(Object obj) { if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj); }

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (var o in list)
                {
                    if (o.destroyed) continue;
                    if (o is GameObject g) DestroyNow(g);
                    else DestroyComponent((Component)o);
                }
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.enableCalled) { b.enableCalled = false; Send(b, "OnDisable"); }
                if (b.awakeCalled) Send(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            var all = Subtree(go);
            foreach (var g in all) Disable(g);
            foreach (var g in all)
                foreach (var b in g.components.OfType<Behaviour>().ToArray())
                    if (b.awakeCalled) Send(b, "OnDestroy");
            go.transform.parent?.children.Remove(go.transform);
            foreach (var g in all)
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
                objects.Remove(g);
                var disposables = g.disposeOnDestroy.ToArray();
                g.disposeOnDestroy.Clear();
                foreach (var d in disposables) d.Dispose();
            }
            behaviours.RemoveAll(b => b.destroyed);
        }

        static void EndOfFrameLoad()
        {
            if (pendingLoad != null)
            {
                // Progress follows a fixed schedule of 0.3 a frame up to 0.9, unlike Unity, where
                // it tracks the real loading. From zero it reaches 0.9 on the third call, and the
                // scene loads then.
                pendingLoad.progress = Mathf.Min(0.9f, pendingLoad.progress + 0.3f);
                if (pendingLoad.progress < 0.9f) return;
                var op = pendingLoad;
                pendingLoad = null;
                LoadScene(op.sceneName);
                op.progress = 1f;
                op.isDone = true;
            }
            else if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original is GameObject g ? g : ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            building++;
            try
            {
                copy = Clone(source, parent, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform)) Serialization.CopyFields(c, pair.Value, map);
            }
            finally { building--; }
            if (building == 0) WakePending();
            return original is GameObject ? (T)(object)copy : (T)map[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.activeSelfValue = source.activeSelfValue;
            map[source] = go;
            var st = (RectTransform)source.transform;
            var t = (RectTransform)go.transform;
            map[st] = t;
            t.SetParent(parent, false);
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            t.anchorMin = st.anchorMin; t.anchorMax = st.anchorMax; t.pivot = st.pivot; t.sizeDelta = st.sizeDelta;
            foreach (var c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var cc = AddComponent(go, c.GetType());
                if (c is Behaviour b) ((Behaviour)cc).enabledValue = b.enabledValue;
                map[c] = cc;
            }
            foreach (var child in source.transform.children.ToArray()) Clone(child.gameObject, t, map);
            return go;
        }
    }

    // The engine's serializer, as far as the scripts feel it: which fields it keeps, that it never
    // leaves them null, and how it copies them when an object is instantiated.
    static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType)));
            return fieldCache[type] = list.ToArray();
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static bool IsClass(Type t) => t.IsClass && !t.IsAbstract && !t.IsGenericType && !typeof(Object).IsAssignableFrom(t)
            && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");

        /// <summary>
        /// Value types outside UnityEngine are never serialized here, so a custom [Serializable]
        /// struct field is neither filled nor copied by Instantiate, unlike Unity, which serializes
        /// such structs.
        /// </summary>
        static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsValueType && t.Namespace == "UnityEngine")
            || typeof(Object).IsAssignableFrom(t) || IsClass(t)
            || (t.IsArray && Serializable(t.GetElementType())) || (IsList(t) && Serializable(t.GetGenericArguments()[0]));

        static object Create(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        internal static void FillNulls(object target, int depth)
        {
            if (depth > 7) return;
            foreach (var f in Fields(target.GetType()))
            {
                var t = f.FieldType;
                var v = f.GetValue(target);
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (IsList(t) || IsClass(t)) v = Create(t);
                    else continue;
                    f.SetValue(target, v);
                }
                if (IsClass(t)) FillNulls(v, depth + 1);
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map));
        }

        static object Copy(object v, Type t, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
            if (t.IsArray)
            {
                var a = (Array)v;
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), t.GetElementType(), map), i);
                return n;
            }
            if (IsList(t))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) n.Add(Copy(e, t.GetGenericArguments()[0], map));
                return n;
            }
            if (IsClass(t))
            {
                var n = Create(t);
                CopyFields(v, n, map);
                return n;
            }
            return v;
        }
    }
}
