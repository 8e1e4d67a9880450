/*
 * Installs the assigned material as the scene skybox at Start and reassigns its shader by name.
 */
using UnityEngine;

public class SetUpSkybox : MonoBehaviour
{

	public Material skybox;

	// Use this for initialization
	void Start () 
	{
		RenderSettings.skybox = skybox;
		RenderSettings.skybox.shader = Shader.Find (RenderSettings.skybox.shader.name);
	}

}
