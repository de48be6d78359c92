using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start: registers the scene builders, loads the boot scene and runs the frames, taking one
/// command a line from the arguments or standard input: "wait N" (seconds), "press Class.Method
/// [args]" (what a tap on that button does), "key Escape" (the back key), "show" (texts on screen and the player's figures),
/// "quit" (the game saves).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Start();
        IEnumerable<string> lines = args.Length > 0 ? args : ReadLines();
        foreach (string line in lines)
        {
            if (!Run(line, Console.Out))
                return 0;
        }
        Run("quit", Console.Out);
        return 0;
    }

    static IEnumerable<string> ReadLines()
    {
        string line;
        while ((line = Console.ReadLine()) != null)
            yield return line;
    }

    public static void Start()
    {
        Scenes.Register();
        EngineHost.LoadScene(Scenes.Boot);
        EngineHost.Step();
    }

    /// <summary>Runs one command; false after quit.</summary>
    public static bool Run(string line, System.IO.TextWriter output)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        try
        {
            switch (words[0])
            {
                case "wait":
                    EngineHost.RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "press":
                    output.WriteLine(Press(words[1], words.Skip(2).ToArray()));
                    EngineHost.Step();
                    break;
                case "key":
                    EngineHost.ReleaseKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                    break;
                case "show":
                    output.WriteLine(Show());
                    break;
                case "quit":
                    EngineHost.Quit();
                    return false;
                default:
                    output.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            output.WriteLine("error: " + (e.InnerException ?? e).Message);
        }
        return true;
    }

    /// <summary>Calls a public method of the first live scene object with that component (or that name).</summary>
    public static string Press(string target, string[] args)
    {
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
        // By the component's class, or by the object's name ("SpecialShot.OnPointerDown").
        Component component = EngineHost.Objects
            .OrderByDescending(o => o.activeInHierarchy)
            .SelectMany(o => o.GetComponents<Component>())
            .OrderByDescending(c => c.GetType().Name == typeName)
            .FirstOrDefault(c => c.GetType().Name == typeName || c.gameObject.name == typeName && c.GetType().GetMethod(methodName) != null);
        if (component == null)
            return "no " + typeName + " in the scene";
        MethodInfo method = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Count(p => p.ParameterType != typeof(PointerEventData)) == args.Length);
        if (method == null)
            return "no " + methodName + " with " + args.Length + " arguments on " + typeName;
        // A pointer handler (a tap on a button that reads the touch) gets a blank touch.
        var words = new Queue<string>(args);
        object[] values = method.GetParameters()
            .Select(p => p.ParameterType == typeof(PointerEventData) ? new PointerEventData(null)
                : p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, words.Dequeue())
                : Convert.ChangeType(words.Dequeue(), p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        method.Invoke(method.IsStatic ? null : component, values);
        return "pressed " + target;
    }

    /// <summary>The active texts on screen, then the player's figures.</summary>
    public static string Show()
    {
        var lines = new List<string> { "scene: " + EngineHost.ActiveScene };
        foreach (Text text in EngineHost.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Text>()))
        {
            if (text.enabled && !string.IsNullOrEmpty(text.text))
                lines.Add("text " + text.gameObject.name + ": " + text.text);
        }
        if (PlayerInfo.OnParamChanged != null)
        {
            lines.Add("player: " + string.Join(", ", Enum.GetValues(typeof(PlayerInfo.Param)).Cast<PlayerInfo.Param>()
                .Select(p => p + " " + PlayerInfo.Get(p))));
        }
        if (StaticData.CardsCollection != null)
        {
            lines.Add("level: " + StaticData.PlayerLevel.Value);
            lines.Add("cards: " + string.Join(", ", StaticData.CardsCollection.Select((c, i) => new { c, i })
                .Where(x => x.c.Bought).Select(x => x.i + " L" + x.c.Level + " x" + x.c.Count)));
            lines.Add("equipped: " + string.Join(", ", StaticData.EquipedCards));
            lines.Add("chests: " + string.Join(", ", StaticData.CurrentChests));
        }
        return string.Join(Environment.NewLine, lines);
    }
}
