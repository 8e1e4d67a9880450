/*
 * Captures a mesh renderer's lightmap placement and per-material textures into serialized fields,
 * then at runtime rebuilds the renderer's materials on the Mobile/DiffuseShadowMask shader,
 * feeding the baked lightmap in as _ShadowTex. GetMyLightMapData fills the fields from the current
 * renderer, and SetMyLightMapData reads them back to build one material per captured main texture.
 * Awake runs SetMyLightMapData, then pushes the stored shadow, emission and bump values and the
 * render queue into each new material through LoadParameters. SaveParameters and ChangeRenderQueue
 * work on the single material held in mat, keeping the serialized values and the queue flag in
 * step with it.
 */
using UnityEngine;

public class TextureExporterImporter : MonoBehaviour
{
	/// <summary>
	/// Lightmap slot number. It forms the name of the texture loaded from Resources, and it keeps
	/// its old value when the renderer reports no lightmap.
	/// </summary>
	[HideInInspector]
	public int myLightMapID;

	public Texture myLightMap;

	/// <summary>
	/// The four shadow tiling and offset fields hold the renderer's lightmapScaleOffset, split into
	/// x/y scale and z/w offset, and are reapplied to _ShadowTex.
	/// </summary>
	[HideInInspector]
	public float shadowTilingX;

	[HideInInspector]
	public float shadowTilingY;

	[HideInInspector]
	public float shadowOffsetX;

	[HideInInspector]
	public float shadowOffsetY;

	public float shadowIntensity;

	public float shadowOffset;

	public float shadowPower;

	public Texture[] myNormalMap;

	public float bumpIntensity;

	public Texture[] myEmisionMap;

	public float emissionIntensity;

	public Texture[] mainTexture;

	/// <summary>
	/// Per-material _MainTex scale and offset, indexed like mainTexture. SetMyLightMapData also
	/// applies them to the bump and emission maps.
	/// </summary>
	[HideInInspector]
	public float[] mainTilingX;

	[HideInInspector]
	public float[] mainTilingY;

	[HideInInspector]
	public float[] mainOffsetX;

	[HideInInspector]
	public float[] mainOffsetY;

	public string path;

	/// <summary>
	/// Holds the material built in the last loop pass (after Awake, the renderer's last material), so
	/// SaveParameters and ChangeRenderQueue touch that one alone.
	/// </summary>
	private Material mat;

	private MeshRenderer myMeshRenderer;

	/// <summary>
	/// True selects queue 3000 (Unity's Transparent queue); false selects 2000 (Geometry).
	/// </summary>
	public bool renderQueue;

	/// <summary>
	/// Resource names take the form path + prefix + ID + suffix; with path "Maps/" and ID 3 that
	/// gives "Maps/Lightmap-3_comp_light".
	/// </summary>
	private readonly string fileNamePrefix = "Lightmap-";

	private readonly string fileNameSuffix = "_comp_light";

	private readonly string extension = ".exr";

	/// <summary>
	/// SetMyLightMapData must run first, because it assigns myMeshRenderer and the new materials
	/// that the loop then reads.
	/// </summary>
	private void Awake()
	{
		SetMyLightMapData();
		// Every material built gets the saved parameters and queue, not only the last one.
		foreach (Material material in myMeshRenderer.sharedMaterials)
		{
			mat = material;
			LoadParameters();
		}
		// After the loop, mat holds the array's last slot, which is null when that material's
		// shader lacked _ShadowTex.
		if (mat != null)
		{
			if (renderQueue)
			{
				mat.renderQueue = 3000;
			}
			else
			{
				mat.renderQueue = 2000;
			}
		}
	}

	/// <summary>
	/// Run this while the renderer still has its baked lightmap and original materials. Every array
	/// is resized to the current material count, so a later SetMyLightMapData builds that many
	/// slots.
	/// </summary>
	public void GetMyLightMapData()
	{
		myMeshRenderer = GetComponent<MeshRenderer>();
		// An index of -1 means no lightmap, so the previously stored ID is kept.
		if (myMeshRenderer.lightmapIndex != -1)
		{
			myLightMapID = myMeshRenderer.lightmapIndex;
		}
		shadowTilingX = myMeshRenderer.lightmapScaleOffset.x;
		shadowTilingY = myMeshRenderer.lightmapScaleOffset.y;
		shadowOffsetX = myMeshRenderer.lightmapScaleOffset.z;
		shadowOffsetY = myMeshRenderer.lightmapScaleOffset.w;
		myLightMap = (Texture)Resources.Load(path + fileNamePrefix + myLightMapID + fileNameSuffix, typeof(Texture));
		mainTexture = new Texture[myMeshRenderer.sharedMaterials.Length];
		myNormalMap = new Texture[myMeshRenderer.sharedMaterials.Length];
		myEmisionMap = new Texture[myMeshRenderer.sharedMaterials.Length];
		mainTilingX = new float[myMeshRenderer.sharedMaterials.Length];
		mainTilingY = new float[myMeshRenderer.sharedMaterials.Length];
		mainOffsetX = new float[myMeshRenderer.sharedMaterials.Length];
		mainOffsetY = new float[myMeshRenderer.sharedMaterials.Length];
		for (int i = 0; i < myMeshRenderer.sharedMaterials.Length; i++)
		{
			mainTexture[i] = myMeshRenderer.sharedMaterials[i].mainTexture;
			// If a shader lacks the property, that entry stays null, and the null is later written
			// into the new material.
			if (myMeshRenderer.sharedMaterials[i].HasProperty("_BumpMap"))
			{
				myNormalMap[i] = myMeshRenderer.sharedMaterials[i].GetTexture("_BumpMap");
			}
			if (myMeshRenderer.sharedMaterials[i].HasProperty("_EmissionTex"))
			{
				myEmisionMap[i] = myMeshRenderer.sharedMaterials[i].GetTexture("_EmissionTex");
			}
			mainTilingX[i] = myMeshRenderer.sharedMaterials[i].GetTextureScale("_MainTex").x;
			mainTilingY[i] = myMeshRenderer.sharedMaterials[i].GetTextureScale("_MainTex").y;
			mainOffsetX[i] = myMeshRenderer.sharedMaterials[i].GetTextureOffset("_MainTex").x;
			mainOffsetY[i] = myMeshRenderer.sharedMaterials[i].GetTextureOffset("_MainTex").y;
		}
	}

	/// <summary>
	/// The loop length comes from mainTexture, so every other per-material array must be at least
	/// that long. The renderer's shared materials are replaced with fresh ones, and mat ends on the
	/// last one built.
	/// </summary>
	public void SetMyLightMapData()
	{
		Material[] materials = new Material[mainTexture.Length];
		myMeshRenderer = GetComponent<MeshRenderer>();
		for (int i = 0; i < mainTexture.Length; i++)
		{
			mat = new Material(Shader.Find("Mobile/DiffuseShadowMask"));
			mat.mainTexture = mainTexture[i];
			if (myLightMap == null)
			{
				// Used only when no lightmap was assigned or captured. Resources paths carry no
				// extension.
				myLightMap = (Texture)Resources.Load(path + fileNamePrefix + myLightMapID + fileNameSuffix, typeof(Texture));
			}
			if (mat.HasProperty("_EmissionTex"))
			{
				mat.SetTexture("_EmissionTex", myEmisionMap[i]);
				mat.SetTextureScale("_EmissionTex", new Vector2(mainTilingX[i], mainTilingY[i]));
				mat.SetTextureOffset("_EmissionTex", new Vector2(mainOffsetX[i], mainOffsetY[i]));
			}
			if (mat.HasProperty("_BumpMap"))
			{
				mat.SetTexture("_BumpMap", myNormalMap[i]);
				mat.SetTextureScale("_BumpMap", new Vector2(mainTilingX[i], mainTilingY[i]));
				mat.SetTextureOffset("_BumpMap", new Vector2(mainOffsetX[i], mainOffsetY[i]));
			}
			// A material goes into the array only when its shader exposes _ShadowTex; otherwise
			// that slot stays null. _MainTex tiling is also applied only in this branch.
			if (mat.HasProperty("_ShadowTex"))
			{
				mat.SetTexture("_ShadowTex", myLightMap);
				mat.SetTextureScale("_ShadowTex", new Vector2(shadowTilingX, shadowTilingY));
				mat.SetTextureOffset("_ShadowTex", new Vector2(shadowOffsetX, shadowOffsetY));
				mat.SetTextureScale("_MainTex", new Vector2(mainTilingX[i], mainTilingY[i]));
				mat.SetTextureOffset("_MainTex", new Vector2(mainOffsetX[i], mainOffsetY[i]));
				materials[i] = mat;
			}
			if (mat.HasProperty("_ShadowOffset"))
			{
				// Defaults for every new material. In Awake, LoadParameters then overwrites them
				// on each material.
				mat.SetFloat("_ShadowOffset", 0.4f);
			}
			if (mat.HasProperty("_ShadowPower"))
			{
				mat.SetFloat("_ShadowPower", 0.9f);
			}
			if (mat.HasProperty("_ShadowIntensity"))
			{
				mat.SetFloat("_ShadowIntensity", 2.5f);
			}
		}
		myMeshRenderer.sharedMaterials = materials;
	}

	/// <summary>
	/// Copies the live values from mat back into the serialized fields so LoadParameters can
	/// restore them later. mat must already be set.
	/// </summary>
	public void SaveParameters()
	{
		if (mat.HasProperty("_ShadowIntensity"))
		{
			shadowIntensity = mat.GetFloat("_ShadowIntensity");
		}
		if (mat.HasProperty("_ShadowOffset"))
		{
			shadowOffset = mat.GetFloat("_ShadowOffset");
		}
		if (mat.HasProperty("_ShadowPower"))
		{
			shadowPower = mat.GetFloat("_ShadowPower");
		}
		if (mat.HasProperty("_EmissionAmount"))
		{
			emissionIntensity = mat.GetFloat("_EmissionAmount");
		}
		if (mat.HasProperty("_BumpAmount"))
		{
			bumpIntensity = mat.GetFloat("_BumpAmount");
		}
	}

	/// <summary>
	/// Pushes the serialized values into mat, skipping any property its shader lacks. Does nothing
	/// when mat is null.
	/// </summary>
	public void LoadParameters()
	{
		if (mat != null)
		{
			if (mat.HasProperty("_ShadowIntensity"))
			{
				mat.SetFloat("_ShadowIntensity", shadowIntensity);
			}
			if (mat.HasProperty("_ShadowPower"))
			{
				mat.SetFloat("_ShadowPower", shadowPower);
			}
			if (mat.HasProperty("_ShadowOffset"))
			{
				mat.SetFloat("_ShadowOffset", shadowOffset);
			}
			if (mat.HasProperty("_EmissionAmount"))
			{
				mat.SetFloat("_EmissionAmount", emissionIntensity);
			}
			if (mat.HasProperty("_BumpAmount"))
			{
				mat.SetFloat("_BumpAmount", bumpIntensity);
			}
			if (renderQueue)
			{
				mat.renderQueue = 3000;
			}
			else
			{
				mat.renderQueue = 2000;
			}
		}
	}

	/// <summary>
	/// The new queue follows mat's current value, not the flag: 3000 becomes 2000, and any other
	/// value, such as 2450, becomes 3000. The flag flips even when mat is null.
	/// </summary>
	public void ChangeRenderQueue()
	{
		renderQueue = !renderQueue;
		if (mat != null)
		{
			if (mat.renderQueue == 3000)
			{
				mat.renderQueue = 2000;
			}
			else
			{
				mat.renderQueue = 3000;
			}
		}
	}
}
