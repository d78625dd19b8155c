/*
 * Tests the UI components that call into Lua: tab groups, the panel base that starts its Lua table
 * and wires widget events, and the proxy that maps event names to handlers. Rec loads a Lua
 * recorder whose rec function appends each call's arguments to the global R. Take reads and clears
 * R, so each assertion sees only the calls made since the previous one. Fixtures build their
 * GameObjects inactive, set fields, then activate them, so each component has its settings when it
 * wakes.
 */
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

static class Rec
{
    // rec(...) appends its arguments to R as (P,name,...): the table P by name, others by tostring's first word.
    public const string Lua = "R = '' P = {} function rec(...) local t = {} for i = 1, select('#', ...) do local v = select(i, ...) t[i] = v == P and 'P' or tostring(v):match('^[%w.]*') end R = R .. '(' .. table.concat(t, ',') .. ')' end";

    public static LuaState Start()
    {
        var lua = TestEnv.StartLua();
        lua.DoString(Lua);
        return lua;
    }

    public static string Take(LuaState lua)
    {
        var r = (string)lua["R"];
        lua["R"] = "";
        return r;
    }

    /// <summary>
    /// Calls the click handler directly with an event that has no event system, so no raycast or
    /// input module is involved.
    /// </summary>
    public static void Click(Component c) => ((IPointerClickHandler)c).OnPointerClick(new PointerEventData(null));
}

public class UITabsTests
{
    LuaState lua;
    UITab[] tab = new UITab[3];

    UITabs Build()
    {
        lua = Rec.Start();
        var root = new GameObject("tabs");
        root.SetActive(false);
        for (int i = 0; i < 3; i++)
        {
            var g = new GameObject("tab" + i);
            g.transform.SetParent(root.transform, false);
            tab[i] = g.AddComponent<UITab>();
            tab[i].active = new GameObject("on" + i);
            tab[i].inactive = new GameObject("off" + i);
            // Tab 2 gets no content page, to show a tab works without one, so Shown must not be
            // called on it.
            if (i < 2) tab[i].content = new GameObject("page" + i);
        }
        var tabs = root.AddComponent<UITabs>();
        tabs.tabs = tab;
        root.SetActive(true);
        lua["tabs"] = tabs;
        lua.DoString("function P:sel(t) rec('sel', self, t) end function P:desel(t) rec('desel', self, t) end");
        // Handlers are bound with P as self, so recorded calls read (sel,P,tabN).
        lua.DoString("tabs:setProxy(P, 'onSelect', P.sel) tabs:setProxy(P, 'onDeselect', P.desel)");
        return tabs;
    }

    static string Shown(UITab t) => $"{t.active.activeSelf} {t.inactive.activeSelf} {t.content.activeSelf}";

    [Fact]
    public void ClickSelectsAndLuaSelectSwitches()
    {
        Build();
        Rec.Click(tab[1]);
        // With nothing selected yet, the first click raises only a select and no deselect.
        Assert.Equal("(sel,P,tab1)", Rec.Take(lua));
        // Shown reads active, inactive and content in turn: a selected tab shows its active marker
        // and page and hides the inactive marker.
        Assert.Equal("True False True", Shown(tab[1]));
        lua.DoString("tabs:select(0)");
        // Switching from Lua deselects the old tab before selecting the new one.
        Assert.Equal("(desel,P,tab1)(sel,P,tab0)", Rec.Take(lua));
        Assert.Equal("False True False", Shown(tab[1]));
        Assert.Equal("True False True", Shown(tab[0]));
        Assert.True(tab[0].selected && !tab[1].selected);
    }

    [Fact]
    public void ReselectIsQuietTabWithoutContentAndBadIndex()
    {
        Build();
        lua["t2"] = tab[2];
        lua.DoString("tabs:selectTab(t2)");
        Assert.Equal("(sel,P,tab2)", Rec.Take(lua));
        Assert.True(tab[2].active.activeSelf && !tab[2].inactive.activeSelf);
        Rec.Click(tab[2]);
        // Clicking the tab that is already selected raises neither callback.
        Assert.Equal("", Rec.Take(lua));
        // Index 3 is past the three tabs, and the Lua error leaves the current selection as it
        // was.
        Assert.Throws<LuaException>(() => lua.DoString("tabs:select(3)"));
        Assert.True(tab[2].selected);
    }
}

public class CUIBaseTests
{
    LuaState lua;
    CUIBase ui;
    LuaTable P;

    GameObject Panel()
    {
        lua = Rec.Start();
        lua.DoString("function P:start(...) rec('start', self, ...) end function P:afterStart() rec('after', self) end");
        P = lua.GetTable("P");
        var go = new GameObject("panel");
        go.SetActive(false);
        ui = go.AddComponent<CUIBase>();
        ui.luaTab = P;
        // Open arguments set before activation reach the Lua start after self; the frame run lets
        // Start happen, and afterStart follows it.
        ui.SetOpenCallArgs("a", 2);
        go.SetActive(true);
        Host.RunFrame();
        return go;
    }

    GameObject Child<T>(string name) where T : Component
    {
        var g = new GameObject(name);
        g.transform.SetParent(ui.transform, false);
        g.AddComponent<T>();
        return g;
    }

    [Fact]
    public void StartsInLuaAndClickReachesLua()
    {
        Panel();
        Assert.Equal("(start,P,a,2)(after,P)", Rec.Take(lua));
        var ok = new GameObject("ok");
        // ok has no Button of its own, so the click below relies on AddClick supplying one; the
        // handler gets P and then the clicked object.
        ui.AddClick(ok, lua.GetFunction("rec"), P);
        Rec.Click(ok.GetComponent<Button>());
        Assert.Equal("(P,ok)", Rec.Take(lua));
        // A click also plays the button sound through the Lua audio manager, which shows up in the
        // log.
        Assert.Contains("audioManager.playSound\tbutton\tfalse", TestEnv.Logs);
        Assert.Same(ok, CUIBase.lastClickObject);
    }

    [Fact]
    public void HooksOnceEachWithTheirArgumentOrders()
    {
        var panel = Panel();
        Rec.Take(lua);
        lua.DoString("function other(...) rec('other', ...) end");
        var rec = lua.GetFunction("rec");
        var other = lua.GetFunction("other");
        var ok = Child<Button>("ok");
        ui.AddClick(ok, rec, P);
        // A second AddClick on the same object is ignored while the first one is in place, so
        // other is not called.
        ui.AddClick(ok, other);
        Rec.Click(ok.GetComponent<Button>());
        Assert.Equal("(P,ok)", Rec.Take(lua));
        // After RemoveClick the object accepts a new handler, which is then called without a
        // table.
        ui.RemoveClick(ok);
        Rec.Click(ok.GetComponent<Button>());
        Assert.Equal("", Rec.Take(lua));
        ui.AddClick(ok, other);
        Rec.Click(ok.GetComponent<Button>());
        Assert.Equal("(other,ok)", Rec.Take(lua));

        var slider = Child<Slider>("slider");
        ui.AddSliderOnValueChanged(slider, rec, P);
        // The slider has no Toggle, so this toggle hook adds nothing and other is never recorded.
        ui.AddToggleOnVlaueChanged(slider, other);
        slider.GetComponent<Slider>().value = 0.5f;
        var toggle = Child<Toggle>("toggle");
        ui.AddToggleOnVlaueChanged(toggle, rec);
        toggle.GetComponent<Toggle>().isOn = true;
        var input = Child<InputField>("input");
        ui.AddInputFieldOnValueChanged(input, rec, P);
        input.GetComponent<InputField>().text = "hi";
        // Argument orders differ by hook. The slider hook gets table, value, object; the toggle
        // hook without a table gets object, value; the input field hook gets table, text.
        Assert.Equal("(P,0.5,slider)(toggle,true)(P,hi)", Rec.Take(lua));

        Object.Destroy(panel);
        // Destroying the panel clears the last-clicked object, which was one of its children.
        Assert.Null(CUIBase.lastClickObject);
    }
}

public class ProxyTests
{
    [Fact]
    public void LuaHandlerGetsTableDataAndArgs()
    {
        var lua = Rec.Start();
        var proxy = new GameObject("p").AddComponent<Proxy>();
        proxy.setProxy(lua.GetTable("P"), "ev", lua.GetFunction("rec"));
        proxy.invokeProxy("ev", proxy.gameObject, new object[] { 1, "two" });
        // A Lua handler gets its table, then the passed object, then the extra arguments in order.
        Assert.Equal("(P,p,1,two)", Rec.Take(lua));
    }

    [Fact]
    public void ActionsInitOnlyNamesAndUnknownNames()
    {
        var proxy = new GameObject("p").AddComponent<Proxy>();
        int runs = 0;
        proxy.setProxy("done", () => runs++);
        // initProxy leaves done's existing handler in place and registers quiet with none, so
        // invoking quiet does nothing.
        proxy.initProxy("done", "quiet");
        proxy.invokeProxy("done", null, null);
        proxy.invokeProxy("quiet", null, null);
        Assert.Equal(1, runs);
        // A name that was never set or initialised throws rather than being ignored.
        Assert.Throws<KeyNotFoundException>(() => proxy.invokeProxy("nope", null, null));
    }
}
