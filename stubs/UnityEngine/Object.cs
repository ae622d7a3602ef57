// Stand-in for Unity: objects, game objects, components and the transform hierarchy.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object obj)
        {
            return obj != null && !obj.m_Destroyed;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Copies only the object's own fields, unlike Unity, which clones the whole GameObject
            // with its components and children.
            return (T) ((Object) original).MemberwiseClone();
        }

        /// <summary>
        /// A component throws here on the cast, unlike Unity, which keeps that component's
        /// GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject) target).m_Kept = true;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_Kept;

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform, where Unity gives a plain Transform.
            transform = AddComponent<RectTransform>();
            Player.s_Objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            component.gameObject = this;
            m_Components.Add(component);
            if (component is MonoBehaviour behaviour)
                Player.s_Behaviours.Add(behaviour);
            return component;
        }

        public T GetComponent<T>()
        {
            return m_Components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public void SendMessage(string methodName)
        {
            foreach (var behaviour in gameObject.m_Components.OfType<MonoBehaviour>().ToArray())
                Player.Call(behaviour, methodName);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;

        public void StartCoroutine(IEnumerator routine)
        {
            Player.StartCoroutine(this, routine);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public class Transform : Component
    {
        readonly List<Transform> m_Children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; } = new Quaternion(0, 0, 0, 1);

        /// <summary>
        /// Parent rotation and scale are ignored, unlike Unity.
        /// </summary>
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        /// <summary>
        /// localPosition stays unchanged, unlike Unity's SetParent, which by default keeps the
        /// world position.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            parent?.m_Children.Remove(this);
            parent = newParent;
            parent?.m_Children.Add(this);
        }

        public int GetSiblingIndex()
        {
            return parent == null ? 0 : parent.m_Children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            if (parent == null)
                return;
            parent.m_Children.Remove(this);
            parent.m_Children.Insert(System.Math.Clamp(index, 0, parent.m_Children.Count), this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}
