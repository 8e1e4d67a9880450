using UnityEngine;

public class HideIfNotEditor: MonoBehaviour
{
    private void Awake()
    {
        gameObject.SetActive(false);
    }
}
