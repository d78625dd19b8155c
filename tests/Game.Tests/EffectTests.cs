/*
 * Drives the UI effect and hit-test components by calling their pointer and drag handlers directly
 * and stepping Host's frame clock. Each test then checks scale, position, rotation, colour,
 * CanvasGroup flags or hollow-texture alpha. Each test starts from TestEnv.Fresh. Components are
 * added and configured on inactive objects that are switched on last, so the settings are in place
 * when each object becomes active.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using T = UILoopEffect.Config.Type;

public class EffectTests
{
    static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var g = new GameObject(name);
        g.SetActive(active);
        if (parent != null) g.transform.SetParent(parent, false);
        return g;
    }

    /// <summary>
    /// The button stays at its default, Left, so handlers that accept only left clicks respond.
    /// </summary>
    static PointerEventData Ev(float dy = 0) { return new PointerEventData(null) { delta = new Vector2(0, dy) }; }

    static ClickEffect Flash(Transform parent, ScrollRect view)
    {
        var g = Go("item", parent, false);
        g.AddComponent<Image>();
        g.AddComponent<CanvasGroup>();
        var c = g.AddComponent<ClickEffect>();
        c.type = ClickEffect.Type.Flash;
        c.flashBackgroundView = view;
        g.SetActive(true);
        return c;
    }

    [Fact]
    public void ClickEffectScalesAndFlashes()
    {
        TestEnv.Fresh();
        var g = Go("btn", null, false);
        g.AddComponent<Image>();
        var c = g.AddComponent<ClickEffect>();
        c.type = ClickEffect.Type.Scale;
        g.SetActive(true);
        ((IPointerDownHandler)c).OnPointerDown(Ev());
        Host.RunFrames(3, 0.1f);
        Assert.Equal(0.9f, g.transform.localScale.x, 4);
        ((IPointerUpHandler)c).OnPointerUp(Ev());
        Host.RunFrames(2, 0.1f);
        Assert.Equal(1f, g.transform.localScale.x, 4);
        ((IPointerDownHandler)c).OnPointerDown(Ev());
        Host.RunFrame(0.05f);
        ((IPointerUpHandler)c).OnPointerUp(Ev());
        Host.RunFrames(3, 0.1f);
        Assert.Equal(1f, g.transform.localScale.x, 4);

        // On its own, with no scroll view, a flash takes the red channel to 0.5 at 0.5 s and back
        // to 1 at 1 s; a release then restores plain white within 0.25 s.
        var img = Flash(null, null).GetComponent<Image>();
        ((IPointerDownHandler)img.GetComponent<ClickEffect>()).OnPointerDown(Ev());
        Host.RunFrame(0.5f);
        Assert.Equal(0.5f, img.color.r, 4);
        Host.RunFrame(0.5f);
        Assert.Equal(1f, img.color.r, 4);
        Host.RunFrame(0.25f);
        ((IPointerUpHandler)img.GetComponent<ClickEffect>()).OnPointerUp(Ev());
        Host.RunFrame(0.25f);
        Assert.True(img.color == Color.white);
    }

    [Fact]
    public void FlashDragGoesToScrollViewUnlessUnderButtons()
    {
        TestEnv.Fresh();
        var sr = Go("view").AddComponent<ScrollRect>();
        sr.content = (RectTransform)Go("content", sr.transform).transform;
        // The two items differ only in their parent's name, row or buttons, which decides whether
        // a drag is passed on to the scroll view.
        var free = Flash(Go("row", sr.content).transform, sr);
        var held = Flash(Go("buttons", sr.content).transform, sr);
        foreach (EventSender c in new[] { free, held })
        {
            c.OnPointerDown(Ev());
            ((IBeginDragHandler)c).OnBeginDrag(Ev());
            ((IDragHandler)c).OnDrag(Ev(30));
            ((IEndDragHandler)c).OnEndDrag(Ev());
        }
        Host.RunFrame(0.25f);
        // Content moved 30, not 60, so only the free item handed its drag on. That also ended its
        // flash and made its CanvasGroup stop blocking raycasts until pointer up, while the held
        // item keeps flashing.
        Assert.Equal(30f, sr.content.anchoredPosition.y);
        Assert.True(free.GetComponent<Image>().color == Color.white);
        Assert.False(free.GetComponent<CanvasGroup>().blocksRaycasts);
        Assert.Equal(0.75f, held.GetComponent<Image>().color.r, 4);
        Assert.True(held.GetComponent<CanvasGroup>().blocksRaycasts);
        ((IPointerUpHandler)free).OnPointerUp(Ev());
        Assert.True(free.GetComponent<CanvasGroup>().blocksRaycasts);
    }

    static UILoopEffect Loop(params UILoopEffect.Config[] cfgs)
    {
        var g = Go("fx", null, false);
        var fx = g.AddComponent<UILoopEffect>();
        fx.configs = cfgs;
        return fx;
    }

    static UILoopEffect.Config Cfg(T t, float a, float b) { return new UILoopEffect.Config { type = t, a = a, b = b }; }

    [Fact]
    public void LoopEffectLoopsUntilStopped()
    {
        TestEnv.Fresh();
        // MoveX swings once per second from the current x plus a to that value minus b: 0 + 10 =
        // 10, then 10 - 30 = -20. Scale swings from a to b, here 1 to 2.
        var fx = Loop(Cfg(T.MoveX, 10, 30), Cfg(T.Scale, 1, 2));
        var rt = (RectTransform)fx.transform;
        fx.gameObject.SetActive(true);
        Assert.Equal(10f, rt.anchoredPosition.x);
        float[] xs = { -20, 10, -20 }, ss = { 2, 1, 2 };
        for (int i = 0; i < 3; i++)
        {
            Host.RunFrame(1f);
            Assert.Equal(xs[i], rt.anchoredPosition.x, 3);
            Assert.Equal(ss[i], rt.localScale.x, 3);
        }
        Host.RunFrame(0.5f);
        // Started again without stop: the old loops end, the new one runs from -5 + 10 to 5 - 30 and back.
        fx.start();
        Host.RunFrame(1f);
        Assert.Equal(-25f, rt.anchoredPosition.x, 3);
        Host.RunFrame(0.5f);
        fx.stop();
        // Stopped at -10, halfway from -25 back to 5, the position then holds through three more
        // half-second frames.
        Host.RunFrames(3, 0.5f);
        Assert.Equal(-10f, rt.anchoredPosition.x, 3);

        var late = Loop(Cfg(T.MoveX, 10, 30));
        // Stopped before its first activation, the effect never moves: x stays 0, without even the
        // +10 start.
        late.stop();
        late.gameObject.SetActive(true);
        Host.RunFrame(0.5f);
        Assert.Equal(0f, late.transform.localPosition.x);
    }

    [Fact]
    public void LoopEffectMovesYAndRotates()
    {
        TestEnv.Fresh();
        // MoveY follows MoveX's rule (5 to 5 + 20 = 25), Rotate swings the z angle from a to b as
        // Scale does (10 to 40), and the Unknown config does not stop the other two.
        var fx = Loop(Cfg(T.MoveY, 5, -20), Cfg(T.Rotate, 10, 40), Cfg(T.Unknown, 1, 2));
        var rt = (RectTransform)fx.transform;
        fx.gameObject.SetActive(true);
        float[] ys = { 25, 5 }, zs = { 40, 10 };
        for (int i = 0; i < 2; i++)
        {
            Host.RunFrame(1f);
            Assert.Equal(ys[i], rt.anchoredPosition.y, 3);
            Assert.Equal(zs[i], rt.localRotation.eulerAngles.z, 2);
        }
    }

    static UIImage Img(bool collider, params Vector2[] pts)
    {
        var g = Go("img", null, false);
        g.transform.localPosition = new Vector3(100, 0, 0);
        ((RectTransform)g.transform).sizeDelta = new Vector2(100, 60);
        if (collider) g.AddComponent<PolygonCollider2D>().points = pts;
        var img = g.AddComponent<UIImage>();
        g.SetActive(true);
        return img;
    }

    /// <summary>
    /// Points are relative to the image's centre: the bare 100 × 60 rect accepts (-45, 25) and
    /// rejects (55, 0), just past its right edge.
    /// </summary>
    static bool Hit(UIImage img, float x, float y) { return img.IsRaycastLocationValid(new Vector2(460 + x, 640 + y), null); }

    static float Alpha(UIImage img, int x, int y) { return ((Texture2D)img.material.GetTexture("_HollowTex")).GetPixel(x, y).a; }

    [Fact]
    public void ImageHitsPolygonAndClearsHollows()
    {
        TestEnv.Fresh();
        var img = Img(true, new Vector2(-40, -25), new Vector2(40, -25), new Vector2(0, 25));
        Assert.True(Hit(img, 0, 0));
        // (-35, 20) is inside the rect but outside the triangle, so the collider outline decides
        // the hit.
        Assert.False(Hit(img, -35, 20));
        img.setHollws(new[] { new Rect(10, -20, 20, 10) });
        Assert.Equal(0f, Alpha(img, 50, 5));
        Assert.Equal(1f, Alpha(img, 30, 30));
    }

    [Fact]
    public void ImageHitRulesAndHollowBounds()
    {
        TestEnv.Fresh();
        var rect = Img(false);
        Assert.True(Hit(rect, -45, 25));
        Assert.False(Hit(rect, 55, 0));
        // A rectangle with a V cut from its top edge down to the centre; (0, 20) lies in the cut,
        // so the concave outline is followed.
        var notch = Img(true, new Vector2(-50, -30), new Vector2(50, -30), new Vector2(50, 30), new Vector2(0, 0), new Vector2(-50, 30));
        Assert.False(Hit(notch, 0, 20));
        Assert.True(Hit(notch, -40, 20));
        Assert.True(Hit(notch, 40, 20));
        Assert.True(Hit(notch, 0, -20));
        notch.setHollws(new[] { new Rect(10, -20, 20, 10), new Rect(-50, 30, 20, 20) });
        // Each tuple is a pixel and its expected alpha; pairs like (50, 5) and (49, 5) or (69, 14)
        // and (70, 14) sit on either side of the first hollow's edges.
        foreach (var p in new[] { (50, 5, 0f), (69, 14, 0f), (49, 5, 1f), (70, 14, 1f), (50, 4, 1f), (50, 15, 1f), (0, 59, 0f), (9, 50, 0f), (10, 59, 1f), (0, 49, 1f) })
            Assert.Equal(p.Item3, Alpha(notch, p.Item1, p.Item2));
    }

    [Fact]
    public void NewBehaviourSizesRectToText()
    {
        TestEnv.Fresh();
        var g = Go("nb", null, false);
        var s = g.AddComponent<NewBehaviourScript>();
        s.rectTrans = (RectTransform)Go("r", g.transform).transform;
        s.txt = Go("t", g.transform).AddComponent<Text>();
        s.txt.fontSize = 20;
        s.txt.text = "a\nb\nc";
        g.SetActive(true);
        Host.RunFrame();
        Assert.Equal(new Vector2(100, 60), s.rectTrans.sizeDelta);
    }
}
