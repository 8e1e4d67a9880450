/*
 * Replaces each material's shader, on mesh, sprite and particle renderers here and in children,
 * with the shader Shader.Find returns for the same name. The swap is done once in Awake. Empty
 * material slots and materials without a shader are skipped. Because sharedMaterials is used, the
 * change applies to the material objects themselves rather than to per-renderer copies.
 */
using UnityEngine;

public class ReassignSader : MonoBehaviour
{
    void Awake()
    {
        // By default GetComponentsInChildren includes this object but skips inactive children.
        MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer meshRenderer in meshRenderers)
        {
            // sharedMaterials makes no per-renderer copies, so every renderer using these
            // materials sees the new shader.
            Material[] materials = meshRenderer.sharedMaterials;
            foreach (Material material in materials)
            {
                // An empty material slot is skipped, as for particle renderers below.
                if (material != null && material.shader != null)
                {
                    // Looks up the shader by its name; Shader.Find returns null when no shader of
                    // that name is found.
                    material.shader = Shader.Find(material.shader.name);
                }
            }
        }
        SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer spriteRenderer in spriteRenderers)
        {
            Material[] materials = spriteRenderer.sharedMaterials;
            foreach (Material material in materials)
            {
                // An empty material slot is skipped, as for particle renderers below.
                if (material != null && material.shader != null)
                {
                    material.shader = Shader.Find(material.shader.name);
                }
            }
        }
        ParticleSystemRenderer[] psRenderers = GetComponentsInChildren<ParticleSystemRenderer>();
        foreach (ParticleSystemRenderer psRenderer in psRenderers)
        {
            Material[] materials = psRenderer.sharedMaterials;
            foreach (Material material in materials)
            {
                if (material != null && material.shader != null)
                {
                    material.shader = Shader.Find(material.shader.name);
                }
            }
        }
    }
}
