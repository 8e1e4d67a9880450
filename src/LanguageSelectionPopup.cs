/*
 * Switches Localization to the tapped button's language code, then closes.
 */
using UnityEngine;

public class LanguageSelectionPopup : Popup
{
    public void OnLanguageButtonClicked(string languageCode)
    {
        Localization.CurrentLanguage = languageCode;
        Close();
    }
}
