/*
 * Sets SitupsSceneManager.isHandlerIn while this object's trigger overlaps another collider.
 */
using UnityEngine;

public class HandleDetection : MonoBehaviour
{
    private void OnTriggerEnter(Collider col)
    {
        SitupsSceneManager.me.isHandlerIn = true;
    }

    private void OnTriggerExit(Collider col)
    {
        SitupsSceneManager.me.isHandlerIn = false;
    }
}
