/*
 * Keeps its TextMeshPro text set to the localized string for its key. The text is set in Awake and
 * again on every language change, unescaped when the unescape flag is on.
 */
using UnityEngine;
using TMPro;
using Extensions.System;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizedText : MonoBehaviour
{
    [SerializeField] private string originalKey;
    [SerializeField] private bool unescape;

    private void Awake()
    {
        string currentLanguage = Localization.CurrentLanguage;
        TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
        // The static event holds this handler until OnDestroy removes it.
        Localization.OnLanguageChanged += UpdateText;
        text.text = Localization.GetString(currentLanguage, originalKey);
        if (unescape)
        {
            text.text = text.text.UnescapeBasic();
        }
    }

    private void OnDestroy()
    {
        Localization.OnLanguageChanged -= UpdateText;
    }

    void UpdateText(string languageCode)
    {
        TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
        text.text = Localization.GetString(languageCode, originalKey);
        if (unescape)
        {
            text.text = text.text.UnescapeBasic();
        }
    }

    /// <summary>
    /// Only stores the key; the shown text changes on the next language change.
    /// </summary>
    public void SetKey(string key)
    {
        originalKey = key;
    }
}
