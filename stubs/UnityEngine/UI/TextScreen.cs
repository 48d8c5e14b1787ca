// Stand-in for the screen and the input devices: a text screen and typed commands (not Unity API).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class TextScreen
    {
        private const string Usage = "commands: screen, click PATH, type PATH TEXT, key KEYCODE, wait SECONDS, quit";

        private struct Node
        {
            public GameObject go;
            public string path;
        }

        // Visible scene objects in hierarchy order, by path. A name repeated among siblings gets "#2", "#3"...
        private static List<Node> VisibleObjects()
        {
            List<Node> list = new List<Node>();
            Walk(GameObject.SceneRoots(), "", 1f, list);
            return list;
        }

        private static IEnumerable<GameObject> Children(Transform t)
        {
            for (int i = 0; i < t.childCount; i++)
                yield return t.GetChild(i).gameObject;
        }

        private static void Walk(IEnumerable<GameObject> objects, string prefix, float alpha, List<Node> list)
        {
            Dictionary<string, int> seen = new Dictionary<string, int>();
            foreach (GameObject go in objects)
            {
                if (go == null)
                    continue;
                string name = go.name ?? "";
                int n;
                seen.TryGetValue(name, out n);
                seen[name] = ++n;
                if (!go.activeSelf)
                    continue;
                float a = alpha;
                CanvasGroup group = go.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                    a = group.ignoreParentGroups ? group.alpha : a * group.alpha;
                if (a <= 0f)
                    continue;
                string path = prefix + (n > 1 ? name + "#" + n : name);
                list.Add(new Node { go = go, path = path });
                Walk(Children(go.transform), path + "/", a, list);
            }
        }

        private static string Quote(string s)
        {
            return "\"" + (s ?? "").Replace("\r", "").Replace("\n", "\\n") + "\"";
        }

        private static bool Shows(Text t)
        {
            return t != null && t.enabled && !string.IsNullOrEmpty(t.text) && t.color.a > 0f;
        }

        // The first shown Text in the object's active subtree that no other line took yet.
        private static string Label(GameObject go, HashSet<Text> taken)
        {
            Text t = go.GetComponent<Text>();
            if (Shows(t) && !taken.Contains(t))
            {
                taken.Add(t);
                return t.text;
            }
            foreach (GameObject child in Children(go.transform))
            {
                if (!child.activeSelf)
                    continue;
                string label = Label(child, taken);
                if (label != null)
                    return label;
            }
            return null;
        }

        private static void TakeAllTexts(GameObject go, HashSet<Text> taken)
        {
            Text t = go.GetComponent<Text>();
            if (t != null)
                taken.Add(t);
            foreach (GameObject child in Children(go.transform))
                TakeAllTexts(child, taken);
        }

        private static void Line(StringBuilder sb, string kind, string path, string value)
        {
            if (sb.Length > 0)
                sb.Append('\n');
            sb.Append('[').Append(kind).Append("] ").Append(path);
            if (value != null)
                sb.Append(' ').Append(Quote(value));
        }

        private static bool Usable(Selectable s)
        {
            return s.IsActive() && s.IsInteractable();
        }

        public static string Render()
        {
            StringBuilder sb = new StringBuilder();
            HashSet<Text> taken = new HashSet<Text>();
            foreach (Node node in VisibleObjects())
            {
                GameObject go = node.go;
                string off;
                bool control = false;

                Button button = go.GetComponent<Button>();
                if (button != null)
                {
                    control = true;
                    Line(sb, Usable(button) ? "button" : "button disabled", node.path, Label(go, taken));
                }
                Toggle toggle = go.GetComponent<Toggle>();
                if (toggle != null)
                {
                    control = true;
                    off = Usable(toggle) ? "" : " disabled";
                    Line(sb, (toggle.isOn ? "toggle on" : "toggle off") + off, node.path, Label(go, taken));
                }
                Slider slider = go.GetComponent<Slider>();
                if (slider != null)
                {
                    control = true;
                    off = Usable(slider) ? "" : " disabled";
                    Line(sb, "slider " + slider.value.ToString("0.00", CultureInfo.InvariantCulture) + off, node.path, null);
                }
                InputField input = go.GetComponent<InputField>();
                if (input != null)
                {
                    control = true;
                    TakeAllTexts(go, taken);
                    Line(sb, Usable(input) ? "input" : "input disabled", node.path, input.shownText);
                }
                Dropdown dropdown = go.GetComponent<Dropdown>();
                if (dropdown != null)
                {
                    control = true;
                    TakeAllTexts(go, taken);
                    string option = dropdown.value >= 0 && dropdown.value < dropdown.options.Count
                        ? dropdown.options[dropdown.value].text : "";
                    Line(sb, Usable(dropdown) ? "dropdown" : "dropdown disabled", node.path, option);
                }
                Text text = go.GetComponent<Text>();
                if (Shows(text) && !taken.Contains(text))
                {
                    taken.Add(text);
                    Line(sb, "text", node.path, text.text);
                }
                TextMesh textMesh = go.GetComponent<TextMesh>();
                if (textMesh != null && !string.IsNullOrEmpty(textMesh.text))
                    Line(sb, "text", node.path, textMesh.text);
                Collider2D collider = go.GetComponent<Collider2D>();
                if ((collider != null && collider.enabled) || (!control && UIEvents.Handlers<IPointerClickHandler>(go).Count > 0))
                    Line(sb, "click", node.path, null);
            }
            return sb.Length > 0 ? sb.ToString() : "(nothing on screen)";
        }

        private static string Unquote(string s)
        {
            s = s.Trim();
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"')
                s = s.Substring(1, s.Length - 2);
            return s.Trim().Trim('/');
        }

        // A full path or a unique tail of one; returns an error text, or null when found.
        private static string Resolve(List<Node> nodes, string path, Predicate<GameObject> accept, out Node found)
        {
            found = new Node();
            path = Unquote(path);
            List<Node> matches = new List<Node>();
            foreach (Node n in nodes)
            {
                if ((n.path == path || n.path.EndsWith("/" + path, StringComparison.Ordinal)) && (accept == null || accept(n.go)))
                    matches.Add(n);
            }
            if (path.Length == 0 || matches.Count == 0)
                return "not on screen: " + path;
            List<Node> exact = matches.FindAll(n => n.path == path);
            if (exact.Count == 1)
            {
                found = exact[0];
                return null;
            }
            if (matches.Count == 1)
            {
                found = matches[0];
                return null;
            }
            List<string> paths = matches.ConvertAll(n => n.path);
            return "ambiguous: " + path + " is any of " + string.Join(", ", paths.ToArray());
        }

        private static string Click(string rest)
        {
            Node node;
            string error = Resolve(VisibleObjects(), rest, null, out node);
            if (error != null)
                return error;
            GameObject go = node.go;
            EventSystem es = EventSystem.current;
            PointerEventData data = new PointerEventData(es);

            // Pointer down: the selection moves to the clicked selectable (or to nothing).
            if (es != null)
            {
                GameObject selectObject = UIEvents.HandlerObject<ISelectHandler>(go);
                if (!ReferenceEquals(selectObject, es.currentSelectedGameObject))
                    es.SetSelectedGameObject(null, data);
                Selectable selectable = selectObject != null ? selectObject.GetComponent<Selectable>() : null;
                if (selectable != null && selectable.IsInteractable())
                    es.SetSelectedGameObject(selectObject, data);
            }

            bool handled = false, blocked = false;
            GameObject clickObject = UIEvents.HandlerObject<IPointerClickHandler>(go);
            if (clickObject != null)
            {
                Selectable selectable = clickObject.GetComponent<Selectable>();
                blocked = selectable != null && !Usable(selectable);
                handled = UIEvents.Execute<IPointerClickHandler>(clickObject, h => h.OnPointerClick(data));
            }

            Collider2D collider = go.GetComponent<Collider2D>();
            if (collider != null && collider.enabled)
            {
                go.SendMessageToComponents("OnMouseDown", null);
                go.SendMessageToComponents("OnMouseUpAsButton", null);
                return "clicked " + node.path;
            }
            if (blocked)
                return "not interactable: " + node.path;
            return handled ? "clicked " + node.path : "nothing to click at " + node.path;
        }

        private static bool Typeable(GameObject go)
        {
            return go.GetComponent<InputField>() != null || go.GetComponent<Slider>() != null
                || go.GetComponent<Dropdown>() != null;
        }

        // Splits "PATH TEXT": a quoted path, else the longest run of leading words naming a field.
        private static string ResolveField(string rest, out Node node, out string text)
        {
            List<Node> nodes = VisibleObjects();
            rest = rest.TrimStart();
            node = new Node();
            text = "";
            if (rest.StartsWith("\""))
            {
                int close = rest.IndexOf('"', 1);
                if (close > 0)
                {
                    text = rest.Substring(close + 1).Trim();
                    return Resolve(nodes, rest.Substring(0, close + 1), Typeable, out node);
                }
            }
            List<int> ends = new List<int>();
            for (int i = 0; i < rest.Length; i++)
            {
                if (rest[i] == ' ' && i > 0 && rest[i - 1] != ' ')
                    ends.Add(i);
            }
            ends.Add(rest.Length);
            string firstError = null;
            for (int k = ends.Count - 1; k >= 0; k--)
            {
                string error = Resolve(nodes, rest.Substring(0, ends[k]), Typeable, out node);
                if (error == null)
                {
                    text = ends[k] < rest.Length ? rest.Substring(ends[k] + 1) : "";
                    return null;
                }
                if (error.StartsWith("ambiguous") || firstError == null)
                    firstError = error;
            }
            return firstError ?? "not on screen: " + rest;
        }

        private static string TypeInto(string rest)
        {
            Node node;
            string text;
            string error = ResolveField(rest, out node, out text);
            if (error != null)
                return error;
            GameObject go = node.go;

            InputField input = go.GetComponent<InputField>();
            if (input != null)
            {
                if (!Usable(input))
                    return "not interactable: " + node.path;
                EventSystem es = EventSystem.current;
                if (es != null)
                    es.SetSelectedGameObject(go, new BaseEventData(es));
                input.ActivateInputField();
                input.text = text;
                // The edit ends with Return, as if typed: the key is down this frame.
                Input.PressKey(KeyCode.Return);
                input.DeactivateInputField();
                return "typed into " + node.path;
            }

            Slider slider = go.GetComponent<Slider>();
            if (slider != null)
            {
                float v;
                if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                    return "not a number: " + text;
                if (!Usable(slider))
                    return "not interactable: " + node.path;
                slider.value = v;
                return "set " + node.path;
            }

            Dropdown dropdown = go.GetComponent<Dropdown>();
            int index = dropdown.options.FindIndex(o => string.Equals(o.text, text, StringComparison.OrdinalIgnoreCase));
            if (index < 0 && !int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                return "no option " + Quote(text) + " in " + node.path;
            if (!Usable(dropdown))
                return "not interactable: " + node.path;
            dropdown.value = index;
            return "set " + node.path;
        }

        private static string PressKey(string rest)
        {
            KeyCode key;
            string name = rest.Trim();
            if (!Enum.TryParse(name, true, out key) || !Enum.IsDefined(typeof(KeyCode), key))
                return "unknown key: " + name;
            Input.PressKey(key);

            // What the event system does with the key for the selected object.
            EventSystem es = EventSystem.current;
            GameObject selected = es != null ? es.currentSelectedGameObject : null;
            if (selected != null && selected.activeInHierarchy)
            {
                bool submit = key == KeyCode.Return || key == KeyCode.KeypadEnter;
                InputField input = selected.GetComponent<InputField>();
                if (input != null && input.isFocused)
                {
                    if (submit)
                        input.DeactivateInputField();
                    else if (key == KeyCode.Escape)
                        input.CancelInput();
                }
                else if (submit)
                {
                    BaseEventData data = new BaseEventData(es);
                    UIEvents.Execute<ISubmitHandler>(selected, h => h.OnSubmit(data));
                }
            }
            PlayerLoop.Frame();
            return "pressed " + key;
        }

        private static bool ParseSeconds(string rest, out float seconds)
        {
            return float.TryParse(rest.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0f;
        }

        private static void SplitCommand(string line, out string command, out string rest)
        {
            line = line.Trim();
            int space = line.IndexOfAny(new[] { ' ', '\t' });
            command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            rest = space < 0 ? "" : line.Substring(space + 1).Trim();
        }

        public static string Execute(string line)
        {
            string command, rest;
            SplitCommand(line ?? "", out command, out rest);
            try
            {
                switch (command)
                {
                    case "":
                        return "";
                    case "screen":
                        return Render();
                    case "click":
                        return Click(rest);
                    case "type":
                        return TypeInto(rest);
                    case "key":
                        return PressKey(rest);
                    case "wait":
                        float seconds;
                        if (!ParseSeconds(rest, out seconds))
                            return "not a number of seconds: " + rest;
                        PlayerLoop.RunFor(seconds);
                        return "";
                    case "quit":
                        PlayerLoop.RequestQuit();
                        return "";
                    default:
                        return "unknown command: " + command + " (" + Usage + ")";
                }
            }
            catch (Exception e)
            {
                return "error: " + e;
            }
        }

        // The host loop: frames paced to real time, commands read on a background thread and run between frames.
        public static void Run(TextReader input, TextWriter output)
        {
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                try
                {
                    string l;
                    while ((l = input.ReadLine()) != null)
                        lines.Add(l);
                }
                catch (Exception)
                {
                }
                finally
                {
                    lines.CompleteAdding();
                }
            });
            reader.IsBackground = true;
            reader.Name = "TextScreen input";
            reader.Start();

            Stopwatch clock = Stopwatch.StartNew();
            double next = 0;
            while (!PlayerLoop.QuitRequested)
            {
                PacedFrame(clock, ref next, output);
                string line;
                while (!PlayerLoop.QuitRequested && lines.TryTake(out line))
                {
                    string command, rest;
                    SplitCommand(line, out command, out rest);
                    float seconds;
                    string result;
                    if (command == "wait" && ParseSeconds(rest, out seconds))
                    {
                        for (float t = 0f; t < seconds - 1e-4f && !PlayerLoop.QuitRequested; t += PlayerLoop.FixedDeltaTime)
                            PacedFrame(clock, ref next, output);
                        result = "";
                    }
                    else
                    {
                        result = Execute(line);
                    }
                    if (result.Length > 0)
                        output.WriteLine(result);
                    output.Flush();
                }
                if (lines.IsCompleted)
                    break;
            }
            if (!PlayerLoop.QuitRequested)
                PlayerLoop.RequestQuit();
            output.Flush();
        }

        private static void PacedFrame(Stopwatch clock, ref double next, TextWriter output)
        {
            try
            {
                PlayerLoop.Frame();
            }
            catch (Exception e)
            {
                output.WriteLine("error: " + e);
            }
            next += PlayerLoop.FixedDeltaTime;
            double now = clock.Elapsed.TotalSeconds;
            if (now - next > 1.0)
                next = now; // far behind: do not try to catch up
            else if (next > now)
                Thread.Sleep(TimeSpan.FromSeconds(next - now));
        }
    }
}
