// Stand-in of the Unity player loop (not the engine): messages found by reflection and called in
// Unity's order, coroutines, Invoke, Destroy at frame end, and scenes made by builders that the
// host registers. The host drives it with Frame / Run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        public const float FrameStep = 0.02f;
        static readonly List<GameObject> s_roots = new List<GameObject>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<int, KeyValuePair<string, Action>> s_scenes = new Dictionary<int, KeyValuePair<string, Action>>();
        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        static List<Component> s_built;
        static bool s_inFrame;
        static int s_pendingScene = -1;
        static float s_fixedAccumulator;

        class InvokeEntry { public MonoBehaviour target; public string method; public float time; public float repeat; }

        internal static List<GameObject> Roots() { return s_roots.Where(g => !g.m_destroyed).ToList(); }
        internal static void Register(GameObject go) { s_roots.Add(go); }
        internal static void Unroot(GameObject go) { s_roots.Remove(go); }
        internal static void Reroot(GameObject go) { if (!s_roots.Contains(go)) s_roots.Add(go); }

        static IEnumerable<GameObject> All()
        {
            var stack = new Stack<Transform>();
            foreach (GameObject r in Enumerable.Reverse(Roots())) stack.Push(r.transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                yield return t.gameObject;
                for (int i = t.m_children.Count - 1; i >= 0; i--) stack.Push(t.m_children[i]);
            }
        }

        internal static IEnumerable<Object> AllObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in All().ToList())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.GetComponents(type)) yield return c;
            }
        }

        /// <summary>GameObject.Find: an active object by name, or by path from an object of that name.</summary>
        internal static GameObject Find(string path) { return Find(path, false); }
        public static GameObject Find(string path, bool includeInactive)
        {
            // The leading slash is dropped here, and the first name may match an object at any
            // depth. In Unity, a path starting with a slash matches only from a root object.
            string[] parts = path.TrimStart('/').Split('/');
            foreach (GameObject go in All().ToList())
            {
                if (go.name != parts[0] || (!includeInactive && !go.activeInHierarchy)) continue;
                Transform t = parts.Length == 1 ? go.transform : go.transform.Find(string.Join("/", parts.Skip(1)));
                if (t != null && (includeInactive || t.gameObject.activeInHierarchy)) return t.gameObject;
            }
            return null;
        }

        // ---------- messages ----------
        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (!s_methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                         .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                s_methods[key] = m;
            }
            return m;
        }

        internal static bool Call(Component target, string name, object arg = null)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { ConvertArg(arg, m.GetParameters()[0].ParameterType) });
                if (result is IEnumerator e && target is MonoBehaviour mb && m.ReturnType == typeof(IEnumerator)) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            return true;
        }

        static object ConvertArg(object arg, Type type)
        {
            if (arg == null || type.IsInstanceOfType(arg)) return arg;
            if (arg is string s)
            {
                if (type.IsEnum) return Enum.Parse(type, s);
                return Convert.ChangeType(s, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            return Convert.ChangeType(arg, type);
        }

        // ---------- lifecycle ----------
        internal static void Added(Component c)
        {
            if (s_built != null) { s_built.Add(c); return; }
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Activate(mb);
        }

        static void Activate(MonoBehaviour mb)
        {
            if (mb.m_destroyed) return;
            if (!mb.m_awoken) { mb.m_awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.m_onEnabled && mb.gameObject.activeInHierarchy && !mb.m_destroyed)
            {
                mb.m_onEnabled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour mb, bool stopCoroutines)
        {
            if (mb.m_onEnabled)
            {
                mb.m_onEnabled = false;
                Call(mb, "OnDisable");
            }
            if (stopCoroutines) StopCoroutines(mb);
        }

        internal static void RefreshActive(GameObject go)
        {
            if (s_built != null || go.m_destroyed) return;
            bool active = go.activeInHierarchy;
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour mb) { if (active) Activate(mb); else Deactivate(mb, true); }
            foreach (Transform child in go.transform.m_children.ToArray()) RefreshActive(child.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || s_built != null || b.gameObject == null) return;
            if (mb.enabled && mb.gameObject.activeInHierarchy) Activate(mb);
            else if (!mb.enabled) Deactivate(mb, false);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj is object) s_toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.m_components.ToArray()) DestroyComponent(c);
                go.m_destroyed = true;
                if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
                s_roots.Remove(go);
            }
            else if (obj is Component comp)
            {
                // Destroying a Transform here destroys its whole object. Unity refuses and logs an
                // error that destroying the transform component is not permitted.
                if (comp is Transform) DestroyNow(comp.gameObject);
                else { DestroyComponent(comp); comp.gameObject.m_components.Remove(comp); }
            }
            else obj.m_destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Deactivate(mb, true);
                CancelInvoke(mb, null);
                if (mb.m_awoken) Call(mb, "OnDestroy");
            }
            c.m_destroyed = true;
        }

        // ---------- coroutines and Invoke ----------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.wait = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.done = true; break; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = current;
                co.waitFrame = Time.frameCount;
                co.waitStart = current is WaitForSeconds ? Time.time : Time.realtimeSinceStartup;
                return;
            }
            s_coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (w)
            {
                case WaitForSeconds s: return Time.time >= co.waitStart + s.m_Seconds;
                case WaitForSecondsRealtime r: return Time.realtimeSinceStartup >= co.waitStart + r.waitTime;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine c: return c.done;
                case AsyncOperation a: return a.isDone;
                default: return Time.frameCount > co.waitFrame;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.done || !s_coroutines.Contains(co)) continue;
                if (co.owner.m_destroyed) { co.done = true; s_coroutines.Remove(co); continue; }
                if (Ready(co, endOfFrame)) Step(co);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, object routine)
        {
            foreach (Coroutine co in s_coroutines.Where(c => c.owner == owner && (c == routine as Coroutine || c.routine == routine as IEnumerator
                         || (routine is string s && c.routine.GetType().Name.Contains("<" + s + ">")))).ToArray())
            { co.done = true; s_coroutines.Remove(co); }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_coroutines.Where(c => c.owner == owner).ToArray()) { co.done = true; s_coroutines.Remove(co); }
        }

        internal static void Invoke(MonoBehaviour target, string method, float time, float repeat)
        {
            s_invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour target, string method) { s_invokes.RemoveAll(i => i.target == target && (method == null || i.method == method)); }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_invokes.ToArray())
            {
                if (e.time > Time.time || !s_invokes.Contains(e)) continue;
                if (e.repeat > 0) e.time += e.repeat; else s_invokes.Remove(e);
                if (e.target.m_destroyed) { s_invokes.Remove(e); continue; }
                if (e.target.isActiveAndEnabled || e.repeat <= 0) Call(e.target, e.method);
            }
        }

        // ---------- the frame ----------
        static List<MonoBehaviour> Behaviours() { return All().Where(g => g.activeInHierarchy).SelectMany(g => g.m_components.OfType<MonoBehaviour>()).ToList(); }

        static void Message(string name)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.isActiveAndEnabled && mb.m_started) Call(mb, name);
        }

        /// <summary>Runs one frame of <paramref name="realStep"/> seconds of real time.</summary>
        public static void Frame(float realStep = FrameStep)
        {
            s_inFrame = true;
            Time.Advance(realStep);
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.isActiveAndEnabled && !mb.m_started) { mb.m_started = true; Call(mb, "Start"); }
            s_fixedAccumulator += Time.deltaTime;
            while (s_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                s_fixedAccumulator -= Time.fixedDeltaTime;
                Message("FixedUpdate");
            }
            Message("Update");
            RunInvokes();
            RunCoroutines(false);
            Message("LateUpdate");
            // OnGUI runs once per frame here. Unity calls it once per GUI event, which is usually
            // several times a frame (layout and repaint at least).
            Message("OnGUI");
            RunCoroutines(true);
            foreach (var d in s_toDestroy.ToArray())
                if (d.Value <= Time.time) { s_toDestroy.Remove(d); DestroyNow(d.Key); }
            Input.EndFrame();
            s_inFrame = false;
            if (s_pendingScene >= 0) { int s = s_pendingScene; s_pendingScene = -1; LoadNow(s); }
        }

        /// <summary>Runs frames for <paramref name="seconds"/> of real time.</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameStep));
            for (int i = 0; i < frames; i++) Frame();
        }

        // ---------- scenes ----------
        public static void RegisterScene(int index, string name, Action build) { s_scenes[index] = new KeyValuePair<string, Action>(name, build); }
        internal static int SceneIndex(string name) { return s_scenes.First(s => s.Value.Key == name).Key; }
        internal static string SceneName(int index) { return s_scenes.TryGetValue(index, out var s) ? s.Key : ""; }

        internal static void LoadScene(int index)
        {
            if (s_inFrame) s_pendingScene = index;
            else LoadNow(index);
        }

        static void LoadNow(int index)
        {
            if (!s_scenes.ContainsKey(index)) { Debug.LogError("Scene " + index + " is not registered"); return; }
            foreach (GameObject root in Roots().Where(r => !r.m_dontDestroy)) DestroyNow(root);
            s_coroutines.RemoveAll(c => c.owner.m_destroyed);
            SceneManagement.SceneManager.SetActive(index);
            Time.LevelLoaded();
            s_built = new List<Component>();
            try { s_scenes[index].Value(); }
            finally
            {
                List<Component> built = s_built;
                s_built = null;
                foreach (Component c in built) if (c.GetType().Assembly != typeof(Player).Assembly) FillSerializedFields(c);
                foreach (MonoBehaviour mb in built.OfType<MonoBehaviour>())
                    if (mb.gameObject.activeInHierarchy) Activate(mb);
            }
            SceneManagement.SceneManager.RaiseLoaded();
        }

        /// <summary>As the missing scene would: an unset serialized field of an engine type gets a blank child named after it.</summary>
        static void FillSerializedFields(Component c)
        {
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(Player).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsInitOnly || f.IsNotSerialized || f.GetValue(c) != null) continue;
                    Type ft = f.FieldType;
                    object value = null;
                    if (typeof(Object).IsAssignableFrom(ft) && ft.Assembly != typeof(Player).Assembly) continue;
                    if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
                    {
                        GameObject child = new GameObject(f.Name);
                        child.transform.SetParent(c.transform, false);
                        value = ft == typeof(GameObject) ? (object)child : child.GetComponent(ft) ?? child.AddComponent(ft);
                    }
                    else if (ft == typeof(string)) value = "";
                    else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                    else if (typeof(Events.UnityEventBase).IsAssignableFrom(ft)) value = Activator.CreateInstance(ft);
                    else if (typeof(Object).IsAssignableFrom(ft) && !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null) value = Activator.CreateInstance(ft);
                    if (value != null) f.SetValue(c, value);
                }
        }

        // ---------- Instantiate ----------
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            foreach (Component c in map.Values.OfType<Component>().ToList()) Remap(c, map);
            copy.name = source.name + "(Clone)";
            s_roots.Add(copy);
            if (parent != null) copy.transform.SetParent(parent, false);
            else RefreshActive(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, true) { tag = source.tag, layer = source.layer };
            copy.m_activeSelf = source.m_activeSelf;
            map[source] = copy;
            foreach (Component c in source.m_components.Where(x => !x.m_destroyed))
            {
                // A memberwise copy keeps every field, private unserialized ones included. Unity's
                // Instantiate copies only serialized fields, so in Unity the other fields start
                // from their initial values in the clone.
                Component cc = (Component)c.ShallowCopy();
                cc.m_gameObject = copy;
                if (cc is MonoBehaviour mb) { mb.m_awoken = mb.m_started = mb.m_onEnabled = false; }
                copy.m_components.Add(cc);
                map[c] = cc;
            }
            Transform t = copy.transform;
            t.m_children = new List<Transform>();
            t.m_parent = null;
            foreach (Transform child in source.transform.m_children)
            {
                Transform ct = CopyTree(child.gameObject, map).transform;
                ct.m_parent = t;
                t.m_children.Add(ct);
            }
            return copy;
        }

        static void Remap(object target, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Transform) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string)) continue;
                    object v = f.GetValue(target);
                    if (v == null) continue;
                    object nv = RemapValue(v, map, depth);
                    if (!ReferenceEquals(nv, v)) f.SetValue(target, nv);
                }
        }

        static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static object RemapValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : v;
            // Each UnityEvent in a clone becomes a new empty one here, so its listeners are lost.
            // Unity's Instantiate copies the persistent listeners set in the inspector.
            if (v is Events.UnityEventBase) return Activator.CreateInstance(v.GetType());
            if (v is Array a)
            {
                Array na = (Array)a.Clone();
                for (int i = 0; i < na.Length; i++) { object e = na.GetValue(i); if (e != null) na.SetValue(RemapValue(e, map, depth), i); }
                return na;
            }
            Type vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(vt);
                foreach (object e in (IList)v) nl.Add(e == null ? null : RemapValue(e, map, depth));
                return nl;
            }
            // Nested serializable objects are copied only four levels deep here, while Unity's
            // serializer goes to a depth of ten. Anything deeper stays shared with the original
            // here.
            if (depth < 4 && vt.IsClass && vt.IsSerializable && (vt.Namespace == null || !vt.Namespace.StartsWith("System")))
            {
                object copy = s_memberwiseClone.Invoke(v, null);
                Remap(copy, map, depth + 1);
                return copy;
            }
            return v;
        }
    }
}
