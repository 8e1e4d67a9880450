/*
 * Shows a ratio as the fill amount of the Image on the same object; OnChange suits float
 * callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class Gauge : MonoBehaviour
{
    private Image gaugeImage;

    public float Ratio { get { return gaugeImage.fillAmount; } set { gaugeImage.fillAmount = value; } }

    void Awake()
    {
        gaugeImage = GetComponent<Image>();
    }

    public void OnChange(float ratio)
    {
        Ratio = ratio;
    }
}
