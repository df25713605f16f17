// The host's commands: what Unity's player does for a user (DESIGN.md, "The start").
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>Runs one command line and returns what it prints.</summary>
    public static string Run(string line)
    {
        string[] w = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
        string rest(int i) { return string.Join(" ", line.Trim().Split(new[] { ' ' }, i + 1, StringSplitOptions.RemoveEmptyEntries).Skip(i)); }
        try
        {
            switch (w[0])
            {
                case "wait": Player.Run(Float(w[1])); return "";
                case "load": SceneManager.LoadScene(int.Parse(w[1])); Player.Frame(); return "";
                case "click": return Click(Find(rest(1)));
                case "set": return Set(Find(w[1]), rest(2));
                case "send": return Send(Find(w[1]), w[2], w.Length > 3 ? rest(3) : null);
                case "key": return Key(w[1].Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray(), w.Length > 2 ? Float(w[2]) : 0f);
                case "show": return rest(1) == "OnGUI" ? string.Concat(GUI.drawnTexts.Select(t => t + "\n")) : Show(Find(rest(1)));
                default: return "unknown command: " + w[0] + "\n";
            }
        }
        catch (CommandException e) { return e.Message + "\n"; }
    }

    class CommandException : Exception { public CommandException(string m) : base(m) { } }

    static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    public static GameObject Find(string name)
    {
        GameObject go = Player.Find(name, true);
        if (go == null) throw new CommandException("no object named " + name);
        return go;
    }

    static string Click(GameObject go)
    {
        if (!go.activeInHierarchy) return go.name + " is not active\n";
        GameObject top = Covering(go.transform);
        if (top != null) return go.name + " is covered by " + top.name + "\n";
        var data = new PointerEventData(EventSystem.current) { pointerPress = go, position = Input.mousePosition };
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
        Player.Frame();
        return "";
    }

    /// <summary>
    /// What takes a click on t instead, as Unity's raycaster finds it: an active raycast-target panel
    /// (a graphic stretched over its parent) drawn after t in its canvas, over t, unless a CanvasGroup
    /// over it has alpha 0 or blocksRaycasts off. The host lays out nothing else, so a panel lies over
    /// what its first parent that it does not stretch over holds.
    /// </summary>
    static GameObject Covering(Transform t)
    {
        GameObject top = null;
        bool after = false;
        foreach (Transform p in t.root.GetComponentsInChildren<Transform>())
        {
            if (p == t) after = true;
            Graphic g = p.GetComponent<Graphic>();
            if (!after || Under(p, t) || g == null || !g.enabled || !g.raycastTarget || !Stretched(p)) continue;
            if (p.GetComponentsInParent<CanvasGroup>().Any(c => c.enabled && (c.alpha == 0f || !c.blocksRaycasts))) continue;
            Transform area = p;
            while (area.parent != null && Stretched(area)) area = area.parent;
            if (Under(t, area)) top = p.gameObject;
        }
        return top;
    }

    static bool Stretched(Transform t) { return t is RectTransform r && r.anchorMin == Vector2.zero && r.anchorMax == Vector2.one; }

    static bool Under(Transform t, Transform parent)
    {
        for (; t != null; t = t.parent) if (t == parent) return true;
        return false;
    }

    static string Set(GameObject go, string value)
    {
        if (go.GetComponent<Slider>() is Slider s)
        {
            // a user's drag: pressed, moved, released
            var drag = new PointerEventData(EventSystem.current) { pointerPress = go, position = Input.mousePosition };
            ExecuteEvents.Execute(go, drag, ExecuteEvents.pointerDownHandler);
            s.value = Float(value);
            ExecuteEvents.Execute(go, drag, ExecuteEvents.pointerUpHandler);
        }
        else if (go.GetComponent<Toggle>() is Toggle t) t.isOn = bool.Parse(value);
        else if (go.GetComponent<Dropdown>() is Dropdown d) d.value = int.Parse(value);
        else if (go.GetComponent<InputField>() is InputField f) { f.ActivateInputField(); f.text = value; f.DeactivateInputField(); }
        else if (go.GetComponent<Scrollbar>() is Scrollbar b) b.value = Float(value);
        else return go.name + " has no slider, toggle, dropdown or input field\n";
        Player.Frame();
        return "";
    }

    static string Send(GameObject go, string method, string arg)
    {
        go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
        Player.Frame();
        return "";
    }

    static string Key(KeyCode[] keys, float seconds)
    {
        foreach (KeyCode key in keys) Input.SetKey(key, true);
        if (seconds > 0) Player.Run(seconds); else Player.Frame();
        foreach (KeyCode key in keys) Input.SetKey(key, false);
        Player.Frame();
        return "";
    }

    /// <summary>The texts, values and active/interactable states under an object.</summary>
    public static string Show(GameObject go)
    {
        var sb = new StringBuilder();
        Show(go.transform, 0, sb);
        return sb.ToString();
    }

    static void Show(Transform t, int depth, StringBuilder sb)
    {
        GameObject go = t.gameObject;
        sb.Append(new string(' ', depth * 2)).Append(go.name);
        if (!go.activeSelf) sb.Append(" [inactive]");
        foreach (Component c in go.GetComponents<Component>())
        {
            switch (c)
            {
                case Text x: sb.Append(" text=\"").Append(x.text).Append('"'); break;
                case TMP_Text x: sb.Append(" text=\"").Append(x.text).Append('"'); break;
                case Slider x: sb.Append(" slider=").Append(x.value.ToString(CultureInfo.InvariantCulture)); break;
                case Toggle x: sb.Append(" isOn=").Append(x.isOn); break;
                case Dropdown x: sb.Append(" dropdown=").Append(x.value).Append(x.options.Count > x.value ? " \"" + x.options[x.value].text + "\"" : ""); break;
                case InputField x: sb.Append(" input=\"").Append(x.text).Append('"'); break;
                case Scrollbar x: sb.Append(" scrollbar=").Append(x.value.ToString(CultureInfo.InvariantCulture)); break;
                case Image x when x.type == Image.Type.Filled: sb.Append(" fill=").Append(x.fillAmount.ToString("0.##", CultureInfo.InvariantCulture)); break;
                case CanvasGroup x: sb.Append(" alpha=").Append(x.alpha.ToString("0.##", CultureInfo.InvariantCulture)); if (!x.interactable) sb.Append(" [not interactable]"); break;
            }
            if (c is Selectable s && !s.interactable) sb.Append(" [not interactable]");
            if (c is Behaviour b && !b.enabled && !(c is CanvasGroup)) sb.Append(" [" + c.GetType().Name + " disabled]");
        }
        sb.Append('\n');
        foreach (Transform child in t) Show(child, depth + 1, sb);
    }
}
