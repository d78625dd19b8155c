/*
 * Loads the Main scene over Lua sources copied into CGameUtil.DataPath. It checks that luaMain
 * gets start, per-frame update and quit calls and that logged errors reach Crasheye's log. It also
 * checks that C# can call Lua functions and hand async asset bundle requests to Lua callbacks.
 */
using System.IO;
using System.Linq;
using LuaInterface;
using UnityEngine;
using Xunit;

public class MainTests
{
    static void Unpacked()
    {
        TestEnv.Fresh();
        TestEnv.CopyDir(Path.Combine(TestEnv.Src, "StreamingAssets", "lua"), CGameUtil.DataPath + "lua");
    }

    [Theory]
    [InlineData(1080, 1920, 720, 1280)]
    [InlineData(1440, 2560, 960, 1706)]
    public void MainStartsLuaTicksSetsResolutionAndQuits(int w, int h, int setW, int setH)
    {
        Unpacked();
        Screen.width = w; Screen.height = h;
        // Cleared so that the later check can match only this test's own error.
        lock (Crasheye.Logs) Crasheye.Logs.Clear();
        Host.LoadScene("Main");
        Assert.Contains("luaMain.start", TestEnv.Logs);
        Host.RunFrames(3);
        Assert.Equal(3, TestEnv.Logs.Count(l => l == "luaMain.update"));
        // Both rows set two thirds of the screen size, with 2560 × 2/3 = 1706.67 cut to 1706.
        Assert.Equal((setW, setH), (Screen.width, Screen.height));
        Debug.LogError("boom");
        Assert.Contains("Error: boom", Crasheye.Logs);
        Host.Quit();
        Assert.Contains("luaMain.onApplicationQuit", TestEnv.Logs);
    }

    [Fact]
    public void MissingLuaMainIsLogged()
    {
        Unpacked();
        File.WriteAllText(CGameUtil.DataPath + "lua/framework/luaMain.lua", "print('no table')");
        Host.LoadScene("Main");
        Assert.Contains("no table", TestEnv.Logs);
        Assert.Contains("luaMainTable is nil", TestEnv.Logs);
    }

    [Fact]
    public void CSharpCallsLua()
    {
        LuaState lua = TestEnv.StartLua();
        lua.DoString("Panel = {} function Panel.f(a, b) return a .. b end");
        // Panel(Clone) reaches the Lua table Panel, so the (Clone) suffix is ignored; a missing
        // function gives null.
        Assert.Equal(new object[] { "xy" }, CGameUtil.CallMethod("Panel(Clone)", "f", "x", "y"));
        Assert.Null(CGameUtil.CallMethod("Panel", "g"));
        CLuaManager.Inst.PlaySound("click", true);
        Assert.Contains("audioManager.playSound\tclick\ttrue", TestEnv.Logs);
    }

    [Fact]
    public void LoadResByAsyncGivesLuaTheRequest()
    {
        Unpacked();
        Host.LoadScene("Main");
        LuaState lua = CLuaManager.Inst.GetLuaState;
        string path = Path.Combine(TestEnv.NewDir(), "ui.ab");
        File.WriteAllText(path, "");
        lua.DoString("T = {} function T.onLoad(a, b) got = {a, b} end function plain(r) got2 = r end");
        // With a table, the callback gets (table, request); without one, it gets only the request.
        CGameUtil.StartLoadResByAsync(path, lua.GetFunction("T.onLoad"), lua.GetTable("T"));
        CGameUtil.StartLoadResByAsync(path, lua.GetFunction("plain"));
        Assert.True(Host.RunUntil(() => lua["got"] != null && lua["got2"] != null, 2));
        LuaTable got = (LuaTable)lua["got"];
        Assert.Equal(lua.GetTable("T"), got[1]);
        var req = Assert.IsType<AssetBundleCreateRequest>(got[2]);
        // The bundle is named after its file, ui.ab.
        Assert.Equal("ui.ab", req.assetBundle.name);
        Assert.IsType<AssetBundleCreateRequest>(lua["got2"]);
    }
}
