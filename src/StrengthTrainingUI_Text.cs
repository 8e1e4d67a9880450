/*
 * Shows a rating text that, starting in its first frame, fades out and drifts upward over two
 * seconds and then destroys its GameObject. The Color setter changes the hue but keeps the current
 * alpha, so setting the colour after spawning does not undo the fade.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using Extensions.UnityEngine;

/// <summary>
/// Info displayed at each hit in strength training.
/// </summary>
public class StrengthTrainingUI_Text : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text = null;

    //============================================================================================================//

    public Color Color
    {
        get
        {
            return text.color.Opaque();
        }
        set
        {
            text.color = value.WithAlpha(text.color.a);
        }
    }

    public string Text
    {
        get
        {
            return text.text;
        }
        set
        {
            text.text = value;
        }
    }

    //============================================================================================================//

    private IEnumerator Start()
    {
        float time = 0f;
        // 1/2 makes time reach 1 after two seconds, at which point alpha has fallen from 1 to 0.
        float inverseTotalTime = 1f / 2f;

        while (time < 1f)
        {
            text.color = text.color.WithAlpha(1f - time);
            // Moves 20 units per second along the object's own Y axis.
            transform.TranslateByAxis(TransformAxis.Y, Time.deltaTime * 20f, Space.Self);
            time += Time.deltaTime * inverseTotalTime;
            yield return null;
        }

        Destroy(gameObject);
    }
}
