using UnityEngine;

public class HideIfNotEditor: MonoBehaviour
{
    private void Awake()
    {
#if !UNITY_EDITOR
        gameObject.SetActive(false);
#endif
    }
}
