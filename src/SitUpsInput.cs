using UnityEngine;

public class SitUpsInput : MonoBehaviour
{
    void Update()
    {
        
    }
}
