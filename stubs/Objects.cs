// Stand-in for the Unity engine (UnityEngine): objects, game objects, components and transforms.
// A plain stand-in that lets the game's scripts run without the engine; it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(Live(a), Live(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        static Object Live(Object o) => o is null || o.destroyed ? null : o;

        public static T Instantiate<T>(T original) where T : Object => Copy(original, null, Quaternion.identity, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
            => Copy(original, position, rotation, parent);

        /// <summary>Copies the object with its children, components and field values; references inside the copied
        /// hierarchy point at the copies. For a component, its object is copied and the copy's component returned.</summary>
        static T Copy<T>(T original, Vector3? position, Quaternion rotation, Transform parent) where T : Object
        {
            GameObject go = original.Holder;
            var map = new Dictionary<Object, Object>();
            bool loading = Engine.loading;
            Engine.loading = true; // no messages until the copy is whole
            GameObject copy = Clone(go, map);
            foreach (var pair in map)
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            copy.name = go.name + "(Clone)";
            copy.transform.parent = parent;
            if (position != null)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation;
            }
            Engine.loading = loading;
            Engine.Refresh();
            return (T)map[original];
        }

        static GameObject Clone(GameObject go, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(go.name) { tag = go.tag, activeSelf = go.activeSelf };
            map[go] = copy;
            copy.components.Clear();
            foreach (var c in go.components)
            {
                var cc = (Component)Activator.CreateInstance(c.GetType());
                cc.go = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            copy.transform = (Transform)copy.components[0];
            foreach (var child in go.transform.children)
                Clone(child.gameObject, map).transform.parent = copy.transform;
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized)
                    {
                        object v = f.GetValue(from);
                        // A value outside the copied hierarchy is assigned as is, so a List or
                        // array field is one shared object in original and copy; Unity serializes
                        // such fields, giving the copy its own list.
                        f.SetValue(to, v is Object o && map.TryGetValue(o, out var m) ? m : v);
                    }
        }

        /// <summary>Removes the object at the end of the frame, or after t seconds of game time.</summary>
        public static void Destroy(Object obj, float t = 0f) => Engine.destroys.Add((obj, Engine.time + t));

        /// <summary>
        /// Only a GameObject is accepted here and a component throws InvalidCastException, whereas
        /// Unity keeps the object that the component sits on.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        internal virtual void Kill() => destroyed = true;

        /// <summary>The object itself, or the object a component sits on.</summary>
        internal GameObject Holder => this as GameObject ?? ((Component)this).gameObject;
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;

        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
            foreach (var type in components) AddComponent(type);
        }

        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Refresh();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.go = this;
            if (c is Transform t)
            {
                // Adding a RectTransform makes it the object's transform, in the old one's place.
                Transform old = transform;
                transform = t;
                if (old == null) components.Add(t);
                else
                {
                    components[0] = t;
                    (t.localPosition, t.localRotation, t.localScale, t.children) = (old.localPosition, old.localRotation, old.localScale, old.children);
                    foreach (var child in t.children) child.parentTransform = t;
                    t.parent = old.parent;
                    old.parent = null;
                }
            }
            else components.Add(c);
            Engine.Refresh();
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        /// <summary>The object itself first, then its children, depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.children.Count; i++)
                found = transform.children[i].gameObject.GetComponentInChildren<T>();
            return found;
        }

        /// <summary>
        /// A plain string comparison, so a tag that is not defined just gives false here, while
        /// Unity reports an error for it.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>The first active object of the scene with that name; prefabs are not in the scene.</summary>
        public static GameObject Find(string name) => Engine.objects.Find(g => g.name == name && g.activeInHierarchy);

        internal override void Kill()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToArray()) child.gameObject.Kill();
            transform.parent = null;
            foreach (var c in components.ToArray()) c.Kill();
            destroyed = true;
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();

        internal override void Kill()
        {
            destroyed = true;
            go.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool on = true;
        [NonSerialized] internal bool awake, live, started;

        public bool enabled
        {
            get => on;
            set { on = value; Engine.Refresh(); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, null));
    }

    /// <summary>Children follow their parent's position and rotation (the parent's scale is not applied).</summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        /// <summary>Setting it keeps the local position, rotation and scale.</summary>
        public Transform parent
        {
            get => parentTransform;
            // Unity's parent setter keeps the world position, rotation and scale instead, so an
            // object moved under a parent here shifts by that parent's position and rotation.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler(eulers);
            else rotation = Quaternion.Euler(eulers) * rotation;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
            => position += relativeTo == Space.Self ? rotation * translation : translation;
    }

    public class RectTransform : Transform { }
}
