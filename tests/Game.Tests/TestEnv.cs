using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using LuaInterface;
using UnityEngine;

/// <summary>
/// Shared set-up: a fresh engine with the player's folders and scenes, and the Lua layer started
/// as CMain starts it.
/// </summary>
public static class TestEnv
{
    public static readonly string Root = FindRoot();
    public static string Src { get { return Path.Combine(Root, "src"); } }

    static string FindRoot([CallerFilePath] string file = "")
    {
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
    }

    /// <summary>Every Debug.Log* message (Lua's print included) since the last Fresh.</summary>
    public static List<string> Logs = new List<string>();

    /// <summary>A fresh engine, the player's Setup with dataPath (src/ by default) and an empty persistent folder.</summary>
    public static string Fresh(string dataPath = null)
    {
        Host.Reset();
        List<string> logs = Logs = new List<string>();
        Application.logMessageReceived += (message, stackTrace, type) => { lock (logs) logs.Add(message); };
        string tmp = NewDir();
        Player.Setup(dataPath ?? Src, tmp);
        return tmp;
    }

    public static string NewDir()
    {
        string d = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(d);
        return d;
    }

    /// <summary>The packaged scripts unpacked into the data folder, then CLuaManager.InitStart as CMain calls it.</summary>
    public static LuaState StartLua()
    {
        Fresh();
        CopyDir(Path.Combine(Src, "StreamingAssets", "lua"), CGameUtil.DataPath + "lua");
        CLuaManager.Inst.InitStart();
        return CLuaManager.Inst.GetLuaState;
    }

    public static void CopyDir(string from, string to)
    {
        foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string dest = Path.Combine(to, Path.GetRelativePath(from, f));
            Directory.CreateDirectory(Path.GetDirectoryName(dest));
            File.Copy(f, dest, true);
        }
    }
}
