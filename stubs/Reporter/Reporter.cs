// Stand-in for the Reporter in-game log viewer: keeps the lines logged through UnityEngine.Debug and draws them with GUILayout.
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
    private const int shownLines = 30;

    private readonly List<string> lines = new List<string>();

    private void OnEnable()
    {
        Application.logMessageReceived += OnLogMessageReceived;
    }

    private void OnDisable()
    {
        Application.logMessageReceived -= OnLogMessageReceived;
    }

    private void OnLogMessageReceived(string condition, string stackTrace, LogType type)
    {
        lines.Add(type == LogType.Log ? condition : type + ": " + condition);
    }

    public void OnGUIDraw()
    {
        GUILayout.BeginVertical();
        for (int i = System.Math.Max(0, lines.Count - shownLines); i < lines.Count; i++)
        {
            GUILayout.Label(lines[i]);
        }
        GUILayout.EndVertical();
    }
}
