/*
 * Tests the scrolling list that shows only the rows in view and reuses row objects. Build
 * assembles view, content and template row, sets the layout fields while inactive, and binds Lua
 * show and hide handlers. These append +n or -n for each row's data, so a string records which
 * rows entered and left view, in order. Run clears that record, runs a chunk and returns what it
 * wrote; Shown names the active direct children of content.
 */
using System.Linq;
using LuaInterface;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using D = UIList.Direction;
using A = UIList.Align;

public class UIListTests
{
    LuaState lua;

    // A list as its prefab is: view (ScrollRect) > content > row template.
    UIList Build(D dir, A align, float vw, float vh, float rw = 100, float rh = 100, RectOffset pad = null, int pool = -1)
    {
        lua = TestEnv.StartLua();
        var root = new GameObject("list");
        root.SetActive(false);
        var view = new GameObject("view");
        var content = new GameObject("content");
        var row = new GameObject("row");
        view.transform.SetParent(root.transform, false);
        content.transform.SetParent(view.transform, false);
        row.transform.SetParent(content.transform, false);
        ((RectTransform)view.transform).sizeDelta = new Vector2(vw, vh);
        ((RectTransform)row.transform).sizeDelta = new Vector2(rw, rh);
        view.AddComponent<ScrollRect>().content = (RectTransform)content.transform;
        var list = root.AddComponent<UIList>();
        list.direction = dir;
        list.align = align;
        list.poolSize = pool;
        // Padding cases also set a spacing of 10 across and 5 down.
        if (pad != null) { list.padding = pad; list.spacing = new Vector2(10, 5); }
        root.SetActive(true);
        lua["list"] = list;
        lua.DoString("S = '' H = {} function H:show(item, n) assert(self == H) S = S .. '+' .. n end function H:hide(item, n) assert(self == H) S = S .. '-' .. n end");
        lua.DoString("list:setProxy(H, 'onItemShow', H.show) list:setProxy(H, 'onItemHide', H.hide)");
        return list;
    }

    string Run(string chunk)
    {
        lua["S"] = "";
        lua.DoString(chunk);
        return (string)lua["S"];
    }

    /// <summary>
    /// GetComponentsInChildren skips inactive objects by default, so hidden pooled rows and the
    /// inactive template are left out; the parent filter drops the rows' own descendants.
    /// </summary>
    static string Shown(UIList l) => string.Join(" ", l.content.GetComponentsInChildren<RectTransform>().Where(t => t.parent == l.content.transform).Select(t => t.name).OrderBy(n => n));

    [Fact]
    public void LuaFillsRowsAndDragSwapsThem()
    {
        var list = Build(D.Vertical, A.Normal, 100, 300);
        // A 300-tall view holds three 100-tall rows, so only r1 to r3 of the five are shown.
        Assert.Equal("+r1+r2+r3", Run("for i = 1, 5 do list:addItem('r' .. i) end list:refresh()"));
        // setProxy needs a table first, so the two-argument form fails.
        Assert.Throws<LuaException>(() => lua.DoString("list:setProxy('onItemShow', H.show)"));
        Assert.Equal("item0 item1 item2", Shown(list));
        var sr = list.view.GetComponent<ScrollRect>();
        lua["S"] = "";
        sr.OnBeginDrag(new PointerEventData(null));
        sr.OnDrag(new PointerEventData(null) { delta = new Vector2(0, 150) });
        // Dragging by 150 moves row one out and brings rows four and five in, with the hide
        // recorded first.
        Assert.Equal("-r1+r4+r5", (string)lua["S"]);
        Assert.Equal("item1 item2 item3 item4", Shown(list));
        // Rows sit at index times height, so row 4 is at -400.
        Assert.Equal(new Vector2(0, -400), list.getItem(4).go.GetComponent<RectTransform>().anchoredPosition);
    }

    [Theory]
    [InlineData(D.Vertical, A.Normal, "5,-8 115,-8 225,-8 5,-63")]
    [InlineData(D.Vertical, A.Invert, "235,-8 125,-8 15,-8 235,-63")]
    [InlineData(D.Vertical, A.Center, "10,-8 120,-8 230,-8 120,-63")]
    [InlineData(D.Horizontal, A.Normal, "8,-5 8,-60 8,-115 118,-5")]
    [InlineData(D.Horizontal, A.Invert, "8,-115 8,-60 8,-5 118,-115")]
    [InlineData(D.Horizontal, A.Center, "8,-5 8,-60 8,-115 118,-60")]
    public void AlignmentAndDirectionPlaceRows(D dir, A align, string expected)
    {
        // Vertically, a 350-wide view with left 5 and right 15 padding leaves 330, enough for
        // three 100-wide rows plus two gaps of 10 (320). The next line is 50 + 5 lower, at -63.
        // Invert starts at 350 - 15 - 100 = 235. Center splits the spare 10, starting at 10, and
        // centres a lone row at 5 + (330 - 100) / 2 = 120. Horizontally, 180 - 5 - 15 = 160 fits
        // three rows at -5, -60 and -115, and the next column starts at 8 + 100 + 10 = 118.
        bool v = dir == D.Vertical;
        var list = Build(dir, align, v ? 350 : 200, v ? 200 : 180, 100, 50, v ? new RectOffset(5, 15, 8, 8) : new RectOffset(8, 8, 5, 15));
        Run("for i = 1, 4 do list:addItem('r' .. i) end list:refresh()");
        Assert.Equal(expected, string.Join(" ", list.getItemList().Select(i => { var p = i.go.GetComponent<RectTransform>().anchoredPosition; return p.x + "," + p.y; })));
    }

    [Fact]
    public void MaxSizeRemoveAndClearHideRowsAndPoolOverflowIsDestroyed()
    {
        // Pool size 2 keeps at most two hidden rows, and any extra is destroyed.
        var list = Build(D.Vertical, A.Normal, 100, 300, pool: 2);
        var content = list.content.transform;
        Assert.Equal("+r1+r2+r3", Run("list.maxSize = 3 for i = 1, 3 do list:addItem('r' .. i) end list:refresh()"));
        // Three shown rows plus the template.
        Assert.Equal(4, content.childCount);
        // With maxSize 3, a fourth item pushes out the first.
        Assert.Equal("-r1", Run("list:addItem('r4')"));
        Assert.Equal("-r2", Run("list:removeAt(0)"));
        Assert.Equal("+r3+r4", Run("list:refresh()"));
        Assert.Equal("-r3-r4", Run("list:clear()"));
        // Sliding an empty list never calls back.
        Run("list:slideToEnd(function() S = 'slid' end)");
        Host.RunFrames(40);
        Assert.Equal("", (string)lua["S"]);
        // After clear, the template and two pooled rows remain; the third row was destroyed.
        Assert.Equal(3, content.childCount);
        Assert.Equal("+x", Run("list:addItem('x') list:refresh()"));
        // The new item reuses a pooled row, named item0.
        Assert.Equal("item0", Shown(list));
    }

    [Theory]
    [InlineData(D.Vertical)]
    [InlineData(D.Horizontal)]
    public void MoveSlideAndLoopItems(D dir)
    {
        bool v = dir == D.Vertical;
        // In the vertical case, left padding 10 on a 110-wide view leaves room for one 100-wide
        // row per line, so both directions advance one row per 100.
        var list = Build(dir, A.Normal, v ? 110 : 300, v ? 300 : 100);
        // Content moves up (positive y) when vertical and left (negative x) when horizontal.
        Vector2 At(float p) => v ? new Vector2(0, p) : new Vector2(-p, 0);
        if (v) list.padding = new RectOffset(10, 0, 0, 0);
        Run("for i = 1, 10 do list:addItem('r' .. i, i) end list:refresh()");
        Assert.Equal("-r1-r2-r3+r6+r7+r8", Run("list:moveTo(list:getItem(5))"));
        // getItem(5) is the sixth row, so the content moves to 5 × 100 = 500.
        Assert.Equal(At(500), list.RectContent.anchoredPosition);
        Assert.Equal("-r6-r7+r9+r10", Run("list:moveTo(list:getItem(9))"));
        // Item 9 would sit at 900, but ten rows of 100 in a 300 view can scroll only 700, so the
        // move stops there.
        Assert.Equal(At(700), list.RectContent.anchoredPosition);
        Assert.Equal("+r1+r2+r3-r8-r9-r10", Run("list:moveTo(nil)"));

        Run("N = 0 list:slideTo(list:getItem(1), function() N = N + 1 end, 0.1)");
        Host.RunFrames(3);
        // The slide takes 0.1 and calls back once when it finishes; three frames are too few for
        // it to end.
        Assert.Equal(0.0, lua["N"]);
        Host.RunFrames(5);
        Assert.Equal(1.0, lua["N"]);
        Assert.Equal(At(100), list.RectContent.anchoredPosition);

        Run("list:slideToEnd(function() N = N + 1 end)");
        Host.RunFrames(40);
        Assert.Equal(2.0, lua["N"]);
        Assert.Equal(At(700), list.RectContent.anchoredPosition);
        Assert.Equal("item7 item8 item9", Shown(list));
        // loopItems visits all ten items, shown or not, with each item's name and the value given
        // to addItem.
        Assert.Equal("r11r22r33r44r55r66r77r88r99r1010", Run("list:loopItems(function(item, n, i) S = S .. n .. i end)"));
    }
}
