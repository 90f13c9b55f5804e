// Stand-in for the Unity engine, not the engine: one static scene of objects, their components and
// transforms, cloning and destroying, and the host's frame loop. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }

        // As in Unity, a destroyed object compares equal to null.
        static bool Gone(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Gone(a) || Gone(b) ? Gone(a) && Gone(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        // Lists still hold and remove objects by reference.
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = Clone(original, null);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        // A child of parent, at the original's local pose.
        public static GameObject Instantiate(GameObject original, Transform parent) => Clone(original, parent);

        static GameObject Clone(GameObject original, Transform parent)
        {
            GameObject clone = new GameObject(original.name) { tag = original.tag };
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localRotation = original.transform.localRotation;
            clone.transform.Attach(parent);
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                clone.Add(c.Copy());
            }
            foreach (Transform child in original.transform.children)
            {
                Clone(child.gameObject, clone.transform);
            }
            return clone;
        }

        // Removes a GameObject with its children, or one component, at the end of the frame or
        // after t seconds of game time.
        public static void Destroy(Object obj, float t = 0f) => Host.Schedule(obj, t);

        public static T FindObjectOfType<T>() where T : Object =>
            GameObject.all.SelectMany(g => g.components).OfType<T>().FirstOrDefault();

        public static void DontDestroyOnLoad(Object target) =>
            (target as GameObject ?? ((Component)target).gameObject).kept = true;
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        internal Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // This object's components first, then its children's, depth first.
        public T[] GetComponentsInChildren<T>() => Tree().SelectMany(g => g.components).OfType<T>().ToArray();

        internal IEnumerable<GameObject> Tree() =>
            new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));

        // Calls the named method, private ones included, on each MonoBehaviour of this object.
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
            {
                b.Send(methodName, value);
            }
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        // A copy of this component's fields, not yet awoken or started.
        internal Component Copy()
        {
            Component copy = (Component)MemberwiseClone();
            copy.awoken = copy.started = false;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal void Send(string methodName, params object[] args)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(this, m.GetParameters().Length == 0 ? null : args);
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            set => localPosition = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        // Setting the parent keeps the world pose.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                Attach(value);
                position = p;
                rotation = r;
            }
        }

        internal void Attach(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        // Degrees about the local axes, z first, then x, then y.
        public void Rotate(float xAngle, float yAngle, float zAngle) =>
            localRotation = localRotation * Quaternion.AngleAxis(yAngle, Vector3.up)
                * Quaternion.AngleAxis(xAngle, new Vector3(1f, 0f, 0f)) * Quaternion.AngleAxis(zAngle, new Vector3(0f, 0f, 1f));

        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;
    }

    /// <summary>
    /// The host's part: runs frames of the scene, loads a new scene and clears the world.
    /// </summary>
    public static class Host
    {
        public const float FrameTime = 0.02f;
        public static float time { get; private set; }
        static readonly List<(Object obj, float due)> doomed = new List<(Object, float)>();

        // The objects in the scene now, children included.
        public static IReadOnlyList<GameObject> Objects => GameObject.all;

        // Each frame: Awake for every new component, Start for each not started, FixedUpdate,
        // the physics step, Update, the due destroys, then the input edges clear.
        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                foreach (MonoBehaviour b in Behaviours().Where(b => !b.awoken))
                {
                    b.awoken = true;
                    b.Send("Awake");
                }
                foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
                {
                    b.started = true;
                    b.Send("Start");
                }
                Behaviours().ForEach(b => b.Send("FixedUpdate"));
                foreach (Rigidbody rb in GameObject.all.SelectMany(g => g.components).OfType<Rigidbody>().ToList())
                {
                    rb.Step(FrameTime);
                }
                Behaviours().ForEach(b => b.Send("Update"));
                time += FrameTime;
                float now = time + 1e-4f;
                List<Object> due = doomed.Where(d => d.due <= now).Select(d => d.obj).ToList();
                doomed.RemoveAll(d => d.due <= now);
                due.ForEach(Remove);
                Input.ClearEdges();
            }
        }

        static List<MonoBehaviour> Behaviours() =>
            GameObject.all.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

        internal static void Schedule(Object obj, float delay) => doomed.Add((obj, time + delay));

        // Takes an object out of the scene, as a prefab asset that Instantiate copies.
        public static GameObject Prefab(GameObject g)
        {
            g.Tree().ToList().ForEach(part => GameObject.all.Remove(part));
            return g;
        }

        // A scene load: every object not passed to DontDestroyOnLoad is removed.
        public static void LoadScene() =>
            GameObject.all.Where(g => g.transform.parent is null && !g.kept).ToList().ForEach(Remove);

        // An empty world, as at the start of the program.
        public static void Reset()
        {
            GameObject.all.ToList().ForEach(Remove);
            doomed.Clear();
            time = 0f;
            Input.ClearAll();
            Cursor.visible = true;
        }

        static void Remove(Object obj)
        {
            if (obj is GameObject g)
            {
                g.transform.Attach(null);
                foreach (GameObject part in g.Tree().ToList())
                {
                    GameObject.all.Remove(part);
                    part.components.ForEach(c => c.destroyed = true);
                    part.destroyed = true;
                }
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
        }
    }
}
