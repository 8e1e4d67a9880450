using UnityEngine;
using Extensions.UnityEngine;

/// <summary>
/// The get-up bar of a knockdown: the handle sits at a fraction (0 to 1) of the bar.
/// </summary>
public class KoDisplay : MonoBehaviour
{
    [SerializeField]
    private RectTransform handle;

    public float HandleNormalizedPosition
    {
        set { handle.SetAnchorX(Mathf.Clamp01(value)); }
    }
}
