/*
 * Tests the SYLELIX UI view stack in the simulated host. Scene starts a fresh run and registers a
 * "ui" scene with a Canvas carrying the UI component. The scene also has background and foreground
 * layers and three inactive panels, a, b and popup, kept in statics for the tests to read. The
 * tests call UI's static Show, Hide, Back and Clear and step frames. They then read activeSelf,
 * anchored positions and CanvasGroup alpha to follow each transition. Component builds the
 * event-driven UI components and sets their private fields through Host.Set.
 */
using SYLELIX;
using UnityEngine;
using Xunit;

/// <summary>
/// Give a and b a component type, so Show&lt;T&gt; and Get&lt;T&gt; can find the panels by type.
/// </summary>
public class PanelA : MonoBehaviour { }
public class PanelB : MonoBehaviour { }

public class SylelixUiTests
{
    /// <summary>
    /// SetParent with false keeps the local values, and active lets panels start hidden until the
    /// UI shows them.
    /// </summary>
    internal static RectTransform Rect(string name, Transform parent = null, bool active = true)
    {
        var rect = new GameObject(name).AddComponent<RectTransform>();
        rect.SetParent(parent, false);
        rect.gameObject.SetActive(active);
        return rect;
    }

    static GameObject a, b, popup;
    static RectTransform background, foreground;

    static UI Scene(UITransition transition = UITransition.None, float duration = 0f)
    {
        NewRun.Start(NewRun.Dir());
        Host.RegisterScene("ui", () =>
        {
            var canvas = Rect("Canvas");
            canvas.gameObject.AddComponent<Canvas>();
            var ui = canvas.gameObject.AddComponent<UI>();
            ui.transitionIn = ui.transitionOut = transition;
            ui.transitionDuration = duration;
            ui.backgroundLayer = background = Rect("Background", canvas);
            ui.foregroundLayer = foreground = Rect("Foreground", canvas);
            a = Rect("A", canvas, false).gameObject;
            a.AddComponent<PanelA>();
            b = Rect("B", canvas, false).gameObject;
            b.AddComponent<PanelB>();
            popup = Rect("Popup", canvas, false).gameObject;
        });
        Host.LoadScene(0);
        return UI.Instance;
    }

    [Fact]
    public void ShowBackAndClearKeepLayersAndHistory()
    {
        Scene();
        // Show<PanelA> returns the component on a. Showing b hides a, and Back restores a. A popup
        // shown over a is closed by BackAny, and Clear hides everything.
        Assert.Same(a.GetComponent<PanelA>(), UI.Show<PanelA>());
        Host.Frames(2);
        UI.Show<PanelB>();
        Host.Frames(3);
        Assert.False(a.activeSelf);
        Assert.True(b.activeSelf);
        Assert.Same(b.GetComponent<PanelB>(), UI.Get<PanelB>());
        UI.Back();
        Host.Frames(3);
        Assert.True(a.activeSelf);
        Assert.False(b.activeSelf);
        UI.Show(popup, "Popup");
        Host.Frames(3);
        UI.BackAny();
        Host.Frames(3);
        Assert.False(popup.activeSelf);
        Assert.True(a.activeSelf);
        UI.Clear();
        Host.Frames(3);
        Assert.False(a.activeSelf);
    }

    /// <summary>
    /// Gives 0 to 1 progress for each transition. None uses the active state. Fade uses the view's
    /// alpha, and FadeLayer uses one minus the foreground's alpha. A slide uses one minus the
    /// offset as fractions of the screen size; for example, half a screen to the right gives 1 -
    /// 0.5 - 0 = 0.5.
    /// </summary>
    static float Progress(GameObject view, UITransition transition)
    {
        var position = ((RectTransform)view.transform).anchoredPosition;
        var size = UI.ScreenSize;
        switch (transition)
        {
            case UITransition.None: return view.activeSelf ? 1f : 0f;
            case UITransition.Fade: return view.GetComponent<CanvasGroup>().alpha;
            case UITransition.FadeLayer: return 1f - foreground.GetComponent<CanvasGroup>().alpha;
            default: return 1f - Mathf.Abs(position.x) / size.x - Mathf.Abs(position.y) / size.y;
        }
    }

    /// <summary>
    /// x and y give the direction a view slides out, such as Top upward and Left to the left. Part
    /// way through the hide, the view is half a screen along that direction, and fades stay at the
    /// origin.
    /// </summary>
    [Theory]
    [InlineData(UITransition.None, 0f, 0f)]
    [InlineData(UITransition.Fade, 0f, 0f)]
    [InlineData(UITransition.Top, 0f, 1f)]
    [InlineData(UITransition.Bottom, 0f, -1f)]
    [InlineData(UITransition.Left, -1f, 0f)]
    [InlineData(UITransition.Right, 1f, 0f)]
    [InlineData(UITransition.FadeLayer, 0f, 0f)]
    public void TransitionsRunTheirCourseAndCallBack(UITransition transition, float x, float y)
    {
        Scene(transition, 0.5f);
        var view = UI.Show(a);
        Host.Frames(40);
        bool hidden = false, shown = false;
        // The callbacks are set only after the first show has finished, so they record just the
        // hide and show below.
        view.onHideComplete = () => hidden = true;
        view.onShowComplete = () => shown = true;

        UI.Hide(a);
        Host.Frames(15);
        Assert.False(hidden);
        Assert.True(a.activeSelf);
        var position = ((RectTransform)a.transform).anchoredPosition;
        Assert.Equal(x * UI.ScreenSize.x / 2f, position.x, 1f);
        Assert.Equal(y * UI.ScreenSize.y / 2f, position.y, 1f);
        // None is skipped here because its progress is only ever 0 or 1.
        if (transition != UITransition.None) { Assert.InRange(Progress(a, transition), 0.3f, 0.7f); }
        Host.Frames(20);
        Assert.True(hidden);
        Assert.False(a.activeSelf);

        UI.Show(a);
        Host.Frames(15);
        Assert.False(shown);
        if (transition != UITransition.None) { Assert.InRange(Progress(a, transition), 0.3f, 0.7f); }
        Host.Frames(20);
        Assert.True(shown);
        Assert.Equal(1f, Progress(a, transition));
    }

    [Fact]
    public void APopupFadesTheBackgroundInAndOutOverTheCurrentView()
    {
        Scene(UITransition.None, 0.3f);
        // The background's alpha rises from 0 to 1 while the popup shows and falls back to 0 after
        // Back, and a stays active the whole time.
        var fader = background.GetComponent<CanvasGroup>();
        UI.Show(a);
        Host.Frames(20);
        Assert.Equal(0f, fader.alpha);
        UI.Show(popup, UILayers.Popup.ToString());
        Host.Frames(10);
        Assert.InRange(fader.alpha, 0.3f, 0.7f);
        Host.Frames(10);
        Assert.Equal(1f, fader.alpha);
        Assert.True(a.activeSelf);
        UI.Back(popup);
        Host.Frames(20);
        Assert.Equal(0f, fader.alpha);
        Assert.False(popup.activeSelf);
        Assert.True(a.activeSelf);
    }

    [Fact]
    public void AShowAskedDuringATransitionWaitsItsTurnAndTheDelay()
    {
        var ui = Scene(UITransition.Fade, 0.3f);
        // Show(b) is asked while a is still fading in. a fades in and then out, and b waits for
        // that and the 0.5 s delay before it appears fully opaque.
        ui.transitionDelay = 0.5f;
        UI.Show(a);
        UI.Show(b);
        Host.Frames(30);
        Assert.InRange(a.GetComponent<CanvasGroup>().alpha, 0.1f, 0.9f);
        Host.Frames(30);
        Assert.False(a.activeSelf);
        Assert.False(b.activeSelf);
        Host.Frames(40);
        Assert.True(b.activeSelf);
        Assert.Equal(1f, b.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void AViewsOwnTransitionOverridesTheUIsAndMayCross()
    {
        // a's own Fade replaces the UI's None, and its cross transition shows b while a is still
        // fading out. b uses None, so it gets no CanvasGroup.
        Scene(UITransition.None, 0.5f);
        var view = a.AddComponent<UIView>();
        Host.Set(view, "m_transitionIn", UITransition.Fade);
        Host.Set(view, "m_transitionOut", UITransition.Fade);
        Host.Set(view, "m_crossTransition", true);
        UI.Show(a);
        Host.Frames(40);
        UI.Show(b);
        Host.Frames(15);
        Assert.InRange(a.GetComponent<CanvasGroup>().alpha, 0.3f, 0.7f);
        Assert.True(b.activeSelf);
        Assert.Null(b.GetComponent<CanvasGroup>());
        Host.Frames(20);
        Assert.False(a.activeSelf);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void HideShowsThePreviousViewOnlyWhenAsked(bool showPrevious)
    {
        Scene();
        UI.Show<PanelA>();
        Host.Frames(2);
        UI.Show<PanelB>();
        Host.Frames(3);
        // Hiding b shows a again only when showPrevious is true.
        UI.Hide<PanelB>(showPrevious);
        Host.Frames(3);
        Assert.False(b.activeSelf);
        Assert.Equal(showPrevious, a.activeSelf);
    }

    /// <summary>
    /// Builds T on its own GameObject. view names the field to set to target, and layer is set only
    /// when not Default. EventHandler components are set to OnClick, so Host.Click triggers them.
    /// </summary>
    static T Component<T>(string view = null, GameObject target = null, UILayers layer = UILayers.Default) where T : MonoBehaviour
    {
        var component = new GameObject(typeof(T).Name).AddComponent<T>();
        if (view != null) { Host.Set(component, view, target); }
        if (layer != UILayers.Default) { Host.Set(component, "layer", layer); }
        if (component is SYLELIX.EventHandler) { ((SYLELIX.EventHandler)(object)component).theEvent = SYLELIX.EventType.OnClick; }
        return component;
    }

    [Fact]
    public void ShowHideAndToggleComponentsActOnTheirEvents()
    {
        Scene();
        var show = Component<UIShow>("view", a);
        // Runs on start after a 0.5 s delay, so a is still hidden after 20 frames and shown after
        // 35.
        show.theEvent = SYLELIX.EventType.OnStart;
        show.delay = 0.5f;
        var hide = Component<UIHide>("view", a);
        // The toggle shows popup on the Popup layer, which the popup's UIView then reports, and a
        // second click hides it again.
        var toggle = Component<UIShowToggle>("view", popup, UILayers.Popup);
        Host.Frames(20);
        Assert.False(a.activeSelf);
        Host.Frames(15);
        Assert.True(a.activeSelf);

        Host.Click(toggle.gameObject);
        Host.Frames(3);
        Assert.True(popup.activeSelf);
        Assert.Equal(UILayers.Popup.ToString(), popup.GetComponent<UIView>().layer);
        Host.Click(toggle.gameObject);
        Host.Click(hide.gameObject);
        Host.Frames(5);
        Assert.False(popup.activeSelf);
        Assert.False(a.activeSelf);
    }

    [Fact]
    public void BackHideButtonsAndActiveToggle()
    {
        Scene();
        var back = Component<UIBackButton>();
        var hide = Component<UIHideButton>("view", b);
        var toggle = Component<UIActiveToggle>();
        toggle.Target = popup;
        UI.Show(a);
        Host.Frames(2);
        UI.Show(b);
        UI.Show(popup, UILayers.Popup.ToString());
        Host.Frames(5);

        // The back button closes the popup and returns to b. The hide button hides b and returns
        // to a. UIActiveToggle flips its Target at once, with no frames in between.
        Host.Click(back.gameObject);
        Host.Frames(3);
        Assert.False(popup.activeSelf);
        Assert.True(b.activeSelf);
        Host.Click(hide.gameObject);
        Host.Frames(3);
        Assert.False(b.activeSelf);
        Assert.True(a.activeSelf);
        Host.Click(toggle.gameObject);
        Assert.True(popup.activeSelf);
        Host.Click(toggle.gameObject);
        Assert.False(popup.activeSelf);
    }

    [Fact]
    public void ActiveToggleOnStartWithoutTargetTogglesItsOwnObject()
    {
        // With no Target, the toggle acts on its own GameObject, which ends inactive.
        Scene();
        var toggle = Component<UIActiveToggle>();
        toggle.theEvent = SYLELIX.EventType.OnStart;
        Host.Frames(2);
        Assert.False(toggle.gameObject.activeSelf);
    }

    [Fact]
    public void OMPViewPlaysItsStatesAndDelaysTheHide()
    {
        Scene();
        var animator = a.AddComponent<Animator>();
        var view = a.AddComponent<OMPView>();
        Host.Set(view, "stateIn", "In");
        Host.Set(view, "stateOut", "Out");
        Host.Set(view, "stateOutDuration", 0.5f);
        // The Animator enters "In" as soon as the view is shown and "Out" as soon as it is hidden.
        // Deactivation waits for stateOutDuration, 0.5 s, so a is still active 25 frames later and
        // inactive 10 frames after that.
        UI.Show(a);
        Assert.Equal("In", animator.CurrentState);
        Host.Frames(3);
        UI.Hide(a);
        Assert.Equal("Out", animator.CurrentState);
        Host.Frames(25);
        Assert.True(a.activeSelf);
        Host.Frames(10);
        Assert.False(a.activeSelf);
    }
}
