// Stand-in of the Unity engine (UnityEngine): the scene's objects, their components and transforms,
// with only the members that the scripts in src/ call and that the start needs to drive them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The rotation is ignored in this stub, unlike Unity, which gives the copy that
            // rotation.
            GameObject copy = Instantiate(original, null, false);
            copy.transform.position = position;
            return copy;
        }

        /// <summary>
        /// Copies the object with its children and components. References inside the copy to objects of
        /// the original's tree point to their copies; other references stay.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = copyTree(original, copies);
            foreach (Object copied in copies.Values)
            {
                for (Type type = copied.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(copied);
                        if (value is Object reference && copies.ContainsKey(reference))
                        {
                            field.SetValue(copied, copies[reference]);
                        }
                        else if (value is Events.UnityEventBase)
                        {
                            field.SetValue(copied, Activator.CreateInstance(value.GetType()));
                        }
                    }
                }
            }
            copy.transform.SetParent(parent, worldPositionStays);
            return copy;
        }

        private static GameObject copyTree(GameObject original, Dictionary<Object, Object> copies)
        {
            // The copy keeps the original's name here; Unity appends "(Clone)".
            GameObject copy = new GameObject(original.name);
            copy.tag = original.tag;
            copy.activeSelf = original.activeSelf;
            copies[original] = copy;
            copy.components.Clear();
            foreach (Component component in original.components)
            {
                Component clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is Transform transform)
                {
                    transform.parentTransform = null;
                    transform.children = new List<Transform>();
                }
                if (clone is Behaviour behaviour)
                {
                    behaviour.started = false;
                }
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (Transform child in original.transform)
            {
                copyTree(child.gameObject, copies).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Unity also accepts components and destroys at the end of the frame, calling
            // OnDisable and OnDestroy. This stub takes only a GameObject, throws an
            // InvalidCastException for anything else, and detaches it at once without calling
            // either message.
            GameObject gameObject = (GameObject)obj;
            gameObject.destroyed = true;
            gameObject.transform.SetParent(null, false);
            Engine.roots.Remove(gameObject);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// This object's components of type T and those of its active children, itself included.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>(gameObject.components.OfType<T>());
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    found.AddRange(child.GetComponentsInChildren<T>());
                }
            }
            return found.ToArray();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool started;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal List<Component> components = new List<Component>();
        internal bool destroyed;

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            // Unity gives a new object a plain Transform; this stub always adds a RectTransform.
            AddComponent<RectTransform>();
            Engine.roots.Add(this);
        }

        public bool activeSelf { get; internal set; }

        public bool activeInHierarchy
        {
            get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        /// <summary>
        /// Activating calls OnEnable on the behaviours that become active in the hierarchy.
        /// </summary>
        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (!wasActive && activeInHierarchy)
            {
                Engine.enable(this);
            }
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            // Unity runs Awake and OnEnable on a component as it is added; this stub sends
            // neither.
            Component component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public static GameObject Find(string name)
        {
            // Only names are compared here; Unity's Find also takes a path with slashes.
            return Engine.active().FirstOrDefault(o => o.name == name);
        }

        public static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            return Engine.active().FirstOrDefault(o => o.tag == tag);
        }
    }

    /// <summary>
    /// Enumerates a snapshot of its children, so destroying them inside the loop is safe.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        public Vector3 position;
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return parentTransform; }
        }

        /// <summary>
        /// The vector is added as is; Unity's default moves along the object's own rotated axes.
        /// </summary>
        public void Translate(Vector3 translation)
        {
            position = new Vector3(position.x + translation.x, position.y + translation.y, position.z + translation.z);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            // worldPositionStays is ignored in this stub: position is kept unchanged, unlike
            // Unity, which converts it.
            if (parentTransform == null)
            {
                Engine.roots.Remove(gameObject);
            }
            else
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = parent;
            if (parent == null)
            {
                Engine.roots.Add(gameObject);
            }
            else
            {
                parent.children.Add(this);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin;
        public Vector2 offsetMax;
        public Rect rect;
    }
}

namespace UnityEngine.EventSystems { }

namespace UnityEngine.SceneManagement { }

namespace UnityEngine.Networking { }
