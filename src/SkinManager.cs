using UnityEngine;

/// <summary>
/// Dresses a boxer model: puts the definition's skin, gloves, pants and hair materials on the
/// model's renderers and shows only the hair object of its hair type.
/// </summary>
public class SkinManager : MonoBehaviour
{
    [Header("Renderers")]
    [SerializeField]
    private MeshRenderer skinRenderer;
    [SerializeField]
    private MeshRenderer glovesRenderer;
    [SerializeField]
    private MeshRenderer pantsRenderer;
    /// <summary>
    /// One hair object per HairType value, in enum order.
    /// </summary>
    [SerializeField]
    private GameObject[] hairObjects = new GameObject[0];

    [Header("Materials")]
    [SerializeField]
    private Material[] skinMaterials = new Material[0];
    [SerializeField]
    private Material[] glovesMaterials = new Material[0];
    [SerializeField]
    private Material[] pantsMaterials = new Material[0];
    [SerializeField]
    private Material[] hairMaterials = new Material[0];

    public void SetDefinition(BoxerDefinition boxerDefinition)
    {
        SetMaterial(skinRenderer, skinMaterials, boxerDefinition.SkinMaterialIndex);
        SetMaterial(glovesRenderer, glovesMaterials, boxerDefinition.GlovesMaterialIndex);
        SetMaterial(pantsRenderer, pantsMaterials, boxerDefinition.PantsMaterialIndex);

        int hairIndex = (int)boxerDefinition.HairType;
        for (int i = 0; i < hairObjects.Length; i++)
        {
            if (hairObjects[i] == null)
            {
                continue;
            }
            hairObjects[i].SetActive(i == hairIndex);
            if (i == hairIndex)
            {
                SetMaterial(hairObjects[i].GetComponent<MeshRenderer>(), hairMaterials, boxerDefinition.HairMaterialIndex);
            }
        }
    }

    /// <summary>
    /// A missing renderer or an index outside the material list leaves the renderer as it is.
    /// </summary>
    private static void SetMaterial(MeshRenderer meshRenderer, Material[] materials, int index)
    {
        if (meshRenderer != null && index >= 0 && index < materials.Length)
        {
            meshRenderer.sharedMaterials = new[] { materials[index] };
        }
    }
}
