/*
 * Tests the platform helpers and SDK bridges as the game and Lua see them. The path and metadata
 * tests switch Application's platform and reachability fields and check CGameUtil against them and
 * against the packaged files list. Other tests call the bridges from Lua and compare the recorded
 * native calls and callbacks. Throws runs a Lua chunk that must fail and returns its error text,
 * so argument checks can be matched by fragment.
 */
using System;
using System.IO;
using LitJson;
using LuaInterface;
using UnityEngine;
using Xunit;
using Android = com.orange.shdgr.JalnetoSDK;

public class SdkTests
{
    static string Throws(LuaState lua, string code) { return Assert.Throws<LuaException>(() => lua.DoString(code)).Message; }

    [Fact]
    public void GameUtilPathsMatchPackagedFiles()
    {
        TestEnv.Fresh();
        Assert.Equal(Application.persistentDataPath + "/xinshuihu/", CGameUtil.DataPath);
        Assert.Equal(CGameUtil.DataPath + "lua", CGameUtil.LuaPath);
        string res = CGameUtil.AppContentPath();
        Assert.Equal(Application.dataPath + "/StreamingAssets/", res);
        Assert.Equal("1.0.0.0", CGameUtil.GetFileText(res + "version.txt"));
        // files.txt holds name|md5|length, and that entry is checked against the hash and size
        // computed from the file itself.
        string[] f = File.ReadAllText(res + "files.txt").Trim().Split('|');
        Assert.Equal(f[1], CGameUtil.Md5file(res + f[0]));
        Assert.Equal(long.Parse(f[2]), CGameUtil.LenOfFile(res + f[0]));
    }

    [Fact]
    public void GameUtilPlatformsMetadataAndReachability()
    {
        TestEnv.Fresh();
        string dp = Application.dataPath, data = CGameUtil.DataPath;
        Application.platform = RuntimePlatform.Android;
        Assert.Equal("jar:file://" + dp + "!/assets/", CGameUtil.AppContentPath());
        // DataPath does not follow the platform switch, unlike AppContentPath.
        Assert.Equal(data, CGameUtil.DataPath);
        Application.platform = RuntimePlatform.IPhonePlayer;
        Assert.Equal(dp + "/Raw/", CGameUtil.AppContentPath());
        // version is read from version.txt in the data folder, so it fails until that file exists;
        // the other keys answer without any file.
        Assert.ThrowsAny<IOException>(() => CGameUtil.getStringFromMetaData("version"));
        Directory.CreateDirectory(data);
        File.WriteAllText(data + "version.txt", "1.2.3.4");
        Assert.Equal("1.2.3.4", CGameUtil.getStringFromMetaData("version"));
        Assert.Equal("selnolin", CGameUtil.getStringFromMetaData("channelID"));
        Assert.Equal("9801", CGameUtil.getStringFromMetaData("GMCPort"));
        // An unknown key gives an empty string rather than an error.
        Assert.Equal("", CGameUtil.getStringFromMetaData("nosuch"));
        // Only the local-area case counts as wifi; carrier data means a network is available
        // without wifi.
        foreach (var (r, wifi, net) in new[] { (NetworkReachability.NotReachable, false, false), (NetworkReachability.ReachableViaCarrierDataNetwork, false, true), (NetworkReachability.ReachableViaLocalAreaNetwork, true, true) })
        {
            Application.internetReachability = r;
            Assert.Equal((wifi, net), (CGameUtil.IsWifi, CGameUtil.NetAvailable));
        }
    }

    [Fact]
    public void GameUtilHashesAndLocalTextures()
    {
        TestEnv.Fresh();
        Application.dataPath = TestEnv.NewDir();
        // Both MD5 helpers are expected to give the same lowercase hex digest for the same text.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CGameUtil.Md5("abc"));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CGameUtil.HashToMD5Hex("abc"));
        File.WriteAllBytes(Application.dataPath + "/bg.png", new byte[] { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 1, 44, 0, 0, 0, 90 });
        // The sprite takes the image size read from the file and covers the whole texture.
        Sprite sp = CGameUtil.LoadLocalTexture("/bg.png");
        Assert.Equal((300, 90), (sp.texture.width, sp.texture.height));
        Assert.Equal(new Rect(0, 0, 300, 90), sp.rect);
        // A missing file yields null and a log line instead of throwing, unlike Md5file below.
        Assert.Null(CGameUtil.LoadLocalTexture("/none.png"));
        Assert.Contains("load native image error : /none.png", TestEnv.Logs);
        Assert.StartsWith("md5file() fail, error:", Assert.Throws<Exception>(() => CGameUtil.Md5file(Application.dataPath + "/none")).Message);
    }

    [Fact]
    public void ChannelSdkAnswersReachLua()
    {
        LuaState lua = TestEnv.StartLua();
        Android.Calls.Clear();
        // Init is called twice with the same callback, yet only one bridge object must exist
        // afterwards, as checked below.
        lua.DoString(@"sdk = {}
function sdk.cb(t, name, info) t[#t + 1] = name .. (info or '') end
JalnetoSDK.Init(sdk.cb, sdk) JalnetoSDK.Init(sdk.cb, sdk)
JalnetoSDK.initSDK() JalnetoSDK.Login()
local o = OrederInfo.New() o.cpOrderId = 'c1' o.productId = 'p1'
JalnetoSDK.pay(o)");
        // Native answers come back through SendMessage on the bridge's GameObject, and the payload
        // is appended to the callback name in the record.
        GameObject.Find("jalnetoSDK").SendMessage("loginSuccess", "u7");
        lua.DoString("r = table.concat(sdk, ',')");
        // The first two answers arrive without any SendMessage from the test, the login one as a
        // failure, ahead of the sent loginSuccess.
        Assert.Equal("initSDKSuccess,onLoginFailed,loginSuccessu7", lua["r"]);
        Assert.Single(Host.AllObjects(), g => g.name == "jalnetoSDK");
        // pay gets the order as JSON, with unset fields as null.
        Assert.Equal(new[] { "initSDK()", "login()", "pay({\"cpOrderId\":\"c1\",\"productId\":\"p1\",\"roleLevel\":null,\"customize\":null})" }, Android.Calls);
    }

    [Fact]
    public void PlayerInfoFormsAndWrongArguments()
    {
        LuaState lua = TestEnv.StartLua();
        Android.Calls.Clear();
        lua.DoString(@"p = PlayerInfo.New() p.roleId = '1' p.roleName = 'A b&c' p.vipLevel = '3'
json = p:getStr() cs = p:csStr() JalnetoSDK.enterGame(p) JalnetoSDK.openCustomerService(p)");
        string cs = (string)lua["cs"], json = (string)lua["json"];
        // csStr is a query string with every field in a fixed order, unset fields empty, and
        // values percent-escaped (space to %20, & to %26).
        Assert.Equal("roleId=1&roleName=A%20b%26c&roleLevel=&serverCode=&serverName=&vipLevel=3", cs);
        JsonData j = JsonMapper.ToObject(json);
        Assert.Equal(("1", "A b&c", "3"), ((string)j["roleId"], (string)j["roleName"], (string)j["vipLevel"]));
        // enterGame receives the JSON form and openCustomerService the query form.
        Assert.Equal(new[] { "enterGame(" + json + ")", "openCustomerService(" + cs + ")" }, Android.Calls);
        Assert.Contains("invalid arguments to ctor method: PlayerInfo.New", Throws(lua, "PlayerInfo.New(1)"));
        Assert.Contains("invalid arguments to ctor method: OrederInfo.New", Throws(lua, "OrederInfo.New('x')"));
        // Calling getStr with a dot passes no self, so the argument check fails.
        Assert.Contains("arguments", Throws(lua, "p.getStr()"));
        Assert.Contains("OrederInfo", Throws(lua, "JalnetoSDK.pay(p)"));
        Assert.Contains("bad argument #1", Throws(lua, "JalnetoSDK.Init(1, {})"));
        Assert.Contains("arguments", Throws(lua, "JalnetoSDK.Login(1)"));
    }

    [Fact]
    public void ReYunInitOnceAndEventsReachAnalytics()
    {
        TestEnv.Fresh();
        var calls = TrackingIO.Instance.Calls;
        calls.Clear();
        CReYunSDK.Init();
        Host.RunFrame();
        Host.RegisterScene("Next", () => { });
        Host.LoadScene("Next");
        // A second Init after a scene load still leaves one SDK object, and the init calls are
        // recorded only once.
        CReYunSDK.Init();
        Host.RunFrame();
        CReYunSDK.Register("acc");
        CReYunSDK.Login("acc");
        CReYunSDK.StartRecharge("o1", "alipay", "CNY", 6);
        CReYunSDK.RechargeSuccess("o1", "alipay", "CNY", 6.5f);
        Assert.Single(Host.AllObjects(), g => g.name == "reyunSDK");
        // Each call is recorded once, in order, after the single setup, with amounts printed as
        // given.
        Assert.Equal(new[] { "setPrintLog(true)", "init(YOUR_TRACKINGIO_APP_KEY, _default_)", "register(acc)", "login(acc)", "setryzfStart(o1, alipay, CNY, 6)", "setryzf(o1, alipay, CNY, 6.5)" }, calls);
    }

    [Fact]
    public void ClipboardFromLua()
    {
        LuaState lua = TestEnv.StartLua();
        lua.DoString("UniClipboard.SetText('copied 1') r = UniClipboard.GetText() c = UniClipboard.New()");
        Assert.Equal("copied 1", lua["r"]);
        Assert.IsType<UniClipboard>(lua["c"]);
        Assert.Contains("invalid arguments to ctor method: UniClipboard.New", Throws(lua, "UniClipboard.New('x')"));
        // Colon syntax passes the class as self, so GetText gets one argument too many.
        Assert.Contains("arguments", Throws(lua, "UniClipboard:GetText()"));
    }

    [Fact]
    public void BlendModeFromLua()
    {
        LuaState lua = TestEnv.StartLua();
        // IntToEnum maps 1 to Additive, while 7 matches no member and prints as its number.
        lua.DoString("local M = UnityEngine.AnimationBlendMode b = M.Blend a = M.Additive same = M.IntToEnum(1) == a s = tostring(M.IntToEnum(7))");
        Assert.Equal(AnimationBlendMode.Blend, lua["b"]);
        Assert.Equal(AnimationBlendMode.Additive, lua["a"]);
        Assert.Equal(true, lua["same"]);
        Assert.Equal("7", lua["s"]);
        // Enum members are read-only from Lua.
        Assert.Contains("read-only", Throws(lua, "UnityEngine.AnimationBlendMode.Blend = 3"));
    }
}
