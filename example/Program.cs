// The start: it does the host's part for the game's scripts. It opens the loading scene, runs the
// engine stand-in's frames in real time at about 30 a second, prints the screen as text whenever it
// changes and each sound as it plays, and takes typed lines as clicks and Inspector switches.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        Scenes.Register();
        Engine.Audio = line => Console.WriteLine("♪ " + line);
        Engine.LoadScene(0);
        ConcurrentQueue<string> typed = new ConcurrentQueue<string>();
        bool open = true;
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                typed.Enqueue(line.Trim());
            }
            open = false;
        }) { IsBackground = true }.Start();
        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        string shown = null;
        while (open || !typed.IsEmpty)
        {
            while (typed.TryDequeue(out string line))
            {
                Type(line);
            }
            double now = clock.Elapsed.TotalSeconds;
            Engine.Step((float)(now - last));
            last = now;
            string screen = Render();
            if (screen != shown)
            {
                Console.WriteLine(shown = screen);
            }
            Thread.Sleep(33);
        }
    }

    /// <summary>
    /// A typed line: "start" sets GameController.start, "pass" flips GameController.pass, and the
    /// name of an active Button clicks it.
    /// </summary>
    public static void Type(string line)
    {
        List<GameObject> active = Active(Engine.Roots.Select(r => r.transform), 0).Select(a => a.Object).ToList();
        GameController controller = active.Select(g => g.GetComponent<GameController>()).FirstOrDefault(c => c != null);
        Button button = active.Where(g => g.name == line).Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b != null);
        if (controller != null && line == "start")
        {
            controller.start = true;
        }
        else if (controller != null && line == "pass")
        {
            controller.pass = !controller.pass;
        }
        else if (button != null)
        {
            button.onClick.Invoke();
        }
        else
        {
            Console.WriteLine("No active button is named \"" + line + "\"");
        }
    }

    /// <summary>
    /// The active objects in hierarchy order, indented by depth: a Button's name in brackets, and
    /// a Text's content after its object's name.
    /// </summary>
    public static string Render()
    {
        StringBuilder screen = new StringBuilder("----\n");
        foreach ((GameObject gameObject, int depth) in Active(Engine.Roots.Select(r => r.transform), 0))
        {
            Text text = gameObject.GetComponent<Text>();
            screen.Append(' ', depth * 2).Append(gameObject.GetComponent<Button>() != null ? "[" + gameObject.name + "]" : gameObject.name);
            screen.AppendLine(text != null ? ": " + text.text : string.Empty);
        }
        return screen.ToString();
    }

    private static IEnumerable<(GameObject Object, int Depth)> Active(IEnumerable<Transform> level, int depth)
    {
        foreach (Transform transform in level.Where(t => t.gameObject.activeSelf))
        {
            yield return (transform.gameObject, depth);
            foreach ((GameObject, int) child in Active(Enumerable.Range(0, transform.childCount).Select(transform.GetChild), depth + 1))
            {
                yield return child;
            }
        }
    }
}
