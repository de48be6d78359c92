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
/// [args] [x y]" (what a tap on that button does, a touch at x y), "click NAME" (a tap on that Button), "key Escape"
/// (the back key), "pause" and "resume" (the game to the background and back), "show" (texts on screen and the
/// player's figures), "quit" (the game saves). "time-service PORT" as the only arguments serves the time service stand-in.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length == 2 && args[0] == "time-service")
        {
            // The time service stand-in alone, until the process is stopped.
            TimeServiceStub.Start(int.Parse(args[1]));
            Console.WriteLine("time service on http://127.0.0.1:" + args[1] + "/");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
        string rate = Environment.GetEnvironmentVariable("GAME_FRAME_RATE");
        if (rate != null)
            EngineHost.FrameTime = 1f / float.Parse(rate, CultureInfo.InvariantCulture);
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
                case "click":
                    output.WriteLine(Click(words[1]));
                    EngineHost.Step();
                    break;
                case "pause":
                case "resume":
                    EngineHost.Pause(words[0] == "pause");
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

    static Vector2 lastTouch;

    /// <summary>
    /// Calls a public method of the first live scene object with that component (or that name). A pointer handler
    /// gets a touch: at the screen position x y when two numbers follow its other arguments (its delta the move
    /// from the previous touch), else a blank one.
    /// </summary>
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
        MethodInfo method = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(m => m.Name == methodName)
            .FirstOrDefault(m => Touched(m, args.Length) || m.GetParameters().Count(p => p.ParameterType != typeof(PointerEventData)) == args.Length);
        if (method == null)
            return "no " + methodName + " with " + args.Length + " arguments on " + typeName;
        var touch = new PointerEventData(null);
        if (Touched(method, args.Length))
        {
            touch.position = new Vector2(float.Parse(args[args.Length - 2], CultureInfo.InvariantCulture), float.Parse(args[args.Length - 1], CultureInfo.InvariantCulture));
            touch.delta = touch.position - lastTouch;
            lastTouch = touch.position;
        }
        var words = new Queue<string>(args);
        object[] values = method.GetParameters()
            .Select(p => p.ParameterType == typeof(PointerEventData) ? touch
                : p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, words.Dequeue())
                : Convert.ChangeType(words.Dequeue(), p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        method.Invoke(component, values);
        return "pressed " + target;
    }

    /// <summary>A pointer handler given its other arguments and a screen position.</summary>
    static bool Touched(MethodInfo method, int args)
    {
        ParameterInfo[] parameters = method.GetParameters();
        return parameters.Any(p => p.ParameterType == typeof(PointerEventData)) && parameters.Length + 1 == args;
    }

    /// <summary>A tap on the active Button of that object's name: its onClick, when it is interactable.</summary>
    public static string Click(string name)
    {
        Button button = EngineHost.Objects.Where(o => o.activeInHierarchy && o.name == name)
            .Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null && b.enabled);
        if (button == null)
            return "no active button " + name;
        if (!button.interactable)
            return name + " is not interactable";
        button.onClick.Invoke();
        return "clicked " + name;
    }

    /// <summary>The active texts on screen, then the player's figures.</summary>
    public static string Show()
    {
        var lines = new List<string> { "scene: " + EngineHost.ActiveScene };
        foreach (Text text in EngineHost.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Text>()))
        {
            if (text.enabled && !string.IsNullOrEmpty(text.text))
                lines.Add("text " + (text.transform.parent != null ? text.transform.parent.name + "/" : "") + text.gameObject.name + ": " + text.text);
        }
        if (WorldController.PlayerMachine != null)
        {
            Vector3 at = WorldController.PlayerMachine.transform.position;
            AutoTargetController aim = EngineHost.Objects.Select(o => o.GetComponent<AutoTargetController>()).FirstOrDefault(a => a != null);
            MapActiveObject target = aim != null ? aim.PlayerCurrentTarget : null;
            // a building's part goes by its building's name, as the target panel names it
            string name = target == null ? "none" : target is BuildingPart part && part.BaseBuilding != null ? part.BaseBuilding.Name : target.Name;
            lines.Add(string.Format(CultureInfo.InvariantCulture, "tank: at ({0:0.0}, {1:0.0}, {2:0.0}), health {3:0}/{4:0}, target {5}",
                at.x, at.y, at.z, WorldController.PlayerMachine.GetHealth(), WorldController.PlayerMachine.MaxHealth, name));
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
