// Stand-in for Unity's scene objects (Object, GameObject, Component, MonoBehaviour, Transform):
// only the members that the game's scripts and the start call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>Copies the object with its components' field values into the scene, at a world pose under parent</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject copy = new GameObject(original.name + "(Clone)") { layer = original.layer };
            copy.SetActive(original.activeSelf);
            copy.transform.SetParent(parent);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components)
            {
                // This is a shallow copy, so lists and arrays are shared with the original. Child
                // objects are not copied, unlike Unity, whose Instantiate deep-copies serialized
                // fields and clones the children.
                Component clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour) behaviour.started = false;
                copy.components.Add(clone);
            }
            Engine.Awake(copy);
            return copy;
        }

        /// <summary>Takes the object and its children out of the scene</summary>
        public static void Destroy(GameObject obj)
        {
            obj.transform.SetParent(null);
            // Takes effect at once, unlike Unity, which destroys at the end of the frame. Only the
            // root is unparented, and the children keep their parent links.
            Remove(obj.transform);
        }

        static void Remove(Transform transform)
        {
            Engine.Objects.Remove(transform.gameObject);
            for (int i = 0; i < transform.childCount; i++) Remove(transform.GetChild(i));
        }
    }

    public class GameObject : Object
    {
        public string name;
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        /// <summary>A new object in the scene</summary>
        public GameObject(string name) : this(name, true) { }

        GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            if (inScene) Engine.Objects.Add(this);
        }

        /// <summary>An asset made in the editor, such as a prefab: not in the scene, never updated, never hit</summary>
        public static GameObject CreateAsset(string name) => new GameObject(name, false);

        public bool activeSelf => active;
        internal bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Switching an object on runs no Awake or OnEnable here, although Unity runs Awake on an
        /// object's first activation. Start is still picked up by the next frame.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(routine);
    }

    /// <summary>Position, rotation and scale of an object, relative to its parent</summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();

        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public Vector3 up => rotation * Vector3.up;

        /// <summary>Sets the parent, keeping the world position and rotation</summary>
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }

        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parent == null ? inParent : parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parent == null ? point : parent.InverseTransformPoint(point);
            Vector3 unscale = new Vector3(1 / localScale.x, 1 / localScale.y, 1 / localScale.z);
            return Vector3.Scale(unscale, Quaternion.Inverse(localRotation) * (inParent - localPosition));
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }
    }
}
