// The start's part of the engine: turns typed commands into a player's input, runs frames through the engine
// stand-in after each one, and prints what the screen shows and the exceptions that the scripts throw.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class CommandHost
{
    private const float step = 0.05f;

    /// <summary>
    /// Runs one command: set PATH VALUE, call PATH TYPE.METHOD [ARG...], click PATH, wait SECONDS or
    /// show PATH. Then about one second of frames.
    /// </summary>
    public static void run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        try
        {
            switch (words[0])
            {
                case "set":
                    set(find(words[1]), string.Join(" ", words.Skip(2)));
                    break;
                case "call":
                    call(find(words[1]), words[2], words.Skip(3).ToArray());
                    break;
                case "click":
                    click(find(words[1]));
                    break;
                case "wait":
                    frames(float.Parse(words[1], CultureInfo.InvariantCulture), true);
                    break;
                case "show":
                    show(find(words[1]), "", "");
                    break;
                default:
                    Console.WriteLine("Unknown command: " + words[0] + " (set, call, click, wait, show)");
                    break;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
        }
        frames(1, false);
    }

    /// <summary>
    /// Object names from a root separated by '/'; a number picks a child by its index.
    /// </summary>
    public static GameObject find(string path)
    {
        string[] names = path.Split('/');
        GameObject found = Engine.roots.FirstOrDefault(r => r.name == names[0]);
        foreach (string name in names.Skip(1))
        {
            int index;
            Transform[] children = found?.transform.Cast<Transform>().ToArray() ?? new Transform[0];
            found = int.TryParse(name, out index) ? children.ElementAtOrDefault(index)?.gameObject : children.FirstOrDefault(c => c.gameObject.name == name)?.gameObject;
        }
        if (found == null)
        {
            throw new ArgumentException("No object at " + path);
        }
        return found;
    }

    private static void frames(float seconds, bool realTime)
    {
        for (float time = 0; time < seconds; time += step)
        {
            Engine.RunFrame(step, false, false, null);
            if (realTime)
            {
                Thread.Sleep((int)(step * 1000));
            }
        }
    }

    private static void set(GameObject target, string value)
    {
        if (target.GetComponent<InputField>() != null)
        {
            target.GetComponent<InputField>().text = value;
        }
        else if (target.GetComponent<Slider>() != null)
        {
            target.GetComponent<Slider>().value = float.Parse(value, CultureInfo.InvariantCulture);
        }
        else
        {
            target.GetComponent<Toggle>().isOn = bool.Parse(value);
        }
    }

    /// <summary>
    /// What a button wired in the editor does: calls a public method of a component, or of the GameObject.
    /// </summary>
    private static void call(GameObject target, string typeAndMethod, string[] arguments)
    {
        string[] parts = typeAndMethod.Split('.');
        object receiver = parts[0] == "GameObject" ? target : target.GetComponents<Component>().First(c => c.GetType().Name == parts[0]);
        MethodInfo method = receiver.GetType().GetMethods().First(m => m.Name == parts[1] && m.GetParameters().Length == arguments.Length);
        object[] values = method.GetParameters().Select((p, i) => Convert.ChangeType(arguments[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        method.Invoke(receiver, values);
    }

    /// <summary>
    /// A mouse click: a button's onClick, when the button is active, enabled and interactable, or the
    /// mouse over a world object with the button down. The next frame has the button up.
    /// </summary>
    private static void click(GameObject target)
    {
        Button button = target.GetComponent<Button>();
        if (button != null && button.enabled && button.interactable && target.activeInHierarchy)
        {
            button.onClick.Invoke();
        }
        Engine.RunFrame(step, true, false, button == null ? target : null);
        Engine.RunFrame(step, false, true, null);
    }

    private static void show(GameObject target, string indent, string index)
    {
        if (!target.activeSelf)
        {
            return;
        }
        string shown = string.Join(" ", target.GetComponents<Component>().Select(describe).Where(d => d != null));
        Console.WriteLine(indent + index + target.name + (shown.Length > 0 ? "  " + shown : ""));
        Transform[] children = target.transform.Cast<Transform>().ToArray();
        for (int i = 0; i < children.Length; i++)
        {
            show(children[i].gameObject, indent + "  ", "[" + i + "] ");
        }
    }

    private static string describe(Component component)
    {
        if (component is Text text)
        {
            return "\"" + text.text + "\"" + colour(text);
        }
        if (component is Image image)
        {
            return "image=" + (image.sprite != null ? image.sprite.name : "none") + colour(image) + (image.fillAmount < 1 ? " fill=" + image.fillAmount.ToString("0.00") : "");
        }
        if (component is SpriteRenderer renderer)
        {
            return "sprite=" + (renderer.sprite != null ? renderer.sprite.name : "none");
        }
        if (component is Slider slider)
        {
            return "slider=" + slider.value + " [" + slider.minValue + ".." + slider.maxValue + "]";
        }
        if (component is Toggle toggle)
        {
            return "toggle=" + (toggle.isOn ? "on" : "off");
        }
        if (component is InputField input)
        {
            return "input=\"" + input.text + "\"";
        }
        if (component is Button button)
        {
            return "button" + (button.enabled ? "" : " disabled") + (button.interactable ? "" : " not-interactable");
        }
        return null;
    }

    private static string colour(Graphic graphic)
    {
        return graphic.color.Equals(Color.white) ? "" : " color=" + graphic.color;
    }
}
