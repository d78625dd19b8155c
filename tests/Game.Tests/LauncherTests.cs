using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class LauncherTests : IDisposable
{
    static readonly int Port;
    static readonly string LuaMain = File.ReadAllText(Path.Combine(TestEnv.Src, "StreamingAssets", "lua", "framework", "luaMain.lua"));
    GmcServer server;
    string persistent;

    // The client's GMC address is fixed; every WWW reaches the stand-in through this proxy.
    static LauncherTests()
    {
        // Port 0 lets the OS pick a free port; the listener is stopped at once so that GmcServer
        // can bind that port in each test.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start(); Port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
        System.Net.Http.HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + Port);
    }

    /// <summary>
    /// xUnit makes a new instance for each test and disposes it afterwards, so each test's server
    /// is stopped before the next test starts.
    /// </summary>
    public void Dispose() { server?.Stop(); }

    // version.txt, files.txt ("path|md5|size", md5 of the body) and each file; a null body is listed, not written.
    static string Folder(string dir, string version, params (string path, string body)[] files)
    {
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "version.txt"), version);
        // A null body is hashed as its path and given size 0, e.g. ("b.txt", null) is listed as
        // b.txt|Md5("b.txt")|0.
        File.WriteAllLines(Path.Combine(dir, "files.txt"), files.Select(f => f.path + "|" + CGameUtil.Md5(f.body ?? f.path) + "|" + (f.body ?? "").Length));
        foreach (var f in files.Where(f => f.body != null))
        {
            string p = Path.Combine(dir, f.path);
            Directory.CreateDirectory(Path.GetDirectoryName(p));
            File.WriteAllText(p, f.body);
        }
        return dir;
    }

    static string Release(string version, params (string, string)[] files) { return Folder(TestEnv.NewDir(), version, files); }

    // A packaged data folder (dataPath) with 17 files and luaMain.lua.
    static string Package()
    {
        string data = TestEnv.NewDir();
        // 17 text files plus luaMain.lua make the 18 entries that the progress text counts.
        var files = Enumerable.Range(1, 17).Select(i => ("f" + i + ".txt", "file " + i)).Append(("lua/framework/luaMain.lua", LuaMain));
        Folder(Path.Combine(data, "StreamingAssets"), "1.0.0.0", files.ToArray());
        return data;
    }

    CHotUpdate Launch(string release, bool reviewing = false, string dataPath = null)
    {
        persistent = TestEnv.Fresh(dataPath);
        server = new GmcServer(release, Port, reviewing);
        server.Start();
        return Player.BuildLauncher();
    }

    static string Data(string file) { return CGameUtil.DataPath + file; }
    static bool MainStarted() { return TestEnv.Logs.Contains("luaMain.start"); }

    [Fact]
    public void FirstRunUnpacksInStepsOf15ThenLoadsMain()
    {
        CHotUpdate hu = Launch(Release("1.0.0.0"), dataPath: Package());
        var shown = new List<string>();
        Assert.True(Host.RunUntil(() =>
        {
            if (hu != null && hu.progressTxt.text != "" && !shown.Contains(hu.progressTxt.text)) shown.Add(hu.progressTxt.text);
            return MainStarted();
        }));
        // Only 0/18 and 15/18 are ever shown, so files are unpacked 15 per step and the next step
        // covers the remaining 3.
        Assert.Equal(new[] { "0/18", "15/18" }, shown);
        Assert.Equal("file 17", File.ReadAllText(Data("f17.txt")));
        Assert.Contains("服务器版本： 1.0.0.0", TestEnv.Logs);
    }

    [Fact]
    public void ReviewModeSkipsVersionCheck()
    {
        // The release's luaMain would raise an error if it were downloaded, so a normal start
        // shows that the local files were kept.
        Launch(Release("1.0.0.1", ("lua/framework/luaMain.lua", "error('updated')")), reviewing: true);
        Assert.True(Host.RunUntil(MainStarted));
        Assert.Equal("1.0.0.0", File.ReadAllText(Data("version.txt")));
        Assert.DoesNotContain(TestEnv.Logs, l => l.StartsWith("本地版本号"));
    }

    [Fact]
    public void HotUpdateDownloadsChangedAndNewFilesOnly()
    {
        // f1.txt matches the packaged copy, luaMain.lua changes, lua/extra.lua is new and
        // ../outside.txt points out of the data folder.
        string release = Release("1.0.0.1", ("lua/framework/luaMain.lua", LuaMain + "\nprint('v2')"),
            ("f1.txt", "file 1"), ("lua/extra.lua", "x = 1"), ("../outside.txt", null));
        File.Delete(Path.Combine(release, "f1.txt")); // unchanged: downloading it would fail
        CHotUpdate hu = Launch(release, dataPath: Package());
        // Frames of a second: the bar never runs ahead of the files downloaded so far.
        bool ahead = false;
        Assert.True(Host.RunUntil(() =>
        {
            if (hu != null && hu.progressTxt.text.Contains('/')) ahead |= hu.progressBar.value > int.Parse(hu.progressTxt.text.Split('/')[0]);
            return MainStarted();
        }, deltaTime: 1f));
        Assert.False(ahead);
        Assert.Contains("v2", TestEnv.Logs);
        Assert.Equal("x = 1", File.ReadAllText(Data("lua/extra.lua")));
        Assert.Equal("1.0.0.1", File.ReadAllText(Data("version.txt")));
        Assert.Contains("lua/extra.lua|", File.ReadAllText(Data("files.txt")));
        Assert.Contains("invalid file path: ../outside.txt", TestEnv.Logs);
        Assert.False(File.Exists(Path.Combine(persistent, "outside.txt")));
    }

    [Fact]
    public void Over10MbAsksFirstThenDownloads()
    {
        // 11 << 20 bytes is 11 MiB, shown in the prompt as 11.0M, which is over the 10 MB limit
        // that asks first.
        CHotUpdate hu = Launch(Release("1.0.0.1", ("big.bin", new string('x', 11 << 20))));
        Assert.True(Host.RunUntil(() => hu.hotUpdateTips.activeSelf));
        Assert.Contains("11.0M", hu.updateTipsTxt.text);
        // Five frames without an answer download nothing.
        Host.RunFrames(5);
        Assert.False(File.Exists(Data("big.bin")));
        hu.hotUpdateOkBtn.onClick.Invoke();
        Assert.True(Host.RunUntil(MainStarted));
        Assert.Equal(11 << 20, new FileInfo(Data("big.bin")).Length);
    }

    [Fact]
    public void FailedDownloadRetriesFromTheFailedFile()
    {
        // b.txt is listed without a body, so its download fails after a.txt has arrived.
        string release = Release("1.0.0.1", ("a.txt", "A"), ("b.txt", null));
        CHotUpdate hu = Launch(release);
        Assert.True(Host.RunUntil(() => hu.popupPanel.activeSelf));
        // a.txt is deleted and b.txt supplied before the retry; afterwards b.txt is present and
        // a.txt still missing, so the retry starts at b.txt and does not fetch a.txt again.
        File.Delete(Data("a.txt"));
        File.WriteAllText(Path.Combine(release, "b.txt"), "B");
        hu.popupOkBtn.onClick.Invoke();
        Assert.False(hu.popupPanel.activeSelf);
        Assert.True(Host.RunUntil(MainStarted));
        Assert.Equal("B", File.ReadAllText(Data("b.txt")));
        Assert.False(File.Exists(Data("a.txt")));
    }

    [Theory]
    [InlineData("1.1.0.0", true)]
    [InlineData("0.9.9.9", false)]
    public void OtherAppVersion(string version, bool forced)
    {
        Launch(Release(version));
        // The ten extra frames let any later outcome show, so a forced version is seen never to
        // start main and an unforced one never opens a URL.
        Assert.True(Host.RunUntil(() => Application.OpenedURLs.Count > 0 || MainStarted()));
        Host.RunFrames(10);
        Assert.Equal(forced ? new[] { "http://gmc-server.example:9801/app" } : new string[0], Application.OpenedURLs);
        Assert.Equal(!forced, MainStarted());
    }

    [Fact]
    public void SettingsResetAndEnter()
    {
        // A listed file that is missing keeps the launcher waiting at the popup.
        CHotUpdate hu = Launch(Release("1.0.0.1", ("missing.txt", null)));
        SystemInfo.deviceModel = "iPad7,5"; // read in Start, on the first frame
        Assert.True(Host.RunUntil(() => hu.popupPanel.activeSelf));
        // The iPad model, set before the first frame, yields a match value of 1.
        Assert.Equal(1f, hu.canvasScaler.matchWidthOrHeight);
        string lua = Data("lua/framework/luaMain.lua");
        hu.settinsBtn.onClick.Invoke();
        Assert.True(hu.resetPanel.activeSelf);
        hu.resetCancelBtn.onClick.Invoke();
        Assert.False(hu.resetPanel.activeSelf);
        // Corrupting luaMain.lua and then confirming the reset restores the packaged text; main
        // then waits for the enter button instead of starting by itself.
        File.WriteAllText(lua, "broken(");
        hu.settinsBtn.onClick.Invoke();
        hu.resetOkBtn.onClick.Invoke();
        Assert.False(hu.resetPanel.activeSelf);
        Assert.True(Host.RunUntil(() => File.Exists(lua) && File.ReadAllText(lua) == LuaMain));
        Host.RunFrames(10);
        Assert.False(MainStarted());
        hu.enterBtn.onClick.Invoke();
        Assert.True(Host.RunUntil(MainStarted));
    }
}
