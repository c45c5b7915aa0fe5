// A plain stand-in for Unity's objects, components, transforms and player loop (UnityEngine is not on
// these machines): only what the scripts and the host's part call.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// True for any non-null reference, even after DestroyImmediate; in Unity a destroyed
        /// object converts to false and equals null.
        /// </summary>
        public static implicit operator bool(Object o) { return o != null; }

        /// <summary>
        /// Copies start only in the next frame's loop; Unity also calls Awake and OnEnable on them
        /// during Instantiate, which this stub never calls.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            original.CopyInto(copy);
            copy.transform.SetParent(parent);
            return copy;
        }

        public static void DestroyImmediate(Object obj)
        {
            GameObject go = obj as GameObject;
            // Anything but a GameObject is ignored here; Unity's DestroyImmediate also removes a
            // single component.
            if (go == null)
                return;
            go.transform.SetParent(null);
            foreach (Transform t in go.GetComponentsInChildren<Transform>())
                t.gameObject.destroyed = true;
        }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        internal bool destroyed, asset;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            Attach(c);
            return c;
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
                PlayerLoop.behaviours.Add(mb);
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
                if (c is T t)
                    return t;
            return null;
        }

        public T[] GetComponentsInChildren<T>() where T : class
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
                if (c is T t)
                    found.Add(t);
            foreach (Transform child in transform.children)
                found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        internal void CopyInto(GameObject copy)
        {
            Transform from = transform, to = copy.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            for (int i = 1; i < components.Count; i++)
                copy.Attach(components[i].Clone());
            foreach (Transform child in from.children)
            {
                GameObject childCopy = new GameObject(child.gameObject.name);
                child.gameObject.CopyInto(childCopy);
                childCopy.transform.SetParent(to);
            }
        }

        /// <summary>Marks this object and its children as an asset, whose behaviours the loop does not run.</summary>
        internal void MarkAsset()
        {
            foreach (Transform t in GetComponentsInChildren<Transform>())
                t.gameObject.asset = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }

        /// <summary>
        /// A shallow copy: fields pointing at objects in the original hierarchy still point there
        /// in the clone, whereas Unity's Instantiate redirects such references to the copied
        /// objects.
        /// </summary>
        internal virtual Component Clone() { return (Component)MemberwiseClone(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void Invoke(string methodName, float time)
        {
            PlayerLoop.invokes.Add((this, methodName, Time.time + time));
        }

        internal override Component Clone()
        {
            MonoBehaviour copy = (MonoBehaviour)base.Clone();
            copy.started = false;
            return copy;
        }

        internal bool live { get { return !gameObject.destroyed && !gameObject.asset; } }

        internal void Call(string methodName)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m == null)
                return;
            try
            {
                m.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                System.Console.WriteLine("exception in {0}.{1}: {2}", GetType().Name, methodName, e.InnerException);
            }
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get { return parentTransform; } }

        /// <summary>
        /// Keeps the local values, so the world pose moves with the new parent; Unity's
        /// SetParent(parent) keeps the world pose instead and rewrites the local values.
        /// </summary>
        public void SetParent(Transform p)
        {
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = p;
            if (p != null)
                p.children.Add(this);
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentTransform != null ? parentTransform.TransformPoint(inParent) : inParent;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentTransform != null ? parentTransform.InverseTransformPoint(p) : p;
            Vector3 v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        public Vector3 position
        {
            get { return parentTransform != null ? parentTransform.TransformPoint(localPosition) : localPosition; }
            set { localPosition = parentTransform != null ? parentTransform.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return parentTransform != null ? parentTransform.rotation * localRotation : localRotation; }
            set { localRotation = parentTransform != null ? Quaternion.Inverse(parentTransform.rotation) * value : value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
    }

    /// <summary>Host side: runs the frames that the Unity player would.</summary>
    public static class PlayerLoop
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();

        /// <summary>One frame of the given length in seconds: Start where due, Update, then the Invokes that are due.</summary>
        public static void RunFrame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            behaviours.RemoveAll(b => b.gameObject.destroyed);
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.live && b.enabled && !b.started)
                {
                    b.started = true;
                    b.Call("Start");
                }
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.live && b.enabled && b.started)
                    b.Call("Update");
            var due = invokes.FindAll(i => i.due <= Time.time);
            due.Sort((a, b) => a.due.CompareTo(b.due));
            foreach (var i in due)
            {
                invokes.Remove(i);
                if (i.target.live)
                    i.target.Call(i.method);
            }
        }
    }
}
