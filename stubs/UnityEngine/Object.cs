// Stand-in for the Unity engine (UnityEngine.Object, GameObject, Component, Transform, MonoBehaviour):
// a plain object tree with names, active state, layers and components. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int sNextInstanceId = 1;
        private readonly int mInstanceId = sNextInstanceId++;
        internal bool mDestroyed;

        public virtual string name { get; set; }

        public int GetInstanceID()
        {
            return mInstanceId;
        }

        /// <summary>
        /// Unity destroys objects at the end of the frame; this stub marks the object and tears it
        /// down at once.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is null || obj.mDestroyed)
            {
                return;
            }
            obj.mDestroyed = true;
            obj.OnDestroyed();
        }

        internal virtual void OnDestroyed()
        {
        }

        /// <summary>
        /// Unity can also clone from a component and returns the copy's matching component; here
        /// only a GameObject works, and any other Object throws.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (original as GameObject).CloneTree(null) as T;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.mDestroyed;
            bool bNull = b is null || b.mDestroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return mDestroyed;
            }
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return mInstanceId;
        }
    }

    public enum PrimitiveType
    {
        Capsule,
    }

    public class GameObject : Object
    {
        private static readonly List<GameObject> sRoots = new List<GameObject>();
        private readonly List<Component> mComponents = new List<Component>();
        private bool mActiveSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            attach(transform);
            sRoots.Add(this);
        }

        public Transform transform { get; private set; }
        public int layer { get; set; }
        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return mActiveSelf && !mDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        // The scene's top objects (what a scene view would list at its root).
        public static List<GameObject> SceneRoots()
        {
            return sRoots.Where(go => !go.mDestroyed && go.transform.parent == null).ToList();
        }

        internal static void SetRoot(GameObject go, bool isRoot)
        {
            sRoots.Remove(go);
            if (isRoot)
            {
                sRoots.Add(go);
            }
        }

        /// <summary>
        /// Only the flag changes here; Unity would also call OnEnable or OnDisable on the affected
        /// behaviours.
        /// </summary>
        public void SetActive(bool value)
        {
            mActiveSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Unlike Unity, no Awake or OnEnable runs here; a MonoBehaviour's first call is Start at
        /// the next PlayerLoop.Tick.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            attach(component);
            return component;
        }

        private void attach(Component component)
        {
            component.gameObject = this;
            mComponents.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                PlayerLoop.Register(behaviour);
            }
        }

        public T GetComponent<T>()
        {
            return mComponents.OfType<T>().FirstOrDefault();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(transform.GetComponentsInChildren<T>());
        }

        internal void RemoveComponent(Component component)
        {
            mComponents.Remove(component);
        }

        internal IEnumerable<Component> Components
        {
            get { return mComponents; }
        }

        /// <summary>
        /// Unity's primitive also gets a mesh and a collider; this one gets only a Renderer with
        /// one Material.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<Renderer>().materials = new[] { new Material() };
            return go;
        }

        internal GameObject CloneTree(Transform parent)
        {
            var copy = new GameObject(name + (parent == null ? "(Clone)" : string.Empty));
            copy.mActiveSelf = mActiveSelf;
            copy.layer = layer;
            foreach (var component in mComponents)
            {
                if (!(component is Transform))
                {
                    copy.attach(component.CloneComponent());
                }
            }
            copy.transform.position = transform.position;
            copy.transform.eulerAngles = transform.eulerAngles;
            if (parent != null)
            {
                copy.transform.SetParent(parent, false);
            }
            foreach (Transform child in transform)
            {
                child.gameObject.CloneTree(copy.transform);
            }
            return copy;
        }

        internal override void OnDestroyed()
        {
            transform.SetParent(null, false);
            sRoots.Remove(this);
            foreach (var component in mComponents)
            {
                component.mDestroyed = true;
            }
            foreach (Transform child in transform.Children.ToList())
            {
                Destroy(child.gameObject);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// Components on inactive objects are included here, while Unity's call without
        /// includeInactive leaves them out.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            collect(transform, found);
            return found.ToArray();
        }

        private static void collect<T>(Transform node, List<T> found)
        {
            found.AddRange(node.gameObject.Components.OfType<T>());
            foreach (Transform child in node)
            {
                collect(child, found);
            }
        }

        internal override void OnDestroyed()
        {
            gameObject?.RemoveComponent(this);
        }

        // Copies the component's values for Instantiate.
        internal virtual Component CloneComponent()
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = null;
            return copy;
        }
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> mChildren = new List<Transform>();

        public Transform parent { get; private set; }
        /// <summary>
        /// Unlike Unity, these are independent values: children don't move with their parent, and
        /// setting forward doesn't change eulerAngles.
        /// </summary>
        public Vector3 position { get; set; }
        public Vector3 eulerAngles { get; set; }
        public Vector3 forward { get; set; }
        public int childCount { get { return mChildren.Count; } }

        internal List<Transform> Children
        {
            get { return mChildren; }
        }

        public Transform GetChild(int index)
        {
            return mChildren[index];
        }

        public Transform Find(string n)
        {
            Transform node = this;
            foreach (var part in n.Split('/'))
            {
                node = node.mChildren.FirstOrDefault(child => child.gameObject.name == part);
                if (node == null)
                {
                    return null;
                }
            }
            return node;
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            parent?.mChildren.Remove(this);
            parent = newParent;
            parent?.mChildren.Add(this);
            GameObject.SetRoot(gameObject, parent == null && !gameObject.mDestroyed);
        }

        // As Unity's: by index over the children as they are at each step.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < mChildren.Count; i++)
            {
                yield return mChildren[i];
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class Coroutine
    {
        internal readonly Stack<IEnumerator> Routine = new Stack<IEnumerator>();
        internal MonoBehaviour Owner;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { Owner = this };
            coroutine.Routine.Push(routine);
            PlayerLoop.Start(coroutine);
            return coroutine;
        }
    }

    // Unity's frame loop: each Tick advances Time, calls Start once and Update every frame on the
    // active MonoBehaviours, then steps the running coroutines.
    public static class PlayerLoop
    {
        private static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> sStarted = new HashSet<MonoBehaviour>();
        private static readonly List<Coroutine> sCoroutines = new List<Coroutine>();

        internal static void Register(MonoBehaviour behaviour)
        {
            sBehaviours.Add(behaviour);
        }

        internal static void Start(Coroutine coroutine)
        {
            if (step(coroutine))
            {
                sCoroutines.Add(coroutine);
            }
        }

        public static void Tick(float deltaTime)
        {
            Time.Advance(deltaTime);
            sBehaviours.RemoveAll(b => b.mDestroyed);
            foreach (var behaviour in sBehaviours.ToList())
            {
                if (behaviour.mDestroyed || !behaviour.enabled || !behaviour.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (sStarted.Add(behaviour))
                {
                    invoke(behaviour, "Start");
                }
                invoke(behaviour, "Update");
            }
            foreach (var coroutine in sCoroutines.ToList())
            {
                // Only destroying the owner ends a coroutine here; Unity also stops it when the
                // owner's GameObject is deactivated.
                if (coroutine.Owner.mDestroyed || !step(coroutine))
                {
                    sCoroutines.Remove(coroutine);
                }
            }
        }

        private static void invoke(MonoBehaviour behaviour, string method)
        {
            behaviour.GetType()
                .GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                ?.Invoke(behaviour, null);
        }

        // Runs the coroutine to its next yield; false when it has ended.
        private static bool step(Coroutine coroutine)
        {
            while (coroutine.Routine.Count > 0)
            {
                var top = coroutine.Routine.Peek();
                if (!top.MoveNext())
                {
                    coroutine.Routine.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    coroutine.Routine.Push(nested);
                    continue;
                }
                // Any other yielded value, a Unity wait instruction included, resumes at the next
                // Tick; Unity would wait for it.
                return true;
            }
            return false;
        }
    }
}
