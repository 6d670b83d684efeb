// Stand-in for Unity's engine (UnityEngine): Transform hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get { return (object)m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
            set { localPosition = (object)m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)m_parent == null ? localRotation : m_parent.rotation * localRotation; }
            set { localRotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 lossyScale { get { return (object)m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); } }
        /// <summary>
        /// Only a setter here, so reading the value does not compile, whereas Unity also lets
        /// localEulerAngles be read.
        /// </summary>
        public Vector3 localEulerAngles { set { localRotation = Quaternion.Euler(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int p_index) { return m_children[p_index]; }
        /// <summary>
        /// Enumerates a copy of the children made when the loop starts, so reparenting inside a
        /// foreach does not change what is visited, whereas Unity's enumerator reads the children
        /// by index as it goes.
        /// </summary>
        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                if (ReferenceEquals(value, m_parent))
                {
                    return;
                }
                for (Transform t = value; (object)t != null; t = t.m_parent)
                {
                    if (t == this)
                    {
                        Debug.LogError("Can't set the parent of '" + name + "' to itself or its child.");
                        return;
                    }
                }
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                Detach();
                if (value != null)
                {
                    m_parent = value;
                    value.m_children.Add(this);
                }
                position = p;
                rotation = r;
                Vector3 ps = (object)m_parent == null ? Vector3.one : m_parent.lossyScale;
                localScale = new Vector3(Div(s.x, ps.x, localScale.x), Div(s.y, ps.y, localScale.y), Div(s.z, ps.z, localScale.z));
                Host.Refresh(gameObject, true);
            }
        }

        internal void Detach()
        {
            if ((object)m_parent != null)
            {
                m_parent.m_children.Remove(this);
                m_parent = null;
            }
        }

        public Transform FindChild(string p_name)
        {
            Transform t = this;
            foreach (string part in p_name.Split('/'))
            {
                t = t.m_children.Find(c => c.name == part);
                if ((object)t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public Vector3 TransformPoint(Vector3 p_point)
        {
            p_point = localPosition + localRotation * Vector3.Scale(localScale, p_point);
            return (object)m_parent == null ? p_point : m_parent.TransformPoint(p_point);
        }

        public Vector3 InverseTransformPoint(Vector3 p_point)
        {
            if ((object)m_parent != null)
            {
                p_point = m_parent.InverseTransformPoint(p_point);
            }
            p_point = Quaternion.Inverse(localRotation) * (p_point - localPosition);
            return new Vector3(Div(p_point.x, localScale.x, 0), Div(p_point.y, localScale.y, 0), Div(p_point.z, localScale.z, 0));
        }

        static float Div(float p_a, float p_b, float p_otherwise)
        {
            return p_b == 0f ? p_otherwise : p_a / p_b;
        }
    }
}
