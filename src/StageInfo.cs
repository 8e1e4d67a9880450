/*
 * Asset created from the editor menu that holds what a stage needs at runtime: its prefab,
 * screenshot, music, skybox and ambient light color.
 */
using UnityEngine;

#region

using UnityEngine.Serialization;

#endregion

[CreateAssetMenu(menuName = "Stage Definition", fileName = "NewStageDefinition")]
public class StageInfo : ScriptableObject
{
    public GameObject prefab;

    [Header("Media")]
    public Texture2D screenshot;
    public AudioClip music;

    [Header("Lighting")]
    public Material skybox;
    public Color ambientLightColor;
}
