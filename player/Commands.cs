// The host's part: typed commands, one a line, that play the player's hands and eyes.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Turns text commands into host calls (frames, touches, keys, reflection calls) and prints
    /// what the live objects show.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// The help command and Program's --help print this text. It should list the same commands
        /// that Execute's switch handles.
        /// </summary>
        public const string Help =
@"frame [n]                      run n frames (1/60 s each)
wait <seconds>                 run frames for that much time
sleep <seconds>                run frames for that much real time (for replies over the network)
call <Type> <Method> [args]    call a public method of the newest live component of that type
press <object name>            press a button (its onClick) and select the object
type <object name> <text>      set the text of an active input field ("" for none)
tap <x> <y>                    touch down and up at a screen point
touch <down|move|up> <id> [x y]
swipe <x1> <y1> <x2> <y2>      a quick touch from one point to another
key <KeyCode> [seconds]        hold a key
load <scene>                   load a scene
show [Type]                    what the open screen, decorations and popups display (or one component's object)
quit";

        /// <summary>
        /// Reads until input ends, quit is typed or the host asks to quit. Blank lines and lines
        /// starting with # are skipped, and every other line is echoed after "&gt; ". An exception
        /// prints "! " plus its message and the loop goes on, so one bad line does not end a
        /// script.
        /// </summary>
        public static void Run(TextReader input, TextWriter output)
        {
            string line;
            while (!EngineHost.QuitRequested && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                output.WriteLine("> " + line);
                try
                {
                    if (!Execute(line, output)) break;
                }
                catch (Exception e)
                {
                    // Reflection wraps an exception thrown inside an invoked method in
                    // TargetInvocationException. Printing the inner one shows the game's own
                    // message.
                    output.WriteLine("! " + (e is TargetInvocationException ? e.InnerException : e).Message);
                }
            }
        }

        /// <summary>
        /// Returns false only for quit. A missing argument makes words[i] throw, which Run reports.
        /// A line holding only "" splits into no words, so words[0] throws too.
        /// </summary>
        static bool Execute(string line, TextWriter output)
        {
            var words = Split(line);
            switch (words[0])
            {
                // A frame count is turned into seconds. For example, "frame 30" gives 30 / 60f =
                // 0.5 s, and with no count one frame (1/60 s) is run.
                case "frame": EngineHost.Advance(words.Length > 1 ? int.Parse(words[1]) / 60f : 1 / 60f); break;
                case "wait": EngineHost.Advance(Float(words[1])); break;
                case "sleep":
                    // Each pass runs one frame and then sleeps 16 ms, checked against the wall
                    // clock. So "sleep 1" runs at most about 60 frames, and fewer when frames are
                    // slow.
                    for (var clock = System.Diagnostics.Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < Float(words[1]);) { EngineHost.Frame(); System.Threading.Thread.Sleep(16); }
                    break;
                case "call":
                    // Invoke returns null for a void method, so only methods that return a value
                    // print anything. One frame then runs so the call's effects show.
                    var result = Call(words[1], words[2], words.Skip(3).ToArray());
                    if (result != null) output.WriteLine(result);
                    EngineHost.Frame();
                    break;
                case "press":
                    // When several active objects share the name, FindActive picks the one with
                    // the largest instance ID.
                    var target = FindActive(words[1]) ?? throw new ArgumentException("no active object " + words[1]);
                    EngineHost.Press(target);
                    EngineHost.Frame();
                    break;
                case "type":
                    ((FindActive(words[1]) ?? throw new ArgumentException("no active object " + words[1])).GetComponent<InputField>()
                        ?? throw new ArgumentException(words[1] + " is no input field")).text = words.Length > 2 ? words[2] : "";
                    EngineHost.Frame();
                    break;
                case "tap":
                    // Finger 0 goes down and comes up in separate frames, so the game sees both
                    // phases.
                    EngineHost.TouchBegin(0, new Vector2(Float(words[1]), Float(words[2])));
                    EngineHost.Frame();
                    EngineHost.TouchEnd(0);
                    EngineHost.Frame();
                    break;
                case "touch":
                    int id = int.Parse(words[2]);
                    // down and move need x and y. Any word other than down or move ends the touch.
                    if (words[1] == "down") EngineHost.TouchBegin(id, new Vector2(Float(words[3]), Float(words[4])));
                    else if (words[1] == "move") EngineHost.TouchMove(id, new Vector2(Float(words[3]), Float(words[4])));
                    else EngineHost.TouchEnd(id);
                    EngineHost.Frame();
                    break;
                case "swipe":
                    EngineHost.TouchBegin(0, new Vector2(Float(words[1]), Float(words[2])));
                    EngineHost.Frame();
                    EngineHost.TouchMove(0, new Vector2(Float(words[3]), Float(words[4])));
                    EngineHost.Frame();
                    EngineHost.TouchEnd(0);
                    EngineHost.Frame();
                    break;
                case "key":
                    // The key name is matched without regard to case. The key is held for the
                    // given seconds (one frame by default), then released, and one more frame runs
                    // so the release is seen.
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
                    EngineHost.KeyDown(key);
                    EngineHost.Advance(words.Length > 2 ? Float(words[2]) : 1 / 60f);
                    EngineHost.KeyUp(key);
                    EngineHost.Frame();
                    break;
                // Like the input commands, this runs one frame after acting.
                case "load": SceneManager.LoadScene(words[1]); EngineHost.Frame(); break;
                case "show": output.Write(Show(words.Length > 1 ? words[1] : null)); break;
                case "help": output.WriteLine(Help); break;
                case "quit": return false;
                default: output.WriteLine("! unknown command; try help"); break;
            }
            return true;
        }

        /// <summary>
        /// Tries each public, non-generic instance method with the given name and argument count,
        /// parsing every argument to its parameter's type. The first method whose arguments all
        /// parse is invoked. GetMethods returns methods in no defined order, so when two overloads
        /// both parse (say Bar(int) and Bar(string) for "3"), either may be chosen.
        /// </summary>
        public static object Call(string typeName, string method, params string[] args)
        {
            var component = Newest(typeName) ?? throw new ArgumentException("no live " + typeName);
            foreach (var info in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (info.Name != method || info.IsGenericMethod || info.GetParameters().Length != args.Length) continue;
                var values = info.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray();
                // Contains compares each value with the sentinel. A parsed value, boxed or not,
                // never equals that object, so only a failed parse matches.
                if (values.Contains(Unparsed)) continue;
                return info.Invoke(component, values);
            }
            throw new ArgumentException(typeName + " has no public " + method + " taking these " + args.Length + " arguments");
        }

        /// <summary>
        /// A private object used as the failure mark instead of null, so a parse failure can be
        /// told apart from a real value.
        /// </summary>
        static readonly object Unparsed = new object();

        /// <summary>
        /// Strings pass through, and Type arguments are looked up by short name in the game
        /// assembly. Enums ignore case. Everything else goes through Convert with the invariant
        /// culture, so "0.5" always uses a point. Format, argument and cast errors become Unparsed,
        /// while an OverflowException (e.g. "300" for a byte) propagates and Run prints it.
        /// </summary>
        static object Parse(string text, Type type)
        {
            try
            {
                if (type == typeof(string)) return text;
                if (type == typeof(Type)) return GameType(text) ?? Unparsed;
                if (type.IsEnum) return Enum.Parse(type, text, true);
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException)
            {
                return Unparsed;
            }
        }

        /// <summary>
        /// Matches the short name only, in the assembly that holds GameManager. If two namespaces
        /// use the same name, the first type found wins.
        /// </summary>
        static Type GameType(string name) => typeof(GameManager).Assembly.GetTypes().FirstOrDefault(t => t.Name == name);

        /// <summary>
        /// Falls back to the assembly holding Button, so UI types such as InputField can be named.
        /// Among live objects of the type, the one with the largest instance ID is returned. A type
        /// that is not a Component makes the cast throw.
        /// </summary>
        public static Component Newest(string typeName)
        {
            var type = GameType(typeName) ?? typeof(Button).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName);
            if (type == null) return null;
            return UnityEngine.Object.FindObjectsOfType(type).Cast<Component>().OrderBy(c => c.GetInstanceID()).LastOrDefault();
        }

        /// <summary>
        /// Matches the exact object name among objects active in the hierarchy. Ties go to the
        /// largest instance ID.
        /// </summary>
        static GameObject FindActive(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
                .Where(g => g.name == name && g.activeInHierarchy).OrderBy(g => g.GetInstanceID()).LastOrDefault();
        }

        /// <summary>
        /// With a type name, only that component's object and its children are described. Otherwise
        /// a header such as "scene MainMenu, time 1.50" comes first, followed by every active root
        /// object in instance-ID order.
        /// </summary>
        public static string Show(string typeName = null)
        {
            var text = new StringBuilder();
            if (typeName != null)
            {
                var component = Newest(typeName) ?? throw new ArgumentException("no live " + typeName);
                Describe(component.transform, 0, text);
                return text.ToString();
            }
            text.AppendLine("scene " + SceneManager.GetActiveScene().name + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture));
            var roots = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.gameObject.activeInHierarchy);
            foreach (var root in roots.OrderBy(t => t.GetInstanceID())) Describe(root, 0, text);
            return text.ToString();
        }

        /// <summary>
        /// Inactive subtrees are skipped. An object prints a line only if it has facts or a
        /// MonoBehaviour from the game assembly. Recursion still goes through silent objects, so
        /// children are indented two spaces per real depth.
        /// </summary>
        static void Describe(Transform transform, int depth, StringBuilder text)
        {
            if (!transform.gameObject.activeInHierarchy) return;
            var facts = Facts(transform.gameObject);
            var mark = transform.GetComponents<MonoBehaviour>().FirstOrDefault(c => c.GetType().Assembly == typeof(GameManager).Assembly);
            if (facts.Length > 0 || mark != null)
                text.AppendLine(new string(' ', depth * 2) + transform.gameObject.name + (mark != null ? " [" + mark.GetType().Name + "]" : "")
                    + (mark is Popup popup && !popup.Shown ? " (closing)" : "") + facts);
            for (int i = 0; i < transform.childCount; i++) Describe(transform.GetChild(i), depth + 1, text);
        }

        /// <summary>
        /// Each fact starts with a space so it can follow the name directly. An image fill is
        /// listed only below 1 (0.25 gives " fill=0.25"). Only the first material slot is shown,
        /// and an empty slot prints "material=" with nothing after it.
        /// </summary>
        static string Facts(GameObject go)
        {
            var facts = new StringBuilder();
            var tmp = go.GetComponent<TMPro.TextMeshProUGUI>();
            if (tmp != null && !string.IsNullOrEmpty(tmp.text)) facts.Append(" \"" + tmp.text + "\"");
            var label = go.GetComponent<Text>();
            if (label != null && !string.IsNullOrEmpty(label.text)) facts.Append(" \"" + label.text + "\"");
            var input = go.GetComponent<InputField>();
            if (input != null) facts.Append(" input=\"" + input.text + "\"");
            var image = go.GetComponent<Image>();
            if (image != null && image.fillAmount < 1f) facts.Append(" fill=" + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null) facts.Append(" on=" + toggle.isOn);
            var renderer = go.GetComponent<MeshRenderer>();
            if (renderer != null && renderer.sharedMaterials.Length > 0) facts.Append(" material=" + renderer.sharedMaterials[0]?.name);
            var button = go.GetComponent<Button>();
            if (button != null && !button.interactable) facts.Append(" (disabled)");
            return facts.ToString();
        }

        /// <summary>
        /// The invariant culture keeps "1.5" parsing the same whatever the machine's locale.
        /// </summary>
        static float Float(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>
        /// Spaces split words outside double quotes, and the quotes themselves are dropped with no
        /// escape. Runs of spaces and empty words are dropped, and an unclosed quote runs to the
        /// end. For example, type loginUser "my name" gives three words, the last being my name.
        /// </summary>
        static string[] Split(string line)
        {
            var words = new System.Collections.Generic.List<string>();
            var current = new StringBuilder();
            bool quoted = false;
            foreach (var c in line)
            {
                if (c == '"') quoted = !quoted;
                else if (c == ' ' && !quoted) { if (current.Length > 0) words.Add(current.ToString()); current.Clear(); }
                else current.Append(c);
            }
            if (current.Length > 0) words.Add(current.ToString());
            return words.ToArray();
        }
    }
}
