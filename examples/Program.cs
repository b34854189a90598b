// Unity's part, plainly: puts the start object on a GameObject, runs the frame loop at 30 frames a second,
// prints the visible windows and their texts whenever they change, and takes input lines from stdin:
//   click <window>/<path>         clicks a button
//   type <window>/<path> <text>   types into an input field
// Usage: Host [seconds]   (runs until stdin closes and the time is up; no time: until killed)
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using Assets.target.app.main;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public static void Main(string[] args)
    {
        // No argument runs until killed. Invariant culture makes "2.5" parse the same on every
        // machine, and a value that is not a number throws before anything starts.
        double seconds = args.Length > 0 ? double.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : double.MaxValue;
        var input = new BlockingCollection<string>();
        // Console.ReadLine blocks, so stdin is read on its own thread and handed over through the
        // collection. IsBackground lets the process exit while a read is still pending.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                input.Add(line);
            }
        }) { IsBackground = true }.Start();

        new GameObject("Main").AddComponent<GameMain>();
        string shown = null;
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            // Queued lines are applied on the main thread before the tick, so a click takes effect
            // in the frame that follows it.
            while (input.TryTake(out var line))
            {
                Console.WriteLine("> " + line);
                act(line);
            }
            // The frame step is always 1/30 s, however long the loop really takes; the sleep below
            // only roughly matches it.
            PlayerLoop.Tick(1f / 30f);
            var screen = Screen();
            // The screen is only printed when its text differs from the last print, so an idle
            // screen prints once.
            if (screen != shown)
            {
                Console.WriteLine("---- screen at {0:0.0}s ----", clock.Elapsed.TotalSeconds);
                Console.Write(screen);
                shown = screen;
            }
            Thread.Sleep(33);
        }
    }

    // The visible windows (the active scene roots cloned from a view) and what they show.
    public static string Screen()
    {
        var text = new StringBuilder();
        // Only active roots whose names end in "(Clone)" count as windows.
        foreach (var root in GameObject.SceneRoots().Where(go => go.activeSelf && go.name.EndsWith("(Clone)")))
        {
            text.AppendLine("[" + root.name.Replace("(Clone)", string.Empty) + "]");
            describe(root.transform, string.Empty, text);
        }
        return text.ToString();
    }

    private static void describe(Transform node, string path, StringBuilder text)
    {
        foreach (Transform child in node)
        {
            // An inactive child hides its whole subtree, because the recursion below is skipped
            // too.
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            // Paths are joined with "/", the form Transform.Find expects in act.
            var childPath = path + child.gameObject.name;
            var go = child.gameObject;
            if (go.GetComponent<Text>() != null)
            {
                text.AppendLine("  " + childPath + ": " + go.GetComponent<Text>().text);
            }
            if (go.GetComponent<Button>() != null)
            {
                text.AppendLine("  " + childPath + " [button]");
            }
            if (go.GetComponent<InputField>() != null)
            {
                text.AppendLine("  " + childPath + " [input] " + go.GetComponent<InputField>().text);
            }
            if (go.GetComponent<Slider>() != null)
            {
                text.AppendLine("  " + childPath + " [slider] " + go.GetComponent<Slider>().value.ToString("0.00"));
            }
            describe(child, childPath + "/", text);
        }
    }

    private static void act(string line)
    {
        // Splitting at most three ways keeps spaces in the typed text: "type Login/Name a b" gives
        // "type", "Login/Name", "a b".
        var parts = line.Split(' ', 3);
        if (parts.Length < 2)
        {
            return;
        }
        var slash = parts[1].IndexOf('/');
        // A path without "/" finds no root. With several windows of one name, the last root wins.
        var root = slash < 0 ? null : GameObject.SceneRoots().LastOrDefault(go => go.activeSelf && go.name == parts[1].Substring(0, slash) + "(Clone)");
        var node = root?.transform.Find(parts[1].Substring(slash + 1));
        if (node == null)
        {
            Console.WriteLine("no such control: " + parts[1]);
        }
        else if (parts[0] == "click")
        {
            // A click on a node without a Button, or an unknown verb, does nothing and prints
            // nothing.
            node.gameObject.GetComponent<Button>()?.onClick.Invoke();
        }
        else if (parts[0] == "type" && parts.Length > 2 && node.gameObject.GetComponent<InputField>() is InputField input)
        {
            input.text = parts[2];
        }
    }
}
