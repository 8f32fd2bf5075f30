using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Lean.Touch;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The start: plays Unity's part. It builds the scenes in code, runs frames and turns lines of standard
/// input into input (see README). It holds no game logic.
/// </summary>
public static class Program
{
    const float FrameTime = 1f / 60f;

    public static void Main(string[] args)
    {
        var screen = args.SkipWhile(a => a != "--screen").Skip(1).FirstOrDefault();
        if (screen != null)
        {
            var size = screen.Split('x');
            Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), true);
        }
        Scenes.Register();
        SceneManager.LoadScene(Scenes.Game);
        EngineLoop.Frame(FrameTime);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            if (words[0] == "quit") break;
            try
            {
                Run(words);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("bad command: " + line);
            }
        }
    }

    static void Run(string[] words)
    {
        switch (words[0])
        {
            case "frame":
                for (int i = words.Length > 1 ? int.Parse(words[1]) : 1; i > 0; i--)
                {
                    EngineLoop.Frame(FrameTime);
                }
                return;
            case "down":
                Touch(LeanTouch.OnFingerDown, words, OverGui());
                return;
            case "hold":
                Touch(LeanTouch.OnFingerSet, words, false);
                return;
            case "up":
                Touch(LeanTouch.OnFingerUp, words, false);
                return;
            case "click":
                var button = Active(words[1]).Where(o => o.GetComponent<Button>() != null).Skip(words.Length > 2 ? int.Parse(words[2]) - 1 : 0).FirstOrDefault();
                if (button == null)
                {
                    Console.WriteLine("no active button " + words[1]);
                    return;
                }
                LeanTouch.OnFingerDown?.Invoke(new LeanFinger { IsOverGui = true });
                button.GetComponent<Button>().onClick.Invoke();
                break;
            case "key":
                if (words[1] != "escape")
                {
                    Console.WriteLine("unknown key " + words[1]);
                    return;
                }
                Input.PressKey(KeyCode.Escape);
                break;
            case "network":
                if (words[1] != "off" && words[1] != "on")
                {
                    Console.WriteLine("unknown network " + words[1]);
                    return;
                }
                Application.internetReachability = words[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                break;
            case "app":
                if (words[1] != "pause" && words[1] != "resume")
                {
                    Console.WriteLine("unknown app " + words[1]);
                    return;
                }
                EngineLoop.ApplicationPause(words[1] == "pause");
                break;
            case "hit":
                var other = Active(words[1]).FirstOrDefault();
                if (other == null)
                {
                    Console.WriteLine("no active object " + words[1]);
                    return;
                }
                GameObject.Find("Player").SendMessage("OnCollisionEnter2D", new Collision2D(other));
                break;
            case "gizmos":
                foreach (var obj in All().Where(o => o.activeInHierarchy))
                {
                    obj.SendMessage("OnDrawGizmos");
                }
                return;
            case "show":
                Show();
                return;
            default:
                Console.WriteLine("unknown command " + words[0]);
                return;
        }
        EngineLoop.Frame(FrameTime);
    }

    static void Touch(Action<LeanFinger> handler, string[] words, bool overGui)
    {
        var position = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
        handler?.Invoke(new LeanFinger { ScreenPosition = position, IsOverGui = overGui });
        EngineLoop.Frame(FrameTime);
    }

    // The event system's part: a touch lands on the UI while a full-screen panel is up.
    static bool OverGui()
    {
        return Scenes.Panels.Any(p => p != null && p.activeInHierarchy) || GameObject.Find("HubCanvas") != null;
    }

    static IEnumerable<GameObject> All()
    {
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            foreach (var root in SceneManager.GetSceneAt(i).GetRootGameObjects())
            {
                foreach (var obj in Tree(root))
                {
                    yield return obj;
                }
            }
        }
    }

    static IEnumerable<GameObject> Tree(GameObject root)
    {
        yield return root;
        for (int i = 0; i < root.transform.childCount; i++)
        {
            foreach (var descendant in Tree(root.transform.GetChild(i).gameObject))
            {
                yield return descendant;
            }
        }
    }

    static IEnumerable<GameObject> Active(string name)
    {
        return All().Where(o => o.activeInHierarchy && (o.name == name || o.name == name + "(Clone)"));
    }

    static void Show()
    {
        var seen = new Dictionary<string, int>();
        foreach (var obj in All().Where(o => o.activeInHierarchy && o.transform is RectTransform))
        {
            var text = obj.GetComponent<Text>()?.text ?? obj.GetComponent<TextMeshProUGUI>()?.text;
            bool isButton = obj.GetComponent<Button>() != null;
            var snap = obj.GetComponent<UnityEngine.UI.Extensions.HorizontalScrollSnap>();
            if (snap != null)
            {
                Console.WriteLine("page " + (snap.CurrentPage + 1) + " of " + snap._screensContainer.childCount);
            }
            if (text == null && !isButton) continue;
            seen[obj.name] = seen.TryGetValue(obj.name, out int count) ? count + 1 : 1;
            Console.WriteLine((isButton ? "[" + obj.name + (seen[obj.name] > 1 ? " " + seen[obj.name] : "") + "]" : obj.name) + (text != null ? ": " + text : ""));
        }
        var player = GameObject.Find("Player");
        var cam = Scenes.Camera;
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "player ({0:0.##}, {1:0.##}) camera ({2:0.##}, {3:0.##}) size {4:0.##}",
            player.transform.position.x, player.transform.position.y, cam.transform.position.x, cam.transform.position.y, cam.orthographicSize));
    }
}
