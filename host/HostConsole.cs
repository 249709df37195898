// The host's console: runs the frames, plays the user's typed commands and prints the screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HostConsole
{
    /// <summary>
    /// Root of everything the console can reach: Find, Call and Screen only look at its active
    /// subtree.
    /// </summary>
    readonly Transform root;
    /// <summary>
    /// When true, each frame sleeps 20 ms and advances by the measured wall time. When false, each
    /// frame advances a fixed 0.05 s, so runs repeat the same way.
    /// </summary>
    readonly bool realTime;
    readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// Stopwatch seconds at the previous real-time frame. Run resets it before each command, so the
    /// time spent waiting for typed input is not counted as one huge first frame.
    /// </summary>
    double lastTick;
    /// <summary>
    /// hovered is the object that last got pointer-enter, so the next Hover can send it
    /// pointer-exit. held is the object pressed and not yet released; Release expects it to be
    /// non-null.
    /// </summary>
    GameObject hovered, held;
    /// <summary>
    /// Event data built by Press and reused for drag, up and click on the same object, so all
    /// handlers see one pointer with its latest position.
    /// </summary>
    PointerEventData press;

    public HostConsole(Transform root, bool realTime)
    {
        this.root = root;
        this.realTime = realTime;
    }

    // Runs the frames until no request is pending and a further quiet time has passed, or for the
    // given time at least.
    public void Settle(float quiet = 1f, float seconds = 0f)
    {
        // elapsed counts all time run; idle counts time since pending work was last seen, and
        // restarts at zero whenever work appears.
        float elapsed = 0f, idle = 0f;
        // Both the minimum time and the quiet period must be met, but the loop stops 120 s past
        // the minimum even if work never ends. Example, simulated: Settle(1, 0) with work pending
        // for 0.3 s runs about 6 busy frames then about 20 quiet ones.
        while (!Application.QuitRequested && (elapsed < seconds || idle < quiet) && elapsed < seconds + 120f)
        {
            float delta = 0.05f;
            // In real time, delta is the whole wall time since the last frame, at least the 20 ms
            // slept. In simulated mode the 5 ms sleep only happens while work is pending; quiet
            // frames run back to back.
            if (realTime)
            {
                Thread.Sleep(20);
                double now = clock.Elapsed.TotalSeconds;
                delta = (float)(now - lastTick);
                lastTick = now;
            }
            else if (EngineLoop.PendingWork > 0)
                Thread.Sleep(5);
            EngineLoop.Tick(delta);
            elapsed += delta;
            idle = EngineLoop.PendingWork > 0 ? 0f : idle + delta;
        }
    }

    public string Run(string line)
    {
        // The first word is the command and the trimmed remainder its argument, e.g. "type email a
        // b" gives "type" and "email a b".
        line = line.Trim();
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
        string error = null;
        // Restart the frame clock, so the first frame after a long pause at the prompt does not
        // jump ahead by that pause.
        lastTick = clock.Elapsed.TotalSeconds;
        // What a command sets going may throw: logged, as Unity does, and the app goes on.
        try
        {
            switch (command)
            {
                // An empty line or "show" prints the screen without running any frames.
                case "":
                case "show":
                    return Screen();
                case "type":
                case "pick":
                    error = Enter(command, rest);
                    break;
                case "click":
                    // ?? only calls Release when Press succeeded. Release returns null, so a
                    // successful click leaves error null.
                    error = Press(rest) ?? Release();
                    break;
                case "hold":
                    error = Press(rest);
                    break;
                case "release":
                    error = held == null ? "nothing held" : Release();
                    break;
                case "drag":
                    error = Drag(rest);
                    break;
                case "hover":
                    error = Hover(rest);
                    break;
                case "call":
                    error = Call(rest);
                    break;
                case "key":
                    KeyCode key;
                    // Key names are matched case-insensitively against KeyCode, e.g. "key escape".
                    if (!Enum.TryParse(rest, true, out key)) error = "no key " + rest;
                    else Input.PressKey(key);
                    break;
                case "link":
                    Application.RaiseDeepLink(rest);
                    break;
                case "wait":
                    // Runs at least the given seconds, then one quiet second. A badly formed
                    // number throws, is logged below, and the command falls through to the normal
                    // settle and print.
                    Settle(1f, float.Parse(rest, CultureInfo.InvariantCulture));
                    return Screen();
                case "quit":
                    // quit skips settling and printing; the caller's loop sees QuitRequested.
                    Application.Quit();
                    return "";
                default:
                    return "unknown command: " + command;
            }
        }
        catch (Exception e)
        {
            // Exceptions from Call's reflection arrive wrapped in TargetInvocationException, so
            // the inner one is logged to show the real cause.
            UnityEngine.Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
        }
        // A command that failed returns its message at once, with no frames run. A successful one
        // runs frames until quiet, then prints.
        if (error != null) return error;
        Settle();
        return Screen();
    }

    /// <summary>
    /// Depth-first, parent before children. An inactive object yields nothing, so its whole subtree
    /// is hidden.
    /// </summary>
    IEnumerable<GameObject> Visible(Transform t)
    {
        if (!t.gameObject.activeInHierarchy) yield break;
        yield return t.gameObject;
        foreach (Transform child in t)
            foreach (GameObject go in Visible(child)) yield return go;
    }

    // An object on screen by its name, or a clickable one by its label; "name#2" is the second.
    public GameObject Find(string spec)
    {
        // "Ok#2" gives spec "Ok" and n 2. Because hash must be above zero, a leading '#' stays
        // part of the name. If the suffix is not a number, TryParse leaves n at 0, so the else
        // resets it to 1 and "C#x" is looked up whole.
        int n = 1, hash = spec.LastIndexOf('#');
        if (hash > 0 && int.TryParse(spec.Substring(hash + 1), out n)) spec = spec.Substring(0, hash);
        else n = 1;
        // Matches the exact name, the name with Unity's "(Clone)" suffix for instantiated prefabs,
        // or a clickable's label. Matches are numbered in Visible's order.
        List<GameObject> found = Visible(root).Where(go => go.name == spec || go.name == spec + "(Clone)"
            || (Clickable(go) && Label(go) == spec)).ToList();
        // Null when fewer than n objects match.
        return found.Count >= n ? found[n - 1] : null;
    }

    static bool Clickable(GameObject go)
    {
        // A canvas taking drags shows as its picture.
        return (go.GetComponent<IPointerClickHandler>() != null || go.GetComponent<IPointerDownHandler>() != null) && go.GetComponent<IDragHandler>() == null;
    }

    static string Label(GameObject go)
    {
        // GetComponentInChildren checks the object itself first, then its active descendants, so
        // the first text found is the label.
        TMP_Text text = go.GetComponentInChildren<TMP_Text>();
        return text == null ? null : Plain(text.text);
    }

    static string Plain(string text)
    {
        // Strips rich-text tags such as <b> or <color=...>; null becomes "".
        return Regex.Replace(text ?? "", "<[^>]+>", "").Trim();
    }

    string Enter(string command, string rest)
    {
        // Only the first word names the object; the value keeps its inner spaces, e.g. "type note
        // deux mots" sets "deux mots".
        int space = rest.IndexOf(' ');
        string name = space < 0 ? rest : rest.Substring(0, space);
        string value = space < 0 ? "" : rest.Substring(space + 1);
        GameObject go = Find(name);
        if (go == null) return "no " + name + " on screen";
        if (command == "pick")
        {
            TMP_Dropdown dropdown = go.GetComponent<TMP_Dropdown>();
            // pick needs an option whose text equals the value exactly. An object without a
            // dropdown gives index -1 and the same error.
            int index = dropdown == null ? -1 : dropdown.options.FindIndex(o => o.text == value);
            if (index < 0) return "no option " + value + " in " + name;
            dropdown.value = index;
            return null;
        }
        TMP_InputField field = go.GetComponent<TMP_InputField>();
        Slider slider = go.GetComponent<Slider>();
        Calendar calendar = go.GetComponent<Calendar>();
        // The first matching kind wins: input field, then slider, then calendar.
        if (field != null)
        {
            // Selecting first makes the field the EventSystem's current selection, which Print
            // marks with [selected].
            field.Select();
            field.text = value;
        }
        else if (slider != null) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
        else if (calendar != null) calendar.DateTime = DateTime.Parse(value, CultureInfo.InvariantCulture);
        else return name + " takes no typing";
        return null;
    }

    // With no name the pointer moves onto empty space.
    string Hover(string name)
    {
        // An empty name is allowed and means no target; a non-empty unknown name is an error.
        GameObject go = name.Length == 0 ? null : Find(name);
        if (go == null && name.Length > 0) return "no " + name + " on screen";
        PointerEventData data = new PointerEventData(EventSystem.current) { pointerCurrentRaycast = new RaycastResult { gameObject = go } };
        // Exit goes to the previous object before enter reaches the new one. Hovering the same
        // object again sends both.
        if (hovered != null) foreach (IPointerExitHandler h in hovered.GetComponents<IPointerExitHandler>()) h.OnPointerExit(data);
        hovered = go;
        if (go != null) foreach (IPointerEnterHandler h in go.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(data);
        return null;
    }

    // The pointer goes down on an object (at the given point of its own coordinates) and stays down until Release.
    string Press(string name, Vector3 at = default(Vector3))
    {
        GameObject go = Find(name);
        if (go == null) return "no " + name + " on screen";
        // Draggable objects are accepted here even though Clickable excludes them, so that Drag
        // can press them.
        if (!Clickable(go) && go.GetComponent<IDragHandler>() == null) return name + " is not clickable";
        // A press still held is first released, with its click, so only one object is ever down.
        if (held != null) Release();
        held = go;
        // The press point is given in the object's local coordinates and turned into world space;
        // the default is the object's own origin.
        press = new PointerEventData(EventSystem.current) { pointerCurrentRaycast = new RaycastResult { gameObject = go }, position = go.transform.TransformPoint(at) };
        foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(press);
        return null;
    }

    // Up on the held object, and a click when it was pressed without a drag.
    string Release(bool click = true)
    {
        GameObject go = held;
        // held is cleared before any handler runs.
        held = null;
        foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(press);
        // Drag passes false, so dragging never also clicks.
        if (click) foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(press);
        return null;
    }

    // "drag <object> x1 y1 x2 y2": down at the first point, drag events along the line, up at the second.
    string Drag(string rest)
    {
        string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float[] xy = new float[4];
        // The last four words must all be numbers and at least one word must remain for the name.
        // All stops at the first word that fails to parse.
        if (words.Length < 5 || !words.Skip(words.Length - 4).Select((w, i) => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out xy[i])).All(ok => ok))
            return "drag <object> x1 y1 x2 y2";
        Vector3 from = new Vector3(xy[0], xy[1]), to = new Vector3(xy[2], xy[3]);
        // The name may contain spaces: "drag Carte signature 0 0 100 50" presses "Carte signature"
        // at (0,0) and ends at (100,50).
        string error = Press(string.Join(" ", words.Take(words.Length - 4)), from);
        if (error != null) return error;
        GameObject go = held;
        // Ten evenly spaced drag events. Step 1 is at 10% of the way, (10,5) in the example, and
        // step 10 lands exactly on the end point.
        for (int step = 1; step <= 10; step++)
        {
            press.position = go.transform.TransformPoint(from + (to - from) * (step / 10f));
            foreach (IDragHandler h in go.GetComponents<IDragHandler>()) h.OnDrag(press);
        }
        // Up without a click ends the drag.
        return Release(false);
    }

    string Call(string rest)
    {
        string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string[] target = words.Length > 0 ? words[0].Split('.') : new string[0];
        // The first word must have exactly one dot, e.g. "call AddAnimal.PrepareRequest".
        if (target.Length != 2) return "call <Component>.<Method> [args]";
        foreach (GameObject go in Visible(root))
            foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
            {
                // Only the first visible component whose type's short name matches is tried. If it
                // lacks the method, the search ends with an error instead of moving on to other
                // objects.
                if (script.GetType().Name != target[0]) continue;
                // Picks the first public method with that name whose parameter count equals the
                // number of argument words. Overloads with the same count are not told apart.
                MethodInfo method = script.GetType().GetMethods().FirstOrDefault(m => m.Name == target[1] && m.GetParameters().Length == words.Length - 1);
                if (method == null) return "no " + target[1] + " with " + (words.Length - 1) + " arguments";
                // Enum arguments are parsed by member name; other types go through
                // Convert.ChangeType in the invariant culture, e.g. "3" for an int or "true" for a
                // bool. No argument can contain a space.
                object[] args = method.GetParameters().Select((p, i) => p.ParameterType.IsEnum
                    ? Enum.Parse(p.ParameterType, words[i + 1])
                    : Convert.ChangeType(words[i + 1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                method.Invoke(script, args);
                return null;
            }
        return "no " + target[0] + " on screen";
    }

    // The open panel and pop-ups: texts, [input fields], <dropdowns> and (buttons).
    public string Screen()
    {
        StringBuilder screen = new StringBuilder();
        Print(root, 0, screen);
        return screen.ToString();
    }

    void Print(Transform t, int depth, StringBuilder screen)
    {
        GameObject go = t.gameObject;
        // An inactive object is skipped with all its children, and so is any object named "Label",
        // whatever it holds.
        if (!go.activeInHierarchy || go.name == "Label") return;
        // leaf means the line already shows this object's content, so its children are not
        // printed. Containers and buttons clear it so their children are walked.
        bool leaf = true;
        string line = null;
        TMP_InputField field = go.GetComponent<TMP_InputField>();
        TMP_Dropdown dropdown = go.GetComponent<TMP_Dropdown>();
        Slider slider = go.GetComponent<Slider>();
        Calendar calendar = go.GetComponent<Calendar>();
        ImageDisplayer displayer = go.GetComponent<ImageDisplayer>();
        RawImage raw = go.GetComponent<RawImage>();
        TMP_Text text = go.GetComponent<TMP_Text>();
        Text legacy = go.GetComponent<Text>();
        Button button = go.GetComponent<Button>();
        UnityEngine.Video.VideoPlayer video = go.GetComponent<UnityEngine.Video.VideoPlayer>();
        // The first matching kind decides the line, so the order of this chain matters. An input
        // field prints what its text component displays when it has one, and its raw text
        // otherwise.
        if (field != null) line = go.name + ": [" + (field.textComponent != null ? field.textComponent.text : field.text) + "]";
        else if (dropdown != null) line = go.name + ": <" + (dropdown.options.Count > 0 ? dropdown.options[dropdown.value].text : "") + "> of " + string.Join(" | ", dropdown.options.Select(o => o.text));
        else if (slider != null) line = go.name + ": " + slider.value.ToString(CultureInfo.InvariantCulture);
        else if (calendar != null) line = go.name + ": " + calendar.DateTime.ToString("yyyy-MM-dd");
        else if (video != null) { line = "[vidéo " + video.url + "]"; leaf = false; }
        else if (go.GetComponent<CustomPanel>() != null) { line = "== " + go.name.Replace("(Clone)", "") + " =="; leaf = false; }
        else if (Clickable(go))
        {
            string label = Label(go);
            // "(name) label", for example "(Valider) Valider l'inscription". The label is dropped
            // when it equals the object's name, and " [disabled]" is added for a Button that is
            // not interactable.
            line = "(" + go.name.Replace("(Clone)", "") + ")" + (label != null && label != go.name ? " " + label : "") + (button != null && !button.interactable ? " [disabled]" : "");
            leaf = false;
        }
        else if (displayer != null) line = "{" + go.name + ": " + Picture(displayer.image.mainTexture) + "}";
        else if (raw != null && raw.texture != null && raw.enabled) line = "{" + go.name + ": " + Picture(raw.texture) + "}";
        else if (text != null && text.enabled && text.color.a > 0.01f && Plain(text.text) != "") line = Plain(text.text);
        else if (legacy != null && Plain(legacy.text) != "") line = Plain(legacy.text);
        else leaf = false;
        // Marks the EventSystem's current selection, only on objects that printed a line.
        if (line != null && EventSystem.current != null && go == EventSystem.current.currentSelectedGameObject) line += " [selected]";
        // Two spaces of indent per depth. Further lines of a multi-line text get two more, e.g.
        // "a\nb" at depth 1 prints "  a" then "    b".
        if (line != null) screen.Append(' ', depth * 2).AppendLine(line.Replace("\n", "\n" + new string(' ', depth * 2 + 2)));
        if (leaf) return;
        // Children of a printed object go one level deeper. Children of an unprinted wrapper stay
        // at the same depth, so layout-only objects add no indentation.
        foreach (Transform child in t)
            Print(child, line != null ? depth + 1 : depth, screen);
    }

    static string Picture(Texture texture)
    {
        // Only the size of the texture is shown, e.g. "picture 512x256".
        return texture == null ? "no picture" : "picture " + texture.width + "x" + texture.height;
    }
}
