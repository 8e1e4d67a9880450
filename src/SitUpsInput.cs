/*
 * Turns the start of a first touch into one handler check per sit-up.
 */
using UnityEngine;

public class SitUpsInput : MonoBehaviour
{
    void Update()
    {
        // stopHandler blocks further checks until StartSitup clears it for the next repetition.
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began && !SitupsSceneManager.me.stopHandler)
        {
            // Set before the check, which also freezes the moving handler in StartSitup.
            SitupsSceneManager.me.stopHandler = true;
            SitupsSceneManager.me.CheckHandlerCollider();
        }
    }
}
