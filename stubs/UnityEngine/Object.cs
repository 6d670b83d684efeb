// Stand-in for Unity's engine (UnityEngine): Object (identity, == null once destroyed), Instantiate (clone with remapping), Destroy, Find; ScriptableObject, TextAsset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int s_lastId;
        int m_id;
        string m_name;
        internal bool m_destroyed, m_dying;

        internal int Id { get { return m_id != 0 ? m_id : (m_id = Interlocked.Increment(ref s_lastId)); } }
        public virtual string name { get { return m_name ?? ""; } set { m_name = value; } }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        /// <summary>
        /// Equals is plain reference identity, so a destroyed object is not Equals(null) here
        /// although == treats it as null; Unity's Equals follows the same null rule as ==.
        /// </summary>
        public override bool Equals(object p_other) { return ReferenceEquals(this, p_other); }
        public override int GetHashCode() { return Id; }

        public static bool operator ==(Object p_a, Object p_b)
        {
            if ((object)p_a == null)
            {
                return (object)p_b == null || p_b.m_destroyed;
            }
            if ((object)p_b == null)
            {
                return p_a.m_destroyed;
            }
            return ReferenceEquals(p_a, p_b);
        }

        public static bool operator !=(Object p_a, Object p_b) { return !(p_a == p_b); }
        public static implicit operator bool(Object p_object) { return p_object != null; }

        public static Object Instantiate(Object p_original) { return Clone(p_original, null, Quaternion.identity); }
        public static Object Instantiate(Object p_original, Vector3 p_position, Quaternion p_rotation) { return Clone(p_original, p_position, p_rotation); }
        public static void Destroy(Object p_object) { Destroy(p_object, 0f); }
        public static void DestroyImmediate(Object p_object) { Host.DestroyNow(p_object); }

        public static void Destroy(Object p_object, float p_delay)
        {
            if (p_object != null)
            {
                Host.s_destroys.Add(new Host.Timed { Target = p_object, Time = Time.time + p_delay });
            }
        }

        public static void DontDestroyOnLoad(Object p_object)
        {
            GameObject go = p_object as GameObject ?? (p_object is Component ? ((Component)p_object).gameObject : null);
            if ((object)go != null)
            {
                go.m_keep = true;
            }
        }

        public static Object FindObjectOfType(Type p_type)
        {
            Object[] found = FindObjectsOfType(p_type);
            return found.Length > 0 ? found[0] : null;
        }

        public static Object[] FindObjectsOfType(Type p_type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Host.s_objects)
            {
                if (!Host.IsLive(go))
                {
                    continue;
                }
                if (p_type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.m_components)
                {
                    if (p_type.IsInstanceOfType(c) && !c.m_destroyed)
                    {
                        found.Add(c);
                    }
                }
            }
            return found.ToArray();
        }

        #region Cloning
        internal static object Create(Type p_type)
        {
            bool plain = p_type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
            return plain ? Activator.CreateInstance(p_type, true) : FormatterServices.GetUninitializedObject(p_type);
        }

        static Object Clone(Object p_original, Vector3? p_position, Quaternion p_rotation)
        {
            if (p_original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject source = p_original as GameObject ?? ((Component)p_original).gameObject;
            List<Component> pairs = new List<Component>();
            GameObject root = CloneTree(source, null, map, pairs);
            for (int i = 0; i < pairs.Count; i += 2)
            {
                CopyFields(pairs[i], pairs[i + 1], map);
                if (pairs[i] is Behaviour)
                {
                    ((Behaviour)pairs[i + 1]).m_disabled = ((Behaviour)pairs[i]).m_disabled;
                }
            }
            root.name = source.name + "(Clone)";
            if (p_position.HasValue)
            {
                root.transform.position = p_position.Value;
                root.transform.rotation = p_rotation;
            }
            Host.Refresh(root, true);
            return map[p_original];
        }

        static GameObject CloneTree(GameObject p_source, Transform p_parent, Dictionary<Object, Object> p_map, List<Component> p_pairs)
        {
            GameObject clone = new GameObject(p_source.name);
            clone.layer = p_source.layer;
            clone.tag = p_source.tag;
            clone.m_activeSelf = p_source.m_activeSelf;
            Transform from = p_source.transform, to = clone.transform;
            to.m_parent = p_parent;
            if ((object)p_parent != null)
            {
                p_parent.m_children.Add(to);
            }
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            p_map[p_source] = clone;
            p_map[from] = to;
            foreach (Component c in p_source.m_components)
            {
                if (!(c is Transform) && !c.m_destroyed)
                {
                    Component d = Host.NewComponent(clone, c.GetType());
                    p_map[c] = d;
                    p_pairs.Add(c);
                    p_pairs.Add(d);
                }
            }
            foreach (Transform child in from.m_children)
            {
                CloneTree(child.gameObject, to, p_map, p_pairs);
            }
            return clone;
        }

        // Unity copies serialized fields: public or [SerializeField], of serializable types.
        internal static void CopyFields(object p_source, object p_target, Dictionary<Object, Object> p_map)
        {
            for (Type t = p_source.GetType(); t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsNotSerialized && IsSerializable(f.FieldType))
                    {
                        f.SetValue(p_target, CopyValue(f.GetValue(p_source), f.FieldType, p_map));
                    }
                }
            }
        }

        static bool IsSerializable(Type p_type)
        {
            if (p_type.IsArray)
            {
                return p_type.GetArrayRank() == 1 && IsSerializable(p_type.GetElementType());
            }
            if (p_type.IsGenericType)
            {
                return p_type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(p_type.GetGenericArguments()[0]);
            }
            // Every value type passes, custom structs without [Serializable] included, and such a
            // field is copied whole with all of its fields; Unity leaves out structs that are not
            // marked serializable.
            return p_type.IsValueType || p_type == typeof(string) || typeof(Object).IsAssignableFrom(p_type)
                || p_type.IsClass && p_type.IsSerializable && !typeof(Delegate).IsAssignableFrom(p_type) && !p_type.FullName.StartsWith("System.");
        }

        static object CopyValue(object p_value, Type p_type, Dictionary<Object, Object> p_map)
        {
            if (p_value == null)
            {
                if (p_type.IsArray)
                {
                    return Array.CreateInstance(p_type.GetElementType(), 0);
                }
                return p_type == typeof(string) ? "" : typeof(Object).IsAssignableFrom(p_type) ? null : Create(p_type);
            }
            Object o = p_value as Object;
            if ((object)o != null)
            {
                Object mapped;
                return p_map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type type = p_value.GetType();
            if (type.IsValueType || p_value is string)
            {
                return p_value;
            }
            if (type.IsArray)
            {
                Array from = (Array)p_value, to = Array.CreateInstance(type.GetElementType(), from.Length);
                for (int i = 0; i < from.Length; i++)
                {
                    to.SetValue(CopyValue(from.GetValue(i), type.GetElementType(), p_map), i);
                }
                return to;
            }
            object copy = Create(type);
            if (p_value is IList)
            {
                foreach (object item in (IList)p_value)
                {
                    ((IList)copy).Add(CopyValue(item, type.GetGenericArguments()[0], p_map));
                }
                return copy;
            }
            CopyFields(p_value, copy, p_map);
            return copy;
        }
        #endregion
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        /// <summary>
        /// No Awake or OnEnable message is sent, unlike Unity; null serialized fields are filled by
        /// copying the instance onto itself, so strings become empty and serializable class fields
        /// get new instances.
        /// </summary>
        public static ScriptableObject CreateInstance(Type p_type)
        {
            ScriptableObject instance = (ScriptableObject)Create(p_type);
            CopyFields(instance, instance, new Dictionary<Object, Object>()); // serialized fields get their defaults: empty arrays
            return instance;
        }

        public static ScriptableObject CreateInstance(string p_className)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(p_className);
                if (t != null && typeof(ScriptableObject).IsAssignableFrom(t))
                {
                    return CreateInstance(t);
                }
            }
            Debug.LogError("Instance of " + p_className + " couldn't be created because there is no script with that name.");
            return null;
        }
    }

    public class TextAsset : Object
    {
        [SerializeField]
        string m_text;

        public TextAsset(string p_text)
        {
            m_text = p_text;
        }

        public string text { get { return m_text; } }
    }
}
