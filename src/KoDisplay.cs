using UnityEngine;
using Extensions.UnityEngine;

/// <summary>
/// The get-up bar of a knockdown: the handle sits at a fraction (0 to 1) of the bar.
/// </summary>
public class KoDisplay : MonoBehaviour
{
    [SerializeField]
    private RectTransform handle;

    private float handleNormalizedPosition;

    public float HandleNormalizedPosition
    {
        get { return handleNormalizedPosition; }
        set
        {
            handleNormalizedPosition = Mathf.Clamp01(value);
            handle.SetAnchorX(handleNormalizedPosition);
        }
    }
}
