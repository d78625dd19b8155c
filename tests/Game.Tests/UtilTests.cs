/*
 * Exercises four utilities by stepping simulated frames with Host.RunFrame: a debug panel opened
 * by a circular mouse gesture that lists recent log messages, Lua functions driving DOTween
 * sequences, hex color parsing and formatting, and a sized object pool. The panel and pool tests
 * start from TestEnv.Fresh, and inputs or tweens are set up before frames are stepped.
 */
using DG.Tweening;
using LuaInterface;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class DebugPannelTests
{
    static GameObject Child(GameObject p, string name, bool active = true)
    {
        var g = new GameObject(name);
        g.SetActive(active);
        g.transform.SetParent(p.transform, false);
        return g;
    }

    /// <summary>
    /// Builds the hierarchy the panel uses: a scroll view whose Viewport/Content holds an inactive
    /// Prefab row with a Text and a Wrap child, an inactive detail Text and three buttons. The root
    /// is activated only after every field is assigned, and the sibling "other" lets tests see the
    /// panel reordered.
    /// </summary>
    static DebugPannel Build()
    {
        var canvas = new GameObject("Canvas");
        var root = Child(canvas, "debug", false);
        Child(canvas, "other");
        var dp = root.AddComponent<DebugPannel>();
        dp.parent = root;
        dp.obj = Child(root, "scroll");
        var row = Child(Child(Child(dp.obj, "Viewport"), "Content"), "Prefab", false);
        row.AddComponent<Text>();
        Child(row, "Wrap");
        dp.obj2 = Child(root, "detail", false);
        dp.txtDetail = dp.obj2.AddComponent<Text>();
        dp.bt1 = Child(root, "close").AddComponent<Button>();
        dp.bt2 = Child(root, "delete").AddComponent<Button>();
        dp.bt3 = Child(root, "back").AddComponent<Button>();
        root.SetActive(true);
        Host.RunFrame();
        return dp;
    }

    // Digits 1-4 are the quadrants clockwise from top right, 0 a point on the vertical axis.
    static void Trace(string digits)
    {
        // The button goes down a frame before the first point and is released on the last point's
        // frame, so the whole path falls within one press.
        Input.SetMouseButton(0, true);
        Host.RunFrame();
        for (int i = 0; i < digits.Length; i++)
        {
            int d = digits[i] - '0';
            // Points sit 100 pixels either side of (360, 640); for example, digit 2 gives (460,
            // 540) and digit 0 gives (360, 740).
            Input.mousePosition = new Vector3(d == 0 ? 360 : d < 3 ? 460 : 260, d == 0 || d == 1 || d == 4 ? 740 : 540);
            if (i == digits.Length - 1) Input.SetMouseButton(0, false);
            Host.RunFrame();
        }
    }

    /// <summary>
    /// Invokes the handler directly with an event that has no EventSystem, so the component must
    /// implement IPointerClickHandler.
    /// </summary>
    static void Click(Component c) { ((IPointerClickHandler)c).OnPointerClick(new PointerEventData(null)); }

    [Fact]
    public void GestureOpensPanelListingLogs()
    {
        TestEnv.Fresh();
        var dp = Build();
        Trace("123412341");
        Assert.True(dp.obj.activeSelf);
        // Opening moves the panel after "other", to the last of two indexes.
        Assert.Equal(1, dp.transform.GetSiblingIndex());
        Debug.Log("<b>hello</b>\nmore");
        Debug.LogWarning("warn");
        Debug.LogError("bad");
        // Rows run newest first, colored by log type.
        Assert.EndsWith("</color><color=red>bad</color>", dp.items[0].txt.text);
        Assert.EndsWith("</color><color=yellow>warn</color>", dp.items[1].txt.text);
        // A row shows only the first line with markup removed, while the detail keeps the raw
        // message.
        Assert.EndsWith("]</color>hello", dp.items[2].txt.text);
        Assert.Equal("", dp.items[3].txt.text);
        Click(dp.items[2]);
        Assert.True(dp.obj2.activeSelf);
        Assert.StartsWith("<b>hello</b>\nmore\n", dp.txtDetail.text);
        Click(dp.bt3);
        Assert.False(dp.obj2.activeSelf);
        Click(dp.bt1);
        Assert.False(dp.obj.activeSelf);
        Trace("123412341");
        var content = dp.obj.transform.Find("Viewport/Content");
        // 128 rows plus the inactive Prefab template.
        Assert.Equal(129, content.childCount);
        Click(dp.bt2);
        Assert.False(dp.obj.activeSelf);
        // Deleting leaves only the template and closes the panel.
        Assert.Equal(1, content.childCount);
    }

    [Fact]
    public void GestureMustMatchWholeKey()
    {
        TestEnv.Fresh();
        var dp = Build();
        // Eight quadrants, one short of the key, and a wrong ninth quadrant both fail.
        Trace("12341234");
        Trace("123412342");
        Assert.False(dp.obj.activeSelf);
        // Repeats and 0 points are skipped, so this path collapses to 123412341.
        Trace("1120233044112023341");
        Assert.True(dp.obj.activeSelf);
    }

    [Fact]
    public void LogsKeepNewest128InStep()
    {
        TestEnv.Fresh();
        var dp = Build();
        Trace("123412341");
        // 130 messages push out m0 and m1, leaving 128.
        for (int i = 0; i < 130; i++) Debug.Log("m" + i);
        Assert.EndsWith("m129", dp.items[0].txt.text);
        Assert.EndsWith("m2", dp.items[127].txt.text);
        Click(dp.items[127]);
        // The detail matches the clicked row, so stored messages shift in step with the rows.
        Assert.StartsWith("m2\n", dp.txtDetail.text);
    }
}

public class BridgeToLuaTests
{
    static LuaState Lua()
    {
        var lua = TestEnv.StartLua();
        // a and b append markers to the same list as add, so one string records the order of
        // setter values and callbacks.
        lua.DoString("vals = {} function add(v) vals[#vals + 1] = v end function a() add('a') end function b() add('b') end");
        return lua;
    }

    static string Vals(LuaState lua) { lua.DoString("r = table.concat(vals, ',')"); return (string)lua["r"]; }

    [Fact]
    public void TweenToFeedsLuaSetterThenCallback()
    {
        var lua = Lua();
        BridgeToLua.TweenTo(DOTween.Sequence(), 0, 10, 1, lua.GetFunction("add"), lua.GetFunction("a"));
        Host.RunFrame(0.5f);
        // Halfway through, the setter sees 5, a linear path from 0 to 10; the callback follows the
        // end value.
        Assert.Equal("5", Vals(lua));
        Host.RunFrames(2, 0.5f);
        Assert.Equal("5,10,a", Vals(lua));
    }

    [Fact]
    public void IntervalDelaysLaterCallback()
    {
        var lua = Lua();
        var seq = DOTween.Sequence();
        BridgeToLua.TweenCallback(seq, lua.GetFunction("a"));
        BridgeToLua.TweenInterval(seq, 1);
        BridgeToLua.TweenTo(seq, 1, 3, 1, lua.GetFunction("add"));
        BridgeToLua.TweenCallback(seq, lua.GetFunction("b"));
        // Trace: a fires at 0, the interval spans 0 to 1, then the tween sends 1 at 1.0, 2 at 1.5
        // and 3 at 2.0, and b follows.
        Host.RunFrame(0.5f);
        Assert.Equal("a", Vals(lua));
        Host.RunFrames(3, 0.5f);
        Assert.Equal("a,1,2,3,b", Vals(lua));
    }
}

public class ColorsTests
{
    [Fact]
    public void HexRoundTrips()
    {
        // Alpha 0.2 × 255 = 51 = 0x33.
        Assert.Equal("#FF000033", Colors.color2hex(new Color(1, 0, 0, 0.2f)));
        Assert.Equal("#11223344", Colors.color2hex(Colors.hex2color("#11223344")));
    }

    /// <summary>
    /// The # is optional; in short forms each digit becomes a high nibble with a low 0, so F
    /// becomes F0, and a fourth digit sets alpha; null, non-hex digits and lengths 5 or 7 give
    /// opaque black.
    /// </summary>
    [Theory]
    [InlineData("336699", "#336699FF")]
    [InlineData("#F80", "#F08000FF")]
    [InlineData("F80C", "#F08000C0")]
    [InlineData(null, "#000000FF")]
    [InlineData("#GG0000", "#000000FF")]
    [InlineData("12345", "#000000FF")]
    [InlineData("1234567", "#000000FF")]
    public void HexForms(string hex, string expected)
    {
        Assert.Equal(expected, Colors.color2hex(Colors.hex2color(hex)));
    }
}

public class PoolTests
{
    static Pool<GameObject> Make(int size)
    {
        var tpl = new GameObject("row");
        tpl.SetActive(false);
        return new Pool<GameObject>(size, () => Object.Instantiate(tpl), o => Object.Destroy(o), o => o.SetActive(true), o => o.SetActive(false));
    }

    [Fact]
    public void CreateFetchDropDestroy()
    {
        TestEnv.Fresh();
        var pool = Make(2);
        pool.create();
        GameObject a = pool.fetch(), b = pool.fetch();
        Assert.True(a.activeSelf && b.activeSelf && a != b);
        pool.drop(a);
        Assert.False(a.activeSelf);
        // The dropped object is reused by the next fetch.
        Assert.Same(a, pool.fetch());
        pool.destroy();
        // Objects still out are destroyed too.
        Assert.True(a == null && b == null);
        Assert.Empty(pool.pool);
    }

    [Fact]
    public void ObjectsPastSizeAreDestroyedOnDrop()
    {
        TestEnv.Fresh();
        var pool = Make(1);
        pool.create();
        GameObject a = pool.fetch(), b = pool.fetch();
        Assert.True(b.activeSelf && a != b);
        // Two objects are out, yet pool.pool holds one.
        Assert.Single(pool.pool);
        pool.drop(b);
        pool.drop(a);
        // b, made beyond the size, is destroyed on drop, while a is kept inactive.
        Assert.True(b == null && a != null && !a.activeSelf);
        // A negative size prefills nothing, yet fetch still creates an object.
        var none = Make(-3);
        none.create();
        Assert.Empty(none.pool);
        Assert.NotNull(none.fetch());
    }
}
