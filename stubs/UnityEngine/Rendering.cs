// Part of the stand-in for Unity's engine: renderers, materials, textures, meshes and text meshes keep state and draw nothing.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool isEnabled = true;
        Material shared;
        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
        /// <summary>As in Unity, reading material gives this renderer its own copy of the shared one.</summary>
        public Material material
        {
            get
            {
                if (shared == null || !shared.instanced) shared = shared == null ? new Material { name = "Default-Material", instanced = true } : new Material(shared) { instanced = true };
                return shared;
            }
            set { shared = value; }
        }
        public Material sharedMaterial { get { return shared; } set { shared = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        internal bool instanced;
        internal Material() { }
        public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        internal byte[] data;
        internal Texture2D() { }
    }

    public sealed class Mesh : Object
    {
        Vector3[] vertexArray = new Vector3[0];
        Color[] colorArray = new Color[0];
        int[] triangleArray = new int[0];
        public Mesh() { }
        // Like Unity, the arrays are copied in and out.
        public Vector3[] vertices { get { return (Vector3[])vertexArray.Clone(); } set { vertexArray = (Vector3[])value.Clone(); } }
        public Color[] colors { get { return (Color[])colorArray.Clone(); } set { colorArray = (Color[])value.Clone(); } }
        /// <summary>
        /// Triangle indices are stored without being checked against the vertex count, whereas
        /// Unity reports an error and rejects indices that point past the vertices.
        /// </summary>
        public int[] triangles { get { return (int[])triangleArray.Clone(); } set { triangleArray = (int[])value.Clone(); } }
        public void Clear() { vertexArray = new Vector3[0]; colorArray = new Color[0]; triangleArray = new int[0]; }
        /// <summary>
        /// This has no effect in this stub, whereas Unity marks the mesh for frequent updates.
        /// </summary>
        public void MarkDynamic() { }
        internal override Object CloneAsset() { var m = (Mesh)base.CloneAsset(); m.Clear(); m.vertices = vertexArray; m.colors = colorArray; m.triangles = triangleArray; return m; }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
