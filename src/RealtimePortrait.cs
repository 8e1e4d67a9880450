/*
 * Exposes the render texture of the camera under this holder, caching it on first read; Destroy
 * removes the whole holder object.
 */
using UnityEngine;

public class RealtimePortrait : MonoBehaviour
{
    private RenderTexture texture;

    public Texture Texture
    {
        get
        {
            if (texture == null)
            {
                texture = GetComponentInChildren<Camera>().targetTexture;
            }
            
            return texture;
        }
    }

    public void Destroy()
    {
        Destroy(this.gameObject);
    }
}
