// Stand-in for the Unity engine's object model (UnityEngine): objects, GameObjects, components and
// transforms, prefabs and the scene with its lifecycle calls. It is not the engine: nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other is null && !this;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, true, null, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, true, null, position, rotation);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, true, parent, null, null);

        public static void Destroy(Object obj)
        {
            // Destruction happens at once here, taking the components and children in the same
            // call, whereas Unity holds back Destroy until after the current frame's updates.
            if (!obj) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            obj.destroyed = true;
        }

        public static void DestroyImmediate(Object obj) => Destroy(obj);

        // Copies an object; a GameObject is copied with its hierarchy, and references inside it are
        // pointed at the copies. A scene copy gets Awake on its components, a prefab copy nothing.
        internal static Object Clone(Object original, bool scene, Transform parent, Vector3? position, Quaternion? rotation)
        {
            // Any other Object, a Component included, is copied alone with its fields as they
            // stand, so a copied component still points at the original GameObject; Unity's
            // Instantiate of a component copies its whole GameObject and returns the copy's
            // component.
            if (!(original is GameObject go))
            {
                var copy = (Object)original.MemberwiseClone();
                copy.destroyed = false;
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(go, map);
            foreach (Object o in map.Values.ToList()) RemapFields(o, map);
            root.transform._parent = null;
            root.prefab = !scene;
            root.name = scene ? go.name + "(Clone)" : go.name;
            if (parent) root.transform.parent = parent;
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            if (scene) root.Awaken();
            return root;
        }

        private static GameObject CopyTree(GameObject g, Dictionary<Object, Object> map)
        {
            var n = (GameObject)g.MemberwiseClone();
            map[g] = n;
            GameObject.all.Add(n);
            n.components = new List<Component>();
            foreach (Component c in g.components)
            {
                var k = (Component)c.MemberwiseClone();
                k.gameObject = n;
                k.started = false;
                map[c] = k;
                n.components.Add(k);
            }
            n.transform = (Transform)map[g.transform];
            n.transform.children = new List<Transform>();
            foreach (Transform child in g.transform.children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform._parent = n.transform;
                n.transform.children.Add(cc.transform);
            }
            return n;
        }

        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] AllFields(Type type)
        {
            if (!fieldCache.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null; t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                fieldCache[type] = fields = list.Where(f => f.Name != "children" && f.Name != "_parent").ToArray();
            }
            return fields;
        }

        private static void RemapFields(object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in AllFields(target.GetType()))
                f.SetValue(target, Remap(f.GetValue(target), map));
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array a when !a.GetType().GetElementType().IsPrimitive:
                    var copy = (Array)a.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                    return copy;
                case ValueType v when v.GetType().Assembly == typeof(Object).Assembly && !v.GetType().IsEnum:
                    RemapFields(v, map);
                    return v;
                default:
                    return value;
            }
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool prefab;
        public int layer;
        public Transform transform { get; internal set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        internal GameObject root => transform._parent is null ? this : transform._parent.gameObject.root;
        internal bool inScene => !destroyed && !root.prefab;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (inScene) c.SendMessage("Awake");
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => Tree().SelectMany(g => g.components.OfType<T>()).ToArray();

        internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.ToList().SelectMany(c => c.gameObject.Tree()));

        internal void Awaken()
        {
            foreach (Component c in Tree().SelectMany(g => g.components).ToList()) c.SendMessage("Awake");
        }

        internal void RemoveComponent(Component c)
        {
            bool scene = inScene;
            components.Remove(c);
            if (scene) c.SendMessage("OnDestroy");
            c.destroyed = true;
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform.children.ToList()) child.gameObject.DestroyTree();
            foreach (Component c in components.ToList()) RemoveComponent(c);
            transform.parent = null;
            destroyed = true;
        }

        // One fixed step of the scene: Start where it is due, then FixedUpdate and Update.
        internal static void StepScene()
        {
            all.RemoveAll(g => g.destroyed);
            List<Component> live = all.Where(g => g.inScene).SelectMany(g => g.components).ToList();
            foreach (Component c in live.Where(c => !c.started && c)) { c.started = true; c.SendMessage("Start"); }
            foreach (string message in new[] { "FixedUpdate", "Update" })
                foreach (Component c in live)
                    if (c && c.gameObject.inScene && (!(c is Behaviour b) || b.enabled)) c.SendMessage(message);
        }
    }

    public class Component : Object
    {
        internal bool started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal void SendMessage(string message)
        {
            if (!messages.TryGetValue((GetType(), message), out MethodInfo method))
            {
                for (Type t = GetType(); method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(GetType(), message)] = method;
            }
            try { method?.Invoke(this, null); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Transform : Component
    {
        internal Transform _parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        public Transform parent
        {
            get => _parent;
            set
            {
                // Reparenting keeps localPosition and localRotation, so the world position moves
                // with the new parent, whereas Unity's parent setter keeps the world position.
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            // localScale plays no part here, whereas in Unity the parents' scale also scales a
            // child's offset.
            get => _parent is null ? localPosition : _parent.position + _parent.rotation * localPosition;
            set => localPosition = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
        }

        public Quaternion rotation
        {
            get => _parent is null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        /// <summary>
        /// Only direct children match, by exact name, whereas Unity's Find also takes a path such
        /// as "a/b" to reach deeper children.
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);
    }
}
