// Stand-in for Unity's engine (UnityEngine): attributes, KeyCode, renderers, materials, meshes, textures, Gizmos, GUI.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string p_name)
        {
        }
    }

    // AddComponent adds the required components first.
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type p_type)
        {
            m_Type0 = p_type;
        }
    }

    // The keys the game reads, and Escape (the README's example of the Player's key command).
    public enum KeyCode
    {
        Escape, Space, A, D, F, G, I, K, U, V
    }

    public enum MeshTopology
    {
        Triangles
    }

    public class Texture2D : Object
    {
    }

    public class Material : Object
    {
        public Color color = Color.white;
        readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();

        public void SetTextureOffset(string p_name, Vector2 p_offset) { m_offsets[p_name] = p_offset; }
        public Vector2 GetTextureOffset(string p_name) { Vector2 o; m_offsets.TryGetValue(p_name, out o); return o; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField]
        Material[] m_materials;

        /// <summary>
        /// Returns the stored array itself, making one default material when none is set; Unity's
        /// getter returns a new array of per-renderer material copies.
        /// </summary>
        public Material[] materials { get { return m_materials != null && m_materials.Length > 0 ? m_materials : (m_materials = new[] { new Material() }); } }
        public Material material { get { return materials[0]; } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    // Nothing draws its line.
    public class LineRenderer : Renderer
    {
        public void SetPosition(int p_index, Vector3 p_position) { }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public Vector2[] uv;
        public int[] triangles;

        /// <summary>
        /// Topology and submesh are ignored and the indices become the triangle array, whereas
        /// Unity stores them per submesh with that topology.
        /// </summary>
        public void SetIndices(int[] p_indices, MeshTopology p_topology, int p_submesh)
        {
            triangles = p_indices;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh { set { sharedMesh = value; } }
    }

    // Editor drawing: nothing to draw without a screen.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 p_center, float p_radius) { }
        public static void DrawWireSphere(Vector3 p_center, float p_radius) { }
    }

    public static class GUI
    {
        public static void Label(Rect p_position, string p_text) { }
    }
}
