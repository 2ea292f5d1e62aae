/*
 * Tests for the layout helpers: grid layout, scroll view centring, world-point and target
 * following, proxy rects, sorting order, colour and font setters, text and sprite sizing, and
 * screen setters. Each test resets the scene through Host, builds objects with Lib and the local
 * Rect helper, then advances frames with Host.Frame or Host.Frames before checking the results.
 * Positions and sizes are compared within 0.05 units by Near, so eased or rounded values still
 * match.
 */
using System.Collections.Generic;
using System.Linq;
using MelvaTia.JuicyBlocks.Utils;
using SYLELIX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LayoutTests
{
    /// <summary>
    /// Builds a UI element by adding an Image under the given parent and setting its size, so each
    /// child has a known cell size for the layout to read.
    /// </summary>
    static RectTransform Rect(string name, Transform parent, float w, float h)
    {
        var rt = Lib.Add<Image>(name, parent).rectTransform;
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    static void Near(Vector2 expected, Vector2 actual)
    {
        // Vector comparison with a 0.05 tolerance, printing both values when it fails.
        Assert.True((expected - actual).magnitude < 0.05f, expected + " != " + actual);
    }

    [Fact]
    public void UILayoutLaysOutItsActiveChildrenInCellsAndFollowsTheirCount()
    {
        Host.Reset();
        // The layout has two columns and 10 units of spacing; the three children below fill two
        // rows.
        var layout = Lib.Add<UILayout>("Layout", null, ("columns", 2), ("spacing", new Vector2(10, 10)));
        var a = Rect("A", layout.transform, 100, 50);
        var b = Rect("B", layout.transform, 80, 60);
        var c = Rect("C", layout.transform, 50, 50);
        Host.Frame();
        // Cells take the largest child (100x60), so the size is 2*100+10 = 210 wide and 2*60+10 =
        // 130 high; cell centres then sit at ±55 and ±35.
        Near(new Vector2(210, 130), layout.rectTransform.sizeDelta);
        // B is the second child, so it takes the top-right cell and C wraps to the bottom-left
        // one.
        Near(new Vector2(55, 35), b.anchoredPosition);
        Near(new Vector2(-55, -35), c.anchoredPosition);

        a.gameObject.SetActive(false);
        Host.Frame();
        // With A inactive, only B and C are laid out in one row of 80x60 cells: width 80+10+80 =
        // 170, B's centre at -(80+10)/2 = -45, row centred at y 0.
        Near(new Vector2(-45, 0), b.anchoredPosition);
        Near(new Vector2(170, 60), layout.rectTransform.sizeDelta);

        layout.columns = 1;
        // After changing columns, the children are expected to ease to their new cells rather than
        // jump: one frame in, B's y is only part of the way to 35.
        layout.Unfold();
        Host.Frame();
        Assert.InRange(b.anchoredPosition.y, 0.1f, 34f);
        Host.Frames(20);
        // In one column with 60-high cells and spacing 10, the centres are at ±(60+10)/2 = ±35.
        Near(new Vector2(0, 35), b.anchoredPosition);
        Near(new Vector2(0, -35), c.anchoredPosition);
    }

    /// <summary>
    /// Builds a vertical-only scroll view of 100x100 with three 100x100 items added through its Add
    /// method, and returns those items.
    /// </summary>
    static UIScrollView Scroll(out List<RectTransform> items)
    {
        Host.Reset();
        var scroll = Rect("Scroll", null, 100, 100).gameObject.AddComponent<UIScrollView>();
        scroll.horizontal = false;
        items = Enumerable.Range(0, 3).Select(i => scroll.Add(Rect("Item" + i, null, 100, 100))).ToList();
        return scroll;
    }

    [Fact]
    public void UIScrollViewCentresOnAnIndexAndRaisesItsIndexEvent()
    {
        var scroll = Scroll(out _);
        var indices = new List<int>();
        Lib.Get<IntEvent>(scroll, "OnIndexChanged").AddListener(indices.Add);
        Host.Frame();
        // With three items the middle one, index 1, is expected to be centred at the start.
        Assert.Equal(1, scroll.Index);
        // The true argument makes the move take effect within one frame; index 0 puts the content
        // at y -100.
        scroll.CenterOnIndex(0, true);
        Host.Frame();
        Near(new Vector2(0, -100), scroll.content.anchoredPosition);
        // Index 5 is past the last item, and the content is expected to end on index 2 at y 100,
        // after an eased move that is still part-way after six frames.
        scroll.CenterOnIndex(5);
        Host.Frames(6);
        Assert.InRange(scroll.content.anchoredPosition.y, 0.1f, 99f);
        Host.Frames(60);
        Near(new Vector2(0, 100), scroll.content.anchoredPosition);
        // The listener sees 1 at the start, 0 after the instant jump, then 1 and 2 while the
        // content passes the middle item on its way to the last one.
        Assert.Equal(new[] { 1, 0, 1, 2 }, indices);
    }

    [Fact]
    public void UIScrollViewCentresOnAClickedItemAndLetsOnlyTheCentreOneInteract()
    {
        var scroll = Scroll(out var items);
        scroll.centerOnItemClicked = true;
        scroll.interactCenterObjectOnly = true;
        Host.Frame();
        Host.Click(items[2].gameObject);
        Host.Frames(60);
        Assert.Equal(2, scroll.Index);
        // Only the centred item's CanvasGroup is expected to stay interactable.
        Assert.Equal(new[] { false, false, true }, items.Select(i => i.GetComponent<CanvasGroup>().interactable));
    }

    [Fact]
    public void UIPositionerFollowsAWorldPointAndHidesBehindTheCamera()
    {
        // The camera sits at z -10 looking down +z, so a target at the origin projects to the
        // canvas centre.
        NewRun.Start(NewRun.Dir());
        new GameObject("Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        Lib.Add<Canvas>("Canvas");
        var target = new GameObject("Target").transform;
        var marker = Rect("Marker", null, 10, 10);
        var positioner = UIPositioner.Begin(marker, target);
        Host.Frame();
        Near(Vector2.zero, marker.anchoredPosition);
        target.position = new Vector3(1, 0, 0);
        Host.Frame();
        // This value comes from the camera's projection of a point one unit to the right.
        Near(new Vector2(166.28f, 0), marker.anchoredPosition);
        // At z -20 the target is behind the camera, so the marker is hidden through its
        // CanvasGroup alpha.
        target.position = new Vector3(0, 0, -20);
        Host.Frame();
        Assert.Equal(0f, marker.GetComponent<CanvasGroup>().alpha);
        target.position = Vector3.zero;
        Host.Frame();
        Assert.Equal(1f, marker.GetComponent<CanvasGroup>().alpha);
        target.gameObject.SetActive(false);
        // Turning auto-hide on while the target is inactive is expected to hide the marker at
        // once, without a frame.
        positioner.SetAutoHide(true);
        Assert.Equal(0f, marker.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void SizerFollowerAndProxyTrackTheirTargets()
    {
        Host.Reset();
        var target = Rect("Target", null, 100, 40);
        target.position = new Vector3(30, 20, 0);
        var sized = Rect("Sized", null, 1, 1);
        var follower = Lib.Add<UIAutoFollow>("Follower");
        follower.Target = target;
        // Padding 5 is added on each side: a 60x60 target gives 60+2*5 = 70 in each direction.
        UISizer.Begin(sized, target).padding = new Vector2(5, 5);
        var proxy = Lib.Add<ProxyRectTransform>("Proxy");
        proxy.Target = target;
        target.sizeDelta = new Vector2(60, 60);
        target.position = new Vector3(-10, 0, 0);
        // The target's size and position change after all three trackers are attached, so the
        // assertions check that they follow those changes within two frames.
        Host.Frames(2);
        Near(new Vector2(70, 70), sized.sizeDelta);
        Assert.Equal(target.position, follower.transform.position);
        Assert.Equal(target.position, proxy.transform.position);
    }

    [Fact]
    public void ProxyInACanvasCoversItsTarget()
    {
        Host.Reset();
        var canvas = Lib.Add<Canvas>("Canvas").transform;
        var box = Rect("Box", canvas, 150, 80);
        box.anchoredPosition = new Vector2(200, -300);
        var proxy = Lib.Add<ProxyRectTransform>("Proxy", canvas);
        proxy.Target = box;
        Host.Frame();
        // Inside the same canvas, the proxy must match all four world corners of the box, not just
        // its position.
        Vector3[] want = new Vector3[4], got = new Vector3[4];
        box.GetWorldCorners(want);
        proxy.RectTransform.GetWorldCorners(got);
        for (int i = 0; i < 4; i++)
            Near(want[i], got[i]);
    }

    [Fact]
    public void SortingOrderUsesACanvasOnUIAndASortingGroupElsewhere()
    {
        Host.Reset();
        var ui = new GameObject("UI", typeof(RectTransform));
        // An object with a RectTransform is treated as UI, so the order and layer go to a Canvas
        // with overrideSorting on.
        SortingOrder.Begin(ui, 5, "Top").SetSortingOrder(7);
        var canvas = ui.GetComponent<Canvas>();
        Assert.Equal((true, 7, "Top"), (canvas.overrideSorting, canvas.sortingOrder, canvas.sortingLayerName));
        // A plain GameObject gets a SortingGroup instead of a Canvas.
        var group = SortingOrder.Begin(new GameObject("Sprite"), 3, "Top").GetComponent<UnityEngine.Rendering.SortingGroup>();
        Assert.Equal((3, "Top"), (group.sortingOrder, group.sortingLayerName));
    }

    [Fact]
    public void ColourSetterExtensionsFontLoaderAndVersionNumberFillTheirGraphics()
    {
        NewRun.Start(NewRun.Dir());
        var config = Resources.Load<OMPConfig>("OMP");
        Image image = null;
        Text version = null;
        OMPApp app = null;
        Lib.Scene(() =>
        {
            app = Lib.Add<OMPApp>("App", null, ("config", config));
            image = Lib.Add<Image>("Swatch");
            image.gameObject.AddComponent<UIColorSetter>().Index = 1;
            Lib.Add<FontLoader>("Fonts").Fonts.Add(new Font { name = "Roboto" });
            version = Lib.Add<Text>("Version");
            Host.Set(version.gameObject.AddComponent<VersionNumber>(), "label", version);
        });
        // The app is disabled before the first frame, and the assertions then check the swatch
        // colour, the version label and the font label.
        app.enabled = false;
        Host.Frame();
        Assert.Equal(config.UXColors[1], image.color);
        Assert.Equal("V " + Application.version, version.text);
        var font = GameObject.FindObjectOfType<FontLoader>().transform.Find("Roboto").GetComponent<Text>();
        // The font loader creates a child named after each font, showing the font name in clear
        // colour.
        Assert.Equal(("Roboto", "Roboto", Color.clear), (font.font.name, font.text, font.color));

        var label = Lib.Add<Text>("Label");
        label.text = "abcd";
        label.fontSize = 20;
        Assert.Equal(new Vector2(90, 24), label.SetPreferredSize(5));
        var sprite = new Sprite();
        // The sprite's bounds are set directly so that its aspect is 2:1.
        Host.Set(sprite, "m_Bounds", new Bounds { size = new Vector3(2, 1, 0) });
        image.rectTransform.sizeDelta = new Vector2(50, 40);
        image.SetSpriteMatchingAspect(sprite);
        // Matching aspect keeps the 40 height and sets the width to 40*2/1 = 80.
        Near(new Vector2(80, 40), image.rectTransform.sizeDelta);
    }

    [Theory]
    [InlineData(640, 0, 640, 1137)]
    [InlineData(0, 320, 720, 1280)]
    [InlineData(0, 480, 1080, 1920)]
    public void ScreenSettersScaleTheResolution(int scale, int dpi, int width, int height)
    {
        Host.Reset();
        // A positive scale selects the resolution setter; otherwise the DPI setter is used.
        if (scale > 0)
            Lib.Add<ScreenResolutionSetter>("Setter").Scale = scale;
        else
            Lib.Add<ScreenDPISetter>("Setter").dpi = dpi;
        Host.Frame();
        // Both setters are also expected to set the frame rate to 60.
        Assert.Equal((width, height, 60), (Screen.width, Screen.height, Application.targetFrameRate));
    }
}
