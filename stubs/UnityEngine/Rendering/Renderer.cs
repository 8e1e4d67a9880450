// Stand-in for the Unity engine: renderers holding their materials and lightmap data.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int lightmapIndex = -1;
        public Vector4 lightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);
        [SerializeField] Material[] m_Materials = new Material[0];
        bool materialsInstanced;

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; materialsInstanced = false; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        // As in Unity, reading the materials gives this renderer its own copies.
        public Material[] materials
        {
            get
            {
                if (!materialsInstanced)
                {
                    // Unity names these copies with " (Instance)" appended; here they keep the
                    // source's name.
                    m_Materials = Array.ConvertAll(m_Materials, material => material != null ? new Material(material) : null);
                    materialsInstanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; materialsInstanced = true; }
        }

        public Material material
        {
            get { var instances = materials; return instances.Length > 0 ? instances[0] : null; }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
