// Stand-in for Unity's engine (UnityEngine): GameObject, Component, Behaviour, MonoBehaviour (coroutines, Invoke, SendMessage).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Models each game object as a list of components headed by its Transform, and walks that list
    /// and the Transform parent and child links for component lookups, activity checks and
    /// SendMessage, skipping destroyed components. Adding a component registers it with Host and
    /// then calls Host.Refresh, so Awake and OnEnable arrive once the object is live.
    /// Behaviour.enabled, StartCoroutine and Invoke also pass their work to Host, whose Step
    /// resumes each Coroutine once its Ready check passes.
    /// </summary>
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true, m_keep, m_prefab;
        readonly Transform m_transform;
        public int layer;
        public string tag = "Untagged";

        public GameObject(string p_name)
        {
            name = p_name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            Host.s_objects.Add(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; (object)t != null; t = t.m_parent)
                {
                    if (!t.m_gameObject.m_activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        internal bool IsPrefab
        {
            get
            {
                Transform t = m_transform;
                while ((object)t.m_parent != null)
                {
                    t = t.m_parent;
                }
                return t.m_gameObject.m_prefab;
            }
        }

        /// <summary>
        /// Deactivating sends no OnDisable in this stub, unlike Unity, which sends OnDisable to the
        /// enabled behaviours of objects that leave the active hierarchy.
        /// </summary>
        public void SetActive(bool p_value)
        {
            if (m_activeSelf != p_value)
            {
                m_activeSelf = p_value;
                Host.Refresh(this, true);
            }
        }

        /// <summary>
        /// This stub matches only the whole name, unlike Unity, which reads a name containing "/"
        /// as a path down the hierarchy.
        /// </summary>
        public static GameObject Find(string p_name)
        {
            foreach (GameObject go in Host.s_objects)
            {
                if (go.name == p_name && Host.IsLive(go))
                {
                    return go;
                }
            }
            return null;
        }

        #region Components
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type p_type)
        {
            foreach (RequireComponent r in p_type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.m_Type0) == null)
                {
                    AddComponent(r.m_Type0);
                }
            }
            Component c = Host.NewComponent(this, p_type);
            Host.Refresh(this, false);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public T[] GetComponents<T>() { return Find<T>(false, true); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool p_includeInactive) { return Find<T>(true, p_includeInactive); }

        public Component GetComponent(Type p_type)
        {
            foreach (Component c in m_components)
            {
                if (p_type.IsInstanceOfType(c) && !c.m_destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponentInChildren(Type p_type)
        {
            if (!activeInHierarchy)
            {
                return null;
            }
            Component found = GetComponent(p_type);
            foreach (Transform child in m_transform.m_children)
            {
                if ((object)found != null)
                {
                    break;
                }
                found = child.gameObject.GetComponentInChildren(p_type);
            }
            return found;
        }

        T[] Find<T>(bool p_children, bool p_includeInactive)
        {
            List<T> found = new List<T>();
            if (p_includeInactive || activeInHierarchy)
            {
                Collect(this, p_children, p_includeInactive, found);
            }
            return found.ToArray();
        }

        static void Collect<T>(GameObject p_go, bool p_children, bool p_includeInactive, List<T> p_found)
        {
            foreach (Component c in p_go.m_components)
            {
                if (c is T && !c.m_destroyed)
                {
                    p_found.Add((T)(object)c);
                }
            }
            for (int i = 0; p_children && i < p_go.m_transform.m_children.Count; i++)
            {
                GameObject child = p_go.m_transform.m_children[i].m_gameObject;
                if (p_includeInactive || child.m_activeSelf)
                {
                    Collect(child, true, p_includeInactive, p_found);
                }
            }
        }
        #endregion

        #region Messages
        public void SendMessage(string p_method, object p_value) { SendMessage(p_method, p_value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string p_method, SendMessageOptions p_options) { SendMessage(p_method, null, p_options); }

        // Reaches public and private methods with no parameter or one (given p_value).
        public void SendMessage(string p_method, object p_value, SendMessageOptions p_options)
        {
            bool received = false;
            if (Host.IsLive(this))
            {
                foreach (Component c in m_components.ToArray())
                {
                    MethodInfo m = c is MonoBehaviour && !c.m_destroyed ? Host.Pick(c.GetType(), p_method, p_value) : null;
                    if (m != null)
                    {
                        received = true;
                        ParameterInfo[] ps = m.GetParameters();
                        object arg = p_value == null && ps.Length == 1 && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : p_value;
                        Host.Call(c, m, ps.Length == 0 ? null : new[] { arg });
                    }
                }
            }
            if (!received && p_options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + p_method + " has no receiver!");
            }
        }
        #endregion
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        public Collider collider { get { return m_gameObject.collider; } }
        public Renderer renderer { get { return m_gameObject.renderer; } }
        public Animation animation { get { return m_gameObject.animation; } }
        public AudioSource audio { get { return m_gameObject.GetComponent<AudioSource>(); } }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool p_includeInactive) { return m_gameObject.GetComponentsInChildren<T>(p_includeInactive); }
        public void SendMessage(string p_method) { m_gameObject.SendMessage(p_method, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string p_method, SendMessageOptions p_options) { m_gameObject.SendMessage(p_method, p_options); }
        public void SendMessage(string p_method, object p_value, SendMessageOptions p_options) { m_gameObject.SendMessage(p_method, p_value, p_options); }
    }

    public class Behaviour : Component
    {
        internal bool m_disabled;

        /// <summary>
        /// Enabling sends OnEnable through Host, but disabling sends nothing in this stub, unlike
        /// Unity, which calls OnDisable when an active behaviour is disabled.
        /// </summary>
        public bool enabled
        {
            get { return !m_disabled; }
            set
            {
                if (m_disabled == value)
                {
                    m_disabled = !value;
                    Host.EnabledChanged(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_enableCalled, m_started;
        internal Action m_update, m_lateUpdate, m_onGUI;

        public Coroutine StartCoroutine(IEnumerator p_routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, p_routine);
            Host.s_coroutines.Add(c);
            c.Resume();
            return c;
        }

        public Coroutine StartCoroutine(string p_method)
        {
            return StartCoroutine((IEnumerator)Host.Send(this, p_method));
        }

        public void Invoke(string p_method, float p_time)
        {
            Host.s_invokes.Add(new Host.Timed { Target = this, Method = p_method, Time = Time.time + p_time });
        }

        public void CancelInvoke(string p_method)
        {
            Host.s_invokes.RemoveAll(i => i.Target == this && i.Method == p_method);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float p_seconds)
        {
            m_seconds = p_seconds;
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_owner;
        readonly IEnumerator m_routine;
        internal bool m_done;
        object m_wait;
        float m_until;
        int m_frame;

        internal Coroutine(MonoBehaviour p_owner, IEnumerator p_routine)
        {
            m_owner = p_owner;
            m_routine = p_routine;
        }

        internal bool Ready(bool p_endOfFrame)
        {
            if (m_wait is WaitForEndOfFrame || p_endOfFrame)
            {
                return p_endOfFrame && m_wait is WaitForEndOfFrame;
            }
            if (m_wait is WWW)
            {
                return ((WWW)m_wait).Wait();
            }
            if (m_wait is AsyncOperation)
            {
                return ((AsyncOperation)m_wait).isDone;
            }
            return Time.frameCount > m_frame && (!(m_wait is WaitForSeconds) || Time.time >= m_until);
        }

        internal void Resume()
        {
            try
            {
                if (!m_routine.MoveNext())
                {
                    m_done = true;
                    return;
                }
                m_wait = m_routine.Current;
                if (m_wait is WaitForSeconds)
                {
                    m_until = Time.time + ((WaitForSeconds)m_wait).m_seconds;
                }
                m_frame = Time.frameCount;
            }
            catch (Exception e)
            {
                m_done = true;
                Debug.LogException(e);
            }
        }
    }
}
