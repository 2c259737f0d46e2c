/*
 * Runs the example from the console. Main builds the level, starts PiperMain, advances one frame,
 * joins the pipes and places the player. It then feeds stdin lines to Commands.Run until input
 * ends or Run returns false. Run parses one line and changes the camera, the player, the input
 * state or the props. Most commands then advance one frame so the change takes effect.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UIElements;

public static class Program
{
    public static void Main()
    {
        Level.Build();
        new GameObject("PiperMain").AddComponent<PiperMain>();
        // A frame passes before Level.Connect, which reads PiperMain.p.game.world.
        Commands.Frames(1);
        Level.Connect();
        // The starting position goes through Run like a typed line, so it also gets its frame.
        Commands.Run("move 0 0 -8", Console.Out);
        Console.WriteLine("PipeGame example: one command a line; 'help' lists them.");
        string line;
        // ReadLine gives null at end of input, which ends the loop just as quit does.
        while ((line = Console.ReadLine()) != null && Commands.Run(line, Console.Out))
        {
        }
    }
}

// The host's input: each command sets the player or the devices, then frames run (1/60 s each).
public static class Commands
{
    public const float FrameTime = 1f / 60f;

    private const string help =
        "look <yaw> <pitch>      turn the camera (degrees)\n" +
        "aim <x> <y> <z>         turn the camera toward a point\n" +
        "move <x> <y> <z>        place the player (feet)\n" +
        "goto <prop id>          stand 2.5 m in front of the nearest such prop (its +z side) and aim at it\n" +
        "pipe <from id> <to id>  join the nearest such props with a pipe (a free output to a free input taking its fluid)\n" +
        "press <key>             press and release (1..9, LeftShift, mouse0/mouse1/mouse2)\n" +
        "hold <key>, release <key>\n" +
        "scroll <dy>             turn the mouse wheel\n" +
        "wait <seconds>          let time pass\n" +
        "screen                  print the HUD\n" +
        "help, quit";

    /// <summary>
    /// Both are looked up on each use, so they follow whatever player object and main camera exist
    /// at that moment.
    /// </summary>
    private static Transform player => PiperMain.p.game.playerObject.transform;
    private static Transform eye => Camera.main.transform;

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Frame(FrameTime);
    }

    // False once the host should stop.
    public static bool Run(string line, TextWriter output)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        string verb = words[0].ToLowerInvariant();
        // Parses word i with the invariant culture, so "0.5" works whatever the locale. A bad
        // number or a missing word throws and is caught below.
        float number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        try
        {
            switch (verb)
            {
                case "look":
                    // Euler takes (pitch, yaw, roll), so the second word goes first. For example,
                    // "look 90 -10" faces +x and tilts up 10 degrees.
                    eye.rotation = Quaternion.Euler(number(2), number(1), 0);
                    break;
                case "aim":
                    eye.LookAt(new Vector3(number(1), number(2), number(3)));
                    break;
                case "move":
                    player.position = new Vector3(number(1), number(2), number(3));
                    break;
                case "goto":
                    PropBehaviour target = Level.Nearest(words[1], player.position);
                    if (target == null)
                    {
                        output.WriteLine("no prop " + words[1]);
                        return true;
                    }
                    BoxCollider box = target.GetComponentInChildren<BoxCollider>();
                    Vector3 aimPoint = box != null ? box.transform.TransformPoint(box.center) : target.transform.position + Vector3.up * 0.5f;
                    // The player stands 2.5 m from the aim point along the target's forward, at
                    // floor height, and looks back at the collider centre. Without a BoxCollider,
                    // the aim point is half a metre above the prop's origin.
                    player.position = new Vector3(aimPoint.x, 0, aimPoint.z) + target.transform.forward * 2.5f;
                    eye.LookAt(aimPoint);
                    output.WriteLine($"at {player.position}, aiming at {target.PropPrototypeId} {aimPoint}");
                    break;
                case "pipe":
                    PropBehaviour from = Level.Nearest(words[1], player.position), to = Level.Nearest(words[2], player.position);
                    output.WriteLine(from == null || to == null ? "no such prop" : Level.Connect(from, to) ? "connected" : "no free points that match");
                    break;
                case "press":
                    // The key is down for one frame and then released, before Run's closing frame.
                    Input.StandInSetKey(key(words[1]), true);
                    Frames(1);
                    Input.StandInSetKey(key(words[1]), false);
                    break;
                case "hold":
                case "release":
                    Input.StandInSetKey(key(words[1]), verb == "hold");
                    break;
                case "scroll":
                    Input.StandInSetScroll(new Vector2(0, number(1)));
                    break;
                case "wait":
                    // Seconds become whole frames: 0.5 / (1/60) = 30. It returns early, so no
                    // extra frame follows.
                    Frames((int)Math.Round(number(1) / FrameTime));
                    return true;
                case "screen":
                    // Dumps the text of the first GameHud's UI tree and skips the closing frame,
                    // so printing changes nothing.
                    output.Write(UnityEngine.Object.FindObjectOfType<GameHud>().GetComponent<UIDocument>().rootVisualElement.DumpText());
                    return true;
                case "help":
                    output.WriteLine(help);
                    return true;
                case "quit":
                    return false;
                default:
                    output.WriteLine($"unknown command '{words[0]}' (try help)");
                    return true;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            // Only parse, missing-word and enum-name errors are caught. The line counts as
            // handled, and no frame passes.
            output.WriteLine($"bad command '{line}' (try help)");
            return true;
        }
        // Every command that reaches this point, including hold, release and scroll, gets one
        // frame to act.
        Frames(1);
        return true;
    }

    private static KeyCode key(string name)
    {
        // A single digit maps to a number-row key, e.g. "3" to Alpha3. Anything else is parsed as
        // a KeyCode name ignoring case, so "mouse0" works. An unknown name throws
        // ArgumentException, which Run catches.
        return name.Length == 1 && char.IsDigit(name[0]) ? KeyCode.Alpha0 + (name[0] - '0') : Enum.Parse<KeyCode>(name, true);
    }
}
