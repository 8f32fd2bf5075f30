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
            var wh = screen.Split('x');
            Screen.SetResolution(int.Parse(wh[0]), int.Parse(wh[1]), true);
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
            try { Run(words); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("bad command: " + line); }
        }
    }

    static void Run(string[] w)
    {
        switch (w[0])
        {
            case "frame":
                for (int i = w.Length > 1 ? int.Parse(w[1]) : 1; i > 0; i--) EngineLoop.Frame(FrameTime);
                return;
            case "down": Touch(LeanTouch.OnFingerDown, w, OverGui()); return;
            case "hold": Touch(LeanTouch.OnFingerSet, w, false); return;
            case "up": Touch(LeanTouch.OnFingerUp, w, false); return;
            case "click":
                var button = Active(w[1]).Where(o => o.GetComponent<Button>() != null).Skip(w.Length > 2 ? int.Parse(w[2]) - 1 : 0).FirstOrDefault();
                if (button == null) { Console.WriteLine("no active button " + w[1]); return; }
                LeanTouch.OnFingerDown?.Invoke(new LeanFinger { IsOverGui = true });
                button.GetComponent<Button>().onClick.Invoke();
                break;
            case "key":
                if (w[1] != "escape") { Console.WriteLine("unknown key " + w[1]); return; }
                Input.PressKey(KeyCode.Escape);
                break;
            case "network":
                if (w[1] != "off" && w[1] != "on") { Console.WriteLine("unknown network " + w[1]); return; }
                Application.internetReachability = w[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                break;
            case "app":
                if (w[1] != "pause" && w[1] != "resume") { Console.WriteLine("unknown app " + w[1]); return; }
                EngineLoop.ApplicationPause(w[1] == "pause");
                break;
            case "hit":
                var other = Active(w[1]).FirstOrDefault();
                if (other == null) { Console.WriteLine("no active object " + w[1]); return; }
                GameObject.Find("Player").SendMessage("OnCollisionEnter2D", new Collision2D(other));
                break;
            case "gizmos":
                foreach (var o in All().Where(o => o.activeInHierarchy)) o.SendMessage("OnDrawGizmos");
                return;
            case "show": Show(); return;
            default: Console.WriteLine("unknown command " + w[0]); return;
        }
        EngineLoop.Frame(FrameTime);
    }

    static void Touch(Action<LeanFinger> handler, string[] w, bool overGui)
    {
        var at = new Vector2(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture));
        handler?.Invoke(new LeanFinger { ScreenPosition = at, IsOverGui = overGui });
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
            foreach (var root in SceneManager.GetSceneAt(i).GetRootGameObjects())
                foreach (var o in Tree(root)) yield return o;
    }

    static IEnumerable<GameObject> Tree(GameObject o)
    {
        yield return o;
        for (int i = 0; i < o.transform.childCount; i++)
            foreach (var c in Tree(o.transform.GetChild(i).gameObject)) yield return c;
    }

    static IEnumerable<GameObject> Active(string name)
    {
        return All().Where(o => o.activeInHierarchy && (o.name == name || o.name == name + "(Clone)"));
    }

    static void Show()
    {
        var seen = new Dictionary<string, int>();
        foreach (var o in All().Where(o => o.activeInHierarchy && o.transform is RectTransform))
        {
            var text = o.GetComponent<Text>()?.text ?? o.GetComponent<TextMeshProUGUI>()?.text;
            bool isButton = o.GetComponent<Button>() != null;
            var snap = o.GetComponent<UnityEngine.UI.Extensions.HorizontalScrollSnap>();
            if (snap != null) Console.WriteLine("page " + (snap.CurrentPage + 1) + " of " + snap._screensContainer.childCount);
            if (text == null && !isButton) continue;
            seen[o.name] = seen.TryGetValue(o.name, out var n) ? n + 1 : 1;
            Console.WriteLine((isButton ? "[" + o.name + (seen[o.name] > 1 ? " " + seen[o.name] : "") + "]" : o.name) + (text != null ? ": " + text : ""));
        }
        var player = GameObject.Find("Player");
        var cam = Scenes.Camera;
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "player ({0:0.##}, {1:0.##}) camera ({2:0.##}, {3:0.##}) size {4:0.##}",
            player.transform.position.x, player.transform.position.y, cam.transform.position.x, cam.transform.position.y, cam.orthographicSize));
    }
}
