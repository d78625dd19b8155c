using System;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part, as the Unity player does it: registers the scene Main, builds the launcher
/// scene, runs frames at 60 a second and prints the launcher's title and progress when they change.
/// Usage: Player [--frames N]
/// </summary>
public static class Player
{
    public static int Main(string[] args)
    {
        int frames = 600;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--frames") frames = int.Parse(args[i + 1]);
        }
        Setup(Path.GetFullPath("src"), Path.GetFullPath("player-data"));
        CHotUpdate launcher = BuildLauncher();
        string shown = null;
        for (int f = 0; f < frames; f++)
        {
            Host.RunFrame(1f / 60f);
            string screen = launcher != null ? launcher.title.text + " " + launcher.progressTxt.text : "scene Main";
            if (screen != shown)
            {
                shown = screen;
                Console.WriteLine("[frame " + f + "] " + screen);
            }
            Thread.Sleep(1000 / 60);
        }
        Host.Quit();
        return 0;
    }

    /// <summary>
    /// Points the player at its folders and registers the scene Main: one object with CMain.
    /// </summary>
    public static void Setup(string dataPath, string persistentDataPath)
    {
        Application.dataPath = dataPath;
        Application.persistentDataPath = persistentDataPath;
        Host.RegisterScene("Main", () => new GameObject("Main").AddComponent<CMain>());
    }

    /// <summary>
    /// The launcher scene: CHotUpdate with the UI objects its fields name, panels hidden; the
    /// fields are set before the object is activated, as a scene's are.
    /// </summary>
    public static CHotUpdate BuildLauncher()
    {
        GameObject root = new GameObject("HotUpdate");
        root.SetActive(false);
        CHotUpdate hu = root.AddComponent<CHotUpdate>();
        hu.canvasScaler = root.AddComponent<CanvasScaler>();
        hu.imgBg = Add<Image>(root, "imgBg");
        hu.title = Add<Text>(root, "title");
        hu.settinsBtn = Add<Button>(root, "settinsBtn");
        hu.progressBar = Add<Slider>(root, "progressBar");
        hu.progressTxt = Add<Text>(root, "progressTxt");
        hu.enterBtn = Add<Button>(root, "enterBtn");
        hu.hotUpdateTips = Panel(root, "hotUpdateTips");
        hu.updateTipsTxt = Add<Text>(hu.hotUpdateTips, "updateTipsTxt");
        hu.hotUpdateOkBtn = Add<Button>(hu.hotUpdateTips, "hotUpdateOkBtn");
        hu.resetPanel = Panel(root, "resetPanel");
        hu.resetOkBtn = Add<Button>(hu.resetPanel, "resetOkBtn");
        hu.resetCancelBtn = Add<Button>(hu.resetPanel, "resetCancelBtn");
        hu.popupPanel = Panel(root, "popupPanel");
        hu.popupOkBtn = Add<Button>(hu.popupPanel, "popupOkBtn");
        hu.nodeLoading = Panel(root, "nodeLoading");
        hu.loadingTxt = Add<Text>(hu.nodeLoading, "loadingTxt");
        hu.overlap = Panel(root, "overlap");
        root.SetActive(true);
        return hu;
    }

    static T Add<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    static GameObject Panel(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.SetActive(false);
        return go;
    }
}
