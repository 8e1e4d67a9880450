// Stand-in for TextMesh Pro: text components keeping their text and colour (nothing is drawn).
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;

        public virtual string text { get { return m_text; } set { m_text = value ?? string.Empty; } }

        public void SetText(string text) { this.text = text; }
        public void SetText(string text, float arg0) { SetText(text, new[] { arg0 }); }
        public void SetText(string text, float arg0, float arg1) { SetText(text, new[] { arg0, arg1 }); }
        public void SetText(string text, float arg0, float arg1, float arg2) { SetText(text, new[] { arg0, arg1, arg2 }); }

        // "{0}" prints the argument, "{0:2}" prints it with two decimals, as TextMesh Pro does.
        void SetText(string text, float[] arguments)
        {
            this.text = Regex.Replace(text, @"\{(\d+)(?::(\d+))?\}", match =>
            {
                int index = int.Parse(match.Groups[1].Value);
                if (index >= arguments.Length)
                    return match.Value;
                string format = match.Groups[2].Success ? "F" + match.Groups[2].Value : "0.##########";
                return arguments[index].ToString(format, CultureInfo.InvariantCulture);
            });
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
