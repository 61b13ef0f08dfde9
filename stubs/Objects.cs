// Stand-in for Unity's object model (Object, GameObject, Component, Transform, MonoBehaviour) and, in Engine,
// the host part that Unity itself plays: it runs the frames, the Invokes and the Destroys.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b && (a is null || b is null));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj) => Engine.destroying.Add(obj);

        /// <summary>
        /// No Awake runs on the copies here, while Unity calls Awake during Instantiate on active
        /// objects; copied components also share arrays and lists with the original, where Unity
        /// gives each copy its own.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = original.Copy(null, copies);
            foreach (Component c in copies.Values.OfType<Component>())
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && copies.TryGetValue(o, out Object mapped))
                            f.SetValue(c, mapped);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        internal List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        internal bool live => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.live);

        /// <summary>
        /// Only sets the flag; Unity also calls OnEnable or OnDisable on the object's behaviours,
        /// which nothing does here.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            // Awake runs at once even on an inactive object or under an inactive parent; Unity
            // defers Awake until the object becomes active.
            Engine.Call(c, "Awake");
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// A message no behaviour handles is silently ignored here, whereas Unity's default
        /// RequireReceiver option logs an error.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
                Engine.Call(b, methodName, value);
        }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.live && o.name == name);
        /// <summary>
        /// Any string works as a tag here, in the setter and in this search; Unity throws for a tag
        /// missing from its tag list.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(o => o.live && o.tag == tag);

        internal GameObject Copy(Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, activeSelf = activeSelf };
            copies[this] = copy;
            copies[transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in components)
            {
                var cc = (Component)c.MemberwiseCopy();
                cc.gameObject = copy;
                if (cc is MonoBehaviour b) b.started = false;
                copy.components.Add(cc);
                copies[c] = cc;
            }
            foreach (Transform child in transform.children)
                child.gameObject.Copy(copy.transform, copies);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal object MemberwiseCopy() => MemberwiseClone();
    }

    public enum Space { Self }

    public class Transform : Component
    {
        Transform _parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set
            {
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
                position = p;
                rotation = r;
                localScale = value == null ? s : new Vector3(s.x / value.lossyScale.x, s.y / value.lossyScale.y, s.z / value.lossyScale.z);
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition);
            set
            {
                if (_parent == null) { localPosition = value; return; }
                Vector3 p = Quaternion.Inverse(_parent.rotation) * (value - _parent.position), s = _parent.lossyScale;
                localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 right => rotation * Vector3.right;
        internal Vector3 up => rotation * Vector3.up;
        internal Vector3 forward => rotation * Vector3.forward;
        internal Vector3 size => lossyScale;
        public Vector3 TransformDirection(Vector3 v) => rotation * v;
        public Vector3 InverseTransformDirection(Vector3 v) => Quaternion.Inverse(rotation) * v;
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) => localRotation = localRotation * Quaternion.Euler(eulers);
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Engine.time + time));

        /// <summary>
        /// Writes to standard output; Unity's print goes through Debug.Log.
        /// </summary>
        public static void print(object message) => Console.WriteLine(message);
    }

    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    /// <summary>The host part: what Unity's player loop does for a scene. Not an engine API.</summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static List<Object> destroying = new List<Object>();
        internal static float time;

        internal static void Call(Component target, string method, params object[] args)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (m != null)
                {
                    m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
                    return;
                }
            }
        }

        /// <summary>Steps one frame: Start, FixedUpdate, Update, due Invokes, then the frame's Destroys.</summary>
        public static void Step()
        {
            time += Time.deltaTime;
            var live = objects.Where(o => o.live).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in live.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            // FixedUpdate runs once per Step whenever timeScale is above 0, unlike Unity, which
            // runs it once per elapsed fixed timestep, zero or several times a frame.
            if (Time.timeScale > 0)
                foreach (MonoBehaviour b in live) Call(b, "FixedUpdate");
            foreach (MonoBehaviour b in live) Call(b, "Update");
            while (invokes.Count > 0 && invokes.MinBy(i => i.due) is var next && next.due <= time)
            {
                invokes.Remove(next);
                if (next.target) Call(next.target, next.method);
            }
            foreach (Object o in destroying.ToList()) Remove(o);
            destroying.Clear();
            Input.wasHeld = Input.held;
        }

        static void Remove(Object o)
        {
            if (!o) return;
            o.destroyed = true;
            if (o is Component c)
            {
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour) Call(c, "OnDestroy");
                return;
            }
            var go = (GameObject)o;
            go.transform.parent?.children.Remove(go.transform);
            objects.Remove(go);
            foreach (Component gc in go.components.ToList()) Remove(gc);
            foreach (Transform child in go.transform.children.ToList()) Remove(child.gameObject);
        }

        /// <summary>Moves the mouse and holds or releases its button for the next frame.</summary>
        public static void Mouse(Vector3 position, bool held)
        {
            Input.mousePosition = position;
            Input.held = held;
        }

        /// <summary>Clears the engine: no objects, no settings, time and scene back to the start.</summary>
        public static void Clear()
        {
            foreach (GameObject o in objects) o.destroyed = true;
            objects.Clear();
            invokes.Clear();
            destroying.Clear();
            time = 0;
            Time.timeScale = 1;
            Time.unscaledDeltaTime = 0.02f;
            PlayerPrefs.DeleteAll();
            Input.held = Input.wasHeld = false;
            Input.mousePosition = Vector3.zero;
            SceneManagement.SceneManager.LoadScene(0);
            Networking.NetworkManager.host = null;
        }
    }
}
