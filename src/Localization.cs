using System;
using UnityEngine;

/// <summary>
/// Texts by language code and key, read once from Resources/Localization.csv (header row
/// key,en,es, then one row per key). An unknown key or language gives back the key itself.
/// </summary>
public static class Localization
{
    /// <summary>
    /// Raised with the new language code every time CurrentLanguage is set, even to the same code.
    /// </summary>
    public static event Action<string> OnLanguageChanged = code => { };

    private const string DefaultLanguage = "en";

    private static MultiKeyDictionary<string, string, string> texts;

    /// <summary>
    /// Kept in the saved data and saved at once, so a restart keeps it and every currentLanguage check agrees.
    /// Before a save is loaded it reads as "en".
    /// </summary>
    public static string CurrentLanguage
    {
        get
        {
            var savedData = OWDataStorage.Instance.SavedData;
            return savedData != null && !string.IsNullOrEmpty(savedData.currentLanguage) ? savedData.currentLanguage : DefaultLanguage;
        }
        set
        {
            var savedData = OWDataStorage.Instance.SavedData;
            if (savedData != null)
            {
                savedData.currentLanguage = value;
                OWDataStorage.Instance.Save();
            }
            OnLanguageChanged(value);
        }
    }

    public static string GetString(string key)
    {
        return GetString(CurrentLanguage, key);
    }

    public static string GetString(string language, string key)
    {
        if (texts == null)
        {
            Load();
        }
        return texts.ContainsKey(language, key) ? texts[language][key] : key;
    }

    public static string GetStringFormatted(string language, string key, params object[] args)
    {
        return string.Format(GetString(language, key), args);
    }

    private static void Load()
    {
        texts = new MultiKeyDictionary<string, string, string>();
        var textAsset = Resources.Load<TextAsset>("Localization");
        if (textAsset == null)
        {
            Debug.LogError("Resources/Localization.csv is missing.");
            return;
        }

        var csvData = new CsvData(textAsset.text);
        if (csvData.Count == 0)
        {
            return;
        }
        // The header row names the language of each column after the key column.
        var header = csvData[0];
        for (int iRow = 1; iRow < csvData.Count; iRow++)
        {
            var row = csvData[iRow];
            if (row.Count < 2 || string.IsNullOrEmpty(row[0]))
            {
                continue;
            }
            for (int iColumn = 1; iColumn < header.Count && iColumn < row.Count; iColumn++)
            {
                texts[header[iColumn]][row[0]] = row[iColumn];
            }
        }
    }
}
