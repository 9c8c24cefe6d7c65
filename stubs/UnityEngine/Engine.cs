// Stand-in for the Unity player loop: not part of Unity's API, the host (example/) drives it.
// It keeps the scene's objects, calls the message methods by name as Unity does, runs coroutines,
// destroys objects, clones prefabs and resets all stand-in state between runs.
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
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<(Object obj, float due)> doomed = new List<(Object, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static bool loading;
        internal static int frameCount;

        // Every object of the scene and of DontDestroyOnLoad, depth first, inactive ones too.
        public static IEnumerable<GameObject> All() => roots.ToList().SelectMany(Tree);
        internal static IEnumerable<GameObject> Tree(GameObject root) =>
            new[] { root }.Concat(root.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

        // Takes an object built by the host out of the scene so that it serves as a prefab asset.
        public static GameObject Prefab(GameObject go)
        {
            roots.Remove(go);
            return go;
        }

        /// <summary>
        /// Each Frame runs FixedUpdate and the physics step exactly once. Unity runs them on their
        /// own fixed timestep, zero or several times per rendered frame. Frame also sends no
        /// LateUpdate, which Unity calls after Update.
        /// </summary>
        public static void Frame()
        {
            frameCount++;
            Time.time = frameCount * Time.deltaTime;
            foreach (Behaviour b in Live())
                if (!b.started && b.isActiveAndEnabled && !b.destroyed) { b.started = true; Send(b, "Start"); }
            foreach (Behaviour b in Live()) if (Running(b)) Send(b, "FixedUpdate");
            foreach (Rigidbody2D body in Live().OfType<Rigidbody2D>()) body.Step();
            foreach (Behaviour b in Live()) if (Running(b)) Send(b, "Update");
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) coroutines.Remove(co);
                else if (frameCount >= co.notBeforeFrame && Time.time >= co.wakeAt) Advance(co);
            }
            foreach (var d in doomed.ToList())
                if (Time.time >= d.due - 1e-4f) { doomed.Remove(d); DestroyNow(d.obj); }
            Input.EndFrame();
        }
        static List<Behaviour> Live() => All().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Behaviour>().ToList();
        static bool Running(Behaviour b) => b.started && !b.destroyed && b.isActiveAndEnabled;

        // Sends OnApplicationFocus as the window gains or loses focus.
        public static void Focus(bool hasFocus)
        {
            foreach (Behaviour b in Live()) Send(b, "OnApplicationFocus", hasFocus);
        }

        // Calls a message method by name, private ones too; an exception is logged, as Unity does.
        public static void Send(Component c, string message, params object[] args)
        {
            var key = (c.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = c.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                messages[key] = method;
            }
            if (method == null) return;
            try { method.Invoke(c, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
        }

        static void LogException(Exception e) => Debug.Write(LogType.Exception, $"{e.GetType().Name}: {e.Message}", e.StackTrace);

        // Awake, then OnEnable, for components of active objects under go; OnEnable again for woken ones
        // when go has just been activated.
        internal static void Awaken(GameObject go, bool activated)
        {
            foreach (GameObject g in Tree(go).Where(g => g.activeInHierarchy).ToList())
                foreach (Component c in g.components.ToList())
                {
                    bool wasAwake = c.awoken;
                    if (!wasAwake) { c.awoken = true; Send(c, "Awake"); }
                    if (c is Behaviour b && b.enabled && (!wasAwake || activated)) Send(b, "OnEnable");
                }
        }
        internal static void Disable(GameObject go)
        {
            List<GameObject> tree = Tree(go).ToList();
            foreach (GameObject g in tree)
                foreach (Behaviour b in g.components.OfType<Behaviour>().Where(b => b.awoken && b.enabled).ToList())
                    Send(b, "OnDisable");
            coroutines.RemoveAll(co => tree.Contains(co.owner.gameObject));
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is Component c)
            {
                if (c is Behaviour b && b.awoken && b.isActiveAndEnabled) Send(b, "OnDisable");
                Destroyed(c);
                c.gameObject.components.Remove(c);
                return;
            }
            GameObject go = (GameObject)obj;
            if (go.activeInHierarchy) Disable(go);
            foreach (GameObject g in Tree(go).ToList())
            {
                foreach (Component comp in g.components) Destroyed(comp);
                g.destroyed = true;
            }
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            roots.Remove(go);
        }
        static void Destroyed(Component c)
        {
            if (c.awoken) Send(c, "OnDestroy");
            c.destroyed = true;
            if (c is Collider2D collider) colliders.Remove(collider);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        // Runs to the next yield: null waits a frame, WaitForSeconds waits its time.
        static void Advance(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (!more) { coroutines.Remove(co); return; }
            co.notBeforeFrame = frameCount + 1;
            // A yielded Coroutine, like any value other than WaitForSeconds, waits only one frame
            // here, whereas Unity resumes the routine only after the yielded Coroutine has
            // finished.
            co.wakeAt = co.routine.Current is WaitForSeconds w ? Time.time + w.seconds - 1e-4f : 0f;
        }

        // Deep copy of a hierarchy: public and [SerializeField] fields are copied, references into the
        // copied hierarchy point at the copies, other fields start fresh. Returns original -> copy.
        internal static Dictionary<Object, Object> Clone(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component).ToList()) CopyFields(pair.Key, pair.Value, map);
            if (parent != null) root.transform.SetParent(parent, false);
            if (!loading) Awaken(root, false);
            return map;
        }
        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            {
                tag = source.tag, layer = source.layer, active = source.active
            };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        f.SetValue(to, MapValue(f.GetValue(from), map));
            if (from is Behaviour b) ((Behaviour)to).isEnabled = b.isEnabled;
        }
        static object MapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
            if (value is Array array)
            {
                var copyArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copyArray.SetValue(MapValue(array.GetValue(i), map), i);
                return copyArray;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copyList = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copyList.Add(MapValue(item, map));
                return copyList;
            }
            // Unlike Unity's serializer, a plain class instance held in a field, array or list is
            // shared between original and copy rather than copied.
            return value;
        }

        // Clears every stand-in's state, as a fresh start of the player does.
        public static void Reset()
        {
            foreach (GameObject root in roots.ToList()) DestroyNow(root);
            roots.Clear(); colliders.Clear(); doomed.Clear(); coroutines.Clear();
            frameCount = 0;
            Time.time = 0;
            Input.Reset();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Application.Reset();
            SceneManager.Reset();
            AI.NavMesh.cells.Clear();
            Mirror.NetworkServer.active = false;
            Steamworks.SteamAPI.Reset();
        }
    }
}
