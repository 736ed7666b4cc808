// Stand-in for the Unity player loop: the part of the engine that wakes the scene (Awake, OnEnable, Start), runs the
// frames (Update, coroutines, Invoke, LateUpdate, end of frame), destroys objects at the end of a frame, copies objects
// for Instantiate and fills the blank parts that the scene would hold. The host and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        static readonly List<KeyValuePair<int, Action>> later = new List<KeyValuePair<int, Action>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static readonly Stopwatch clock = new Stopwatch();
        static int orderCounter;
        static float fixedTime;

        public static bool Started { get; private set; }
        public static bool QuitRequested { get; internal set; }
        // Stand-ins that work over time (tweens, dialogs, animations) run here once a frame, and reset with the scene.
        public static event Action OnFrame;
        public static event Action OnReset;

        // What a stand-in answers on a later frame, as a service's answer arrives: run that many frames on.
        public static void Later(int frames, Action action) { later.Add(new KeyValuePair<int, Action>(Time.frameCount + frames, action)); }

        internal static int NextOrder() { return ++orderCounter; }
        internal static void Register(GameObject g) { objects.Add(g); }
        internal static IEnumerable<GameObject> Live() { return objects.Where(g => !g.destroyed).ToList(); }

        // An object kept out of the scene, as a prefab or an asset is: it never wakes and is never found.
        public static GameObject MakeAsset(GameObject g) { g.isAsset = true; return g; }

        public static void StartScene()
        {
            clock.Restart();
            Started = true;
            foreach (GameObject g in objects.Where(g => g.transform.parent == null && g.activeInHierarchy).ToList())
                Activate(g);
        }

        public static void Frame()
        {
            float real = (float)clock.Elapsed.TotalSeconds;
            Time.unscaledDeltaTime = Math.Min(real - Time.unscaledTime, Time.maximumDeltaTime);
            Time.unscaledTime = real;
            Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            foreach (MonoBehaviour m in behaviours.ToList())
                if (m.awoken && !m.started && m.isActiveAndEnabled && !m.destroyed)
                {
                    m.started = true;
                    Message(m, "Start");
                }
            float frameDelta = Time.deltaTime;
            Time.deltaTime = Time.fixedDeltaTime;
            for (fixedTime += frameDelta; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime)
                foreach (MonoBehaviour m in behaviours.ToList()) if (m.started && m.isActiveAndEnabled && !m.destroyed) Message(m, "FixedUpdate");
            Time.deltaTime = frameDelta;
            foreach (MonoBehaviour m in behaviours.ToList()) if (m.started && m.isActiveAndEnabled && !m.destroyed) Message(m, "Update");
            foreach (Invocation i in invocations.ToList())
            {
                if (i.due > Time.time || !invocations.Contains(i)) continue;
                if (i.rate < 0) invocations.Remove(i); else i.due += Math.Max(i.rate, 0.0001f);
                if (!i.owner.destroyed) Call(i.owner, i.method, null);
            }
            StepCoroutines(false);
            foreach (MonoBehaviour m in behaviours.ToList()) if (m.started && m.isActiveAndEnabled && !m.destroyed) Message(m, "LateUpdate");
            foreach (var l in later.Where(l => l.Key <= Time.frameCount).ToList())
            {
                later.Remove(l);
                try { l.Value(); } catch (Exception e) { Debug.LogException(e); }
            }
            OnFrame?.Invoke();
            StepCoroutines(true);
            foreach (var d in doomed.ToList())
                if (d.Value <= Time.time) { doomed.Remove(d); DestroyNow(d.Key); }
            PlayerPrefs.Flush();
        }

        public static void Quit()
        {
            foreach (MonoBehaviour m in behaviours.ToList()) if (m.awoken) Message(m, "OnApplicationQuit");
            PlayerPrefs.Flush();
        }

        // Ends the scene so that another can be built in the same process (the tests do).
        public static void Reset()
        {
            foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invocations.Clear(); doomed.Clear(); later.Clear();
            Started = false; QuitRequested = false;
            Time.time = Time.unscaledTime = 0; Time.timeScale = 1; Time.frameCount = 0;
            PlayerPrefs.Reload();
            OnReset?.Invoke();
        }

        // ---- lifecycle ----

        internal static Component CreateComponent(Type type)
        {
            return (Component)Activator.CreateInstance(type, true);
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour m = c as MonoBehaviour;
            if (m == null) return;
            behaviours.Add(m);
            if (Started && c.owner.activeInHierarchy) Awaken(m);
        }

        static void Awaken(MonoBehaviour m)
        {
            if (!m.awoken)
            {
                m.awoken = true;
                FillBlanks(m);
                Message(m, "Awake");
            }
            if (m.enabledValue && !m.destroyed && m.owner.activeInHierarchy) Message(m, "OnEnable");
        }

        static void Activate(GameObject g)
        {
            foreach (GameObject o in Subtree(g, false).ToList())
                foreach (MonoBehaviour m in o.components.OfType<MonoBehaviour>().ToList())
                    if (!m.destroyed && o.activeInHierarchy) Awaken(m);
        }

        static void Deactivate(GameObject g)
        {
            foreach (GameObject o in Subtree(g, false, true).ToList())
                foreach (MonoBehaviour m in o.components.OfType<MonoBehaviour>().ToList())
                {
                    coroutines.RemoveAll(c => c.owner == m && (c.done = true));
                    if (m.awoken && m.enabledValue && !m.destroyed) Message(m, "OnDisable");
                }
        }

        internal static void HierarchyChanged(GameObject g, bool wasActive)
        {
            if (!Started || g.activeInHierarchy == wasActive) return;
            if (wasActive) Deactivate(g); else Activate(g);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour m = b as MonoBehaviour;
            if (m == null || !Started || !m.owner.activeInHierarchy) return;
            if (!m.awoken) Awaken(m);
            else Message(m, m.enabledValue ? "OnEnable" : "OnDisable");
        }

        // Preorder walk; activeOnly follows active objects only (ignoring the root's own state when forced).
        internal static IEnumerable<GameObject> Subtree(GameObject g, bool includeInactive, bool ignoreRootState = false)
        {
            if (!includeInactive && !ignoreRootState && !g.activeInHierarchy) yield break;
            yield return g;
            foreach (Transform c in g.transform.children.ToList())
                if (includeInactive || c.gameObject.activeSelfValue)
                    foreach (GameObject o in Subtree(c.gameObject, includeInactive, true)) yield return o;
        }

        // ---- destroy ----

        internal static void Destroy(Object obj, float t)
        {
            if (obj != null) doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        /// <summary>
        /// A Transform reaches the last branch and is only marked destroyed in this stub, unlike
        /// Unity, which refuses to destroy a Transform and logs an error.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject g = obj as GameObject;
            Component comp = obj as Component;
            if (g != null)
            {
                if (Started && g.activeInHierarchy) Deactivate(g);
                List<GameObject> all = Subtree(g, true).ToList();
                foreach (GameObject o in all)
                    foreach (MonoBehaviour m in o.components.OfType<MonoBehaviour>()) if (m.awoken) Message(m, "OnDestroy");
                g.transform.parentValue?.children.Remove(g.transform);
                foreach (GameObject o in all)
                {
                    o.destroyed = true;
                    foreach (Component c in o.components) Forget(c);
                }
            }
            else if (comp != null && !(comp is Transform))
            {
                MonoBehaviour m = comp as MonoBehaviour;
                if (m != null && m.awoken)
                {
                    if (m.isActiveAndEnabled) Message(m, "OnDisable");
                    Message(m, "OnDestroy");
                }
                comp.owner?.components.Remove(comp);
                Forget(comp);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            MonoBehaviour m = c as MonoBehaviour;
            if (m == null) return;
            behaviours.Remove(m);
            coroutines.RemoveAll(co => co.owner == m && (co.done = true));
            invocations.RemoveAll(i => i.owner == m);
        }

        // ---- finding ----

        // The host finds objects by name or path, inactive ones too when asked.
        public static GameObject Find(string name, bool includeInactive)
        {
            return includeInactive ? FindIn(name, false) : Find(name);
        }

        internal static GameObject Find(string name) { return FindIn(name, true); }

        static GameObject FindIn(string name, bool activeOnly)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject g in objects)
            {
                if (g.destroyed || g.name != path[path.Length - 1] || activeOnly && !g.activeInHierarchy || g.transform.root.gameObject.isAsset) continue;
                Transform t = g.transform;
                int i = path.Length - 2;
                for (; i >= 0; i--)
                {
                    t = t.parentValue;
                    if (t == null || t.name != path[i]) break;
                }
                if (i < 0 && (!name.StartsWith("/") || t.parentValue == null)) return g;
            }
            return null;
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject g in objects.ToList())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (Component c in g.components.ToList()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- messages and reflection ----

        static MethodInfo Method(Type type, string name, int args = -1)
        {
            string key = type.FullName + "." + name + "/" + args;
            MethodInfo mi;
            if (methods.TryGetValue(key, out mi)) return mi;
            for (Type t = type; t != null && mi == null; t = t.BaseType)
                mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && (args < 0 ? m.GetParameters().Length <= 1 : m.GetParameters().Length == args));
            return methods[key] = mi;
        }

        static void Message(MonoBehaviour m, string name)
        {
            if (Method(m.GetType(), name, 0) == null) return;
            IEnumerator routine = Call(m, name, null) as IEnumerator;
            if (routine != null) StartCoroutine(m, routine);
        }

        // Calls a method by name as the engine does for messages, Invoke and buttons; an exception is logged, not thrown.
        public static object Call(object target, string name, object arg, bool hasArg = false)
        {
            MethodInfo mi = Method(target.GetType(), name, hasArg ? 1 : 0) ?? Method(target.GetType(), name, -1);
            if (mi == null) { Debug.LogError(target.GetType().Name + " has no method " + name); return null; }
            object[] args = mi.GetParameters().Length == 0 ? null : new[] { Convert(arg, mi.GetParameters()[0].ParameterType) };
            try { return mi.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value ?? (type.IsValueType ? Activator.CreateInstance(type) : null);
            string s = value.ToString();
            if (type.IsEnum) return int.TryParse(s, out int n) ? Enum.ToObject(type, n) : Enum.Parse(type, s, true);
            if (typeof(Object).IsAssignableFrom(type))
            {
                GameObject g = Find(s);
                return type == typeof(GameObject) ? g : g?.GetComponent(type);
            }
            return System.Convert.ChangeType(s, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        internal static void SendMessage(GameObject g, string name, object value, bool hasValue, bool requireReceiver = true)
        {
            bool received = false;
            foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (m.destroyed || (Method(m.GetType(), name, hasValue ? 1 : 0) ?? Method(m.GetType(), name, 0)) == null) continue;
                received = true;
                Call(m, name, value, hasValue);
            }
            if (!received && requireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.owner != null && !owner.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, method = routine.GetType().Name.Split('>')[0].TrimStart('<') };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            coroutines.RemoveAll(c => c.owner == owner && which(c) && (c.done = true));
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
                if (!co.done && Ready(co, endOfFrame)) Advance(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waiting;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= co.resumeAt;
            if (w is WaitForSecondsRealtime) return Time.unscaledTime >= co.resumeAt;
            if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return true;
        }

        static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); break; }
                if (!moved) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator && !(y is CustomYieldInstruction)) { co.stack.Push((IEnumerator)y); continue; }
                if (y is CustomYieldInstruction && !((CustomYieldInstruction)y).keepWaiting) continue; // as in Unity: no wait when already met
                co.waiting = y;
                if (y is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
                if (y is WaitForSecondsRealtime) co.resumeAt = Time.unscaledTime + ((WaitForSecondsRealtime)y).waitTime;
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        class Invocation { public MonoBehaviour owner; public string method; public float due, rate; }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float rate)
        {
            invocations.Add(new Invocation { owner = owner, method = method, due = Time.time + time, rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invocations.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invocations.Any(i => i.owner == owner && (method == null || i.method == method));
        }

        // ---- what the scene would hold ----

        // An engine component that a script asks for and the object lacks is added blank.
        internal static bool IsBlankComponent(Type type)
        {
            return type.Assembly == typeof(Engine).Assembly && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract
                && !typeof(Transform).IsAssignableFrom(type) && type != typeof(MonoBehaviour) && type != typeof(Behaviour)
                && type != typeof(Component) && type.Namespace != null && type.Namespace.StartsWith("UnityEngine");
        }

        static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)));
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static readonly HashSet<Type> ArtTypes = new HashSet<Type> { typeof(Sprite), typeof(Texture), typeof(Texture2D), typeof(AudioClip), typeof(AnimationClip), typeof(Font), typeof(Material) };

        /// <summary>
        /// Null serialized fields get blanks here: empty arrays and lists, as Unity gives, but also
        /// named art assets and new child objects or components for object references, unlike
        /// Unity, which leaves an unassigned reference null. A field of a plain serializable class
        /// stays null here, where Unity's deserializer creates an instance.
        /// </summary>
        static void FillBlanks(MonoBehaviour m)
        {
            if (m.GetType().Assembly == typeof(Engine).Assembly) return;
            foreach (FieldInfo f in Fields(m.GetType()))
            {
                if (!IsSerialized(f) || f.IsDefined(typeof(HideInInspector)) || f.GetValue(m) != null) continue;
                Type t = f.FieldType;
                object blank = null;
                if (t.IsArray) blank = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) blank = Activator.CreateInstance(t);
                else if (ArtTypes.Contains(t))
                {
                    blank = Activator.CreateInstance(t == typeof(Texture) ? typeof(Texture2D) : t, true);
                    ((Object)blank).name = f.Name;
                }
                else if (t == typeof(GameObject) || IsBlankComponent(t) || t == typeof(Transform) || t == typeof(RectTransform))
                {
                    GameObject g = new GameObject(f.Name);
                    g.transform.SetParent(m.transform, false);
                    blank = t == typeof(GameObject) ? g : typeof(Transform).IsAssignableFrom(t) ? g.transform : (object)g.AddComponent(t);
                }
                if (blank != null) f.SetValue(m, blank);
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.owner;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>(), true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject clone = CloneStructure(source, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, pair.Key.GetType().Assembly == typeof(Engine).Assembly);
            clone.name = source.name + "(Clone)";
            clone.transform.parentValue = parent;
            parent?.children.Add(clone.transform);
            if (Started && clone.activeInHierarchy) Activate(clone);
            return (Object)map[original];
        }

        static GameObject CloneStructure(GameObject source, Dictionary<object, object> map)
        {
            GameObject g = new GameObject(source.name);
            g.activeSelfValue = source.activeSelfValue;
            g.tag = source.tag;
            map[source] = g;
            map[source.transform] = g.transform;
            foreach (Component c in source.components.Skip(1))
            {
                Component copy = CreateComponent(c.GetType());
                g.AddInternal(copy);
                if (copy is MonoBehaviour) behaviours.Add((MonoBehaviour)copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject cg = CloneStructure(child.gameObject, map);
                cg.transform.parentValue = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, bool engineType)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                if (f.IsStatic || f.IsNotSerialized || (!engineType && !IsSerialized(f)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                if (f.IsInitOnly && !engineType) continue;
                object value;
                if (TryCloneValue(f.GetValue(from), f.FieldType, map, engineType, out value)) f.SetValue(to, value);
            }
        }

        static bool TryCloneValue(object v, Type type, Dictionary<object, object> map, bool engineType, out object result)
        {
            result = v;
            if (v == null || v is string || type.IsPrimitive || type.IsEnum) return true;
            if (v is Object)
            {
                object mapped;
                if (map.TryGetValue(v, out mapped)) result = mapped;
                return true;
            }
            if (v is Events.UnityEventBase) { result = Activator.CreateInstance(v.GetType()); return true; }
            if (type.IsValueType) return true;
            if (v is Array)
            {
                Array a = (Array)v, copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    if (TryCloneValue(a.GetValue(i), type.GetElementType(), map, engineType, out object e)) copy.SetValue(e, i);
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)v)
                    if (TryCloneValue(item, type.GetGenericArguments()[0], map, engineType, out object e)) list.Add(e);
                result = list;
                return true;
            }
            if (type.IsSerializable && !type.IsAbstract && !type.IsGenericType)
            {
                result = Activator.CreateInstance(type, true);
                CopyFields(v, result, map, false);
                return true;
            }
            return engineType;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal float resumeAt;
        internal bool done;
        internal string method;
        internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Ready has no case for this type, so in this stub a coroutine that yields it resumes in the
    /// ordinary step after Update, unlike Unity, which resumes it after FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        public float waitTime;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// The base operation always reports done in this stub, so progress is always 1 and a yield
        /// on it resumes at the next step, unlike Unity, where a running operation is not done and
        /// reports partial progress until it finishes.
        /// </summary>
        public virtual bool isDone { get { return true; } }
        public float progress { get { return isDone ? 1f : 0f; } }
    }
}
