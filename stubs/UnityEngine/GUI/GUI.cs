// Stand-in for the Unity engine: immediate-mode GUI. Nothing is drawn: each call appends a line to
// GUI.LastFrame (the host prints it), and a button reports a click when the host has queued a
// press of its label with GUILayout.PressNext.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        static readonly List<string> lines = new List<string>();
        static readonly List<string> pressedLabels = new List<string>();
        static int frame = -1;

        // Not a Unity API: what the GUI calls of the last frame that drew showed, one line each.
        public static List<string> LastFrame { get { return new List<string>(lines); } }

        internal static void Draw(string line)
        {
            if (frame != Time.frameCount)
            {
                frame = Time.frameCount;
                lines.Clear();
            }
            lines.Add(line);
        }

        internal static void QueuePress(string label) { pressedLabels.Add(label); }

        internal static bool DrawButton(string text)
        {
            Draw("[" + text + "]");
            return pressedLabels.Remove(text);
        }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUILayout
    {
        // Not a Unity API: the next button drawn with this label reports a click (the host calls it).
        public static void PressNext(string label) { GUI.QueuePress(label); }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.Draw(text); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.DrawButton(text); }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
    }
}
