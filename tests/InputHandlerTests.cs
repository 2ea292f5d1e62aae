/*
 * Checks the input helper components by sending simulated clicks, presses, hovers, drags and keys
 * to plain GameObjects. Callbacks are recorded into strings or counters. Timings assume 60 frames
 * a second. The AudioPlay and drag-and-drop tests build small scenes and check which clip plays
 * and where the dragged item ends up.
 */
using System.Linq;
using SYLELIX;
using UnityEngine;
using Xunit;

public class InputHandlerTests
{
    static GameObject Target()
    {
        // Each target gets a fresh run, so no listeners or saved data carry over between tests.
        NewRun.Start(NewRun.Dir());
        return new GameObject("Target");
    }

    [Fact]
    public void ClickHandlerAddsListenersAndSetReplacesThem()
    {
        var target = Target();
        string calls = "";
        // Add appends listeners, so the first click calls both; Set replaces them, so the second
        // click calls only "c", giving "abc".
        ClickHandler.Add(target, () => calls += "a");
        ClickHandler.Add(target, () => calls += "b");
        Host.Click(target);
        ClickHandler.Set(target, () => calls += "c");
        Host.Click(target);
        Assert.Equal("abc", calls);
    }

    [Theory]
    [InlineData(5, 1)]
    [InlineData(25, 0)]
    public void DoubleClickHandlerFiresOnASecondClickWithinItsDelay(int framesBetween, int expected)
    {
        var target = Target();
        int calls = 0;
        // With a 0.3 s delay, clicks 5 frames (about 0.08 s) apart fire once, and clicks 25 frames
        // (about 0.42 s) apart do not.
        DoubleClickHandler.Add(target, () => calls++, 0.3f);
        Host.Frame();
        Host.Click(target);
        Host.Frames(framesBetween);
        Host.Click(target);
        Assert.Equal(expected, calls);
    }

    [Theory]
    [InlineData(19, 0)]
    [InlineData(60, 1)]
    public void LongPressHandlerFiresOnceAfterItsDuration(int framesHeld, int expected)
    {
        var target = Target();
        int calls = 0;
        // The 0.35 s press is not reached after 19 frames (about 0.32 s); 60 frames fire it once,
        // and 30 more frames show no repeat.
        LongPressHandler.Add(target, () => calls++, 0.35f);
        Host.PointerDown(target);
        Host.Frames(framesHeld);
        Host.PointerUp(target);
        Host.Frames(30);
        Assert.Equal(expected, calls);
    }

    [Fact]
    public void HoverHandlerCallsOnEnterAndExit()
    {
        var target = Target();
        string calls = "";
        HoverHandler.Add(target, () => calls += "enter ", () => calls += "exit");
        Host.PointerEnter(target);
        Host.PointerExit(target);
        Assert.Equal("enter exit", calls);
    }

    [Fact]
    public void DragHandlerCallsBeginEachUpdateAndEnd()
    {
        var target = Target();
        string calls = "";
        DragHandler.Add(target, () => calls += "b", () => calls += "u", () => calls += "e");
        // A three-step drag calls begin once, update once per step and end once, giving "buuue".
        Host.Drag(target, new Vector2(100f, 0f), 3);
        Assert.Equal("buuue", calls);
    }

    [Theory]
    [InlineData(SYLELIX.EventType.OnStart)]
    [InlineData(SYLELIX.EventType.OnClick)]
    [InlineData(SYLELIX.EventType.OnDoubleClick)]
    [InlineData(SYLELIX.EventType.OnLongPress)]
    [InlineData(SYLELIX.EventType.OnHoverEnter)]
    public void AudioPlayPlaysItsKeyOnItsEvent(SYLELIX.EventType theEvent)
    {
        NewRun.Start(NewRun.Dir());
        AudioPlay play = null;
        Host.RegisterScene("audio", () =>
        {
            new GameObject("Audio").AddComponent<SYLELIX.Audio>().clips.Add(AudioClip.Create("pop", 44100, 1, 44100, false));
            play = new GameObject("Button").AddComponent<AudioPlay>();
            play.key = "pop";
            play.theEvent = theEvent;
        });
        Host.LoadScene(0);
        var target = play.gameObject;
        Host.Frame();
        // Only OnStart plays on the first frame; the others stay silent until their event is sent.
        Assert.Equal(theEvent == SYLELIX.EventType.OnStart, Playing("pop"));
        switch (theEvent)
        {
            case SYLELIX.EventType.OnClick: Host.Click(target); break;
            case SYLELIX.EventType.OnDoubleClick: Host.Click(target); Host.Click(target); break;
            case SYLELIX.EventType.OnLongPress: Host.PointerDown(target); Host.Frames(30); break;
            case SYLELIX.EventType.OnHoverEnter: Host.PointerEnter(target); break;
        }
        Assert.True(Playing("pop"));
    }

    static bool Playing(string clip)
    {
        // Searches every active AudioSource in the scene, not just those under an Audio instance.
        return Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.clip.name == clip);
    }

    [Fact]
    public void EventOnKeyDownFiresOnceOnItsKey()
    {
        var target = Target();
        int calls = 0;
        // Other keys are ignored, and holding Space for three frames fires the callback only once.
        EventOnKeyDown.Begin(target, KeyCode.Space, () => calls++);
        Host.PressKey(KeyCode.Return);
        Host.Frame();
        Assert.Equal(0, calls);
        Host.PressKey(KeyCode.Space);
        Host.Frames(3);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void OpenURLOpensItsUrlOnClick()
    {
        var target = Target();
        target.AddComponent<OpenURL>().url = "https://example.org/";
        Host.Click(target);
        Assert.Equal(new[] { "https://example.org/" }, Host.OpenedUrls);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void UIDraggableLandsOnAnAcceptingDroppableOrReturns(bool accept)
    {
        NewRun.Start(NewRun.Dir());
        var canvas = SylelixUiTests.Rect("Canvas");
        canvas.gameObject.AddComponent<Canvas>();
        var from = SylelixUiTests.Rect("From", canvas);
        var to = SylelixUiTests.Rect("To", canvas);
        // The sibling "Other" stays under "From", so childCount is 1 when the item moved and 2
        // when it came back.
        SylelixUiTests.Rect("Other", from);
        var item = SylelixUiTests.Rect("Item", from);
        item.anchoredPosition = new Vector2(10f, 20f);
        UIDroppable dropped = null;
        UIDraggable.Begin(item.gameObject, d => dropped = d);
        // The droppable's predicate decides acceptance, and the draggable's callback receives the
        // accepting droppable or null.
        var droppable = UIDroppable.Begin(to.gameObject, d => accept);

        Host.Drag(item.gameObject, new Vector2(300f, 50f), 4, to.gameObject);
        Host.Frame();
        Assert.Same(accept ? to : from, item.parent);
        Assert.Same(accept ? droppable : null, dropped);
        // After the drop, the item's position, scale and alpha are restored to their values before
        // the drag.
        Assert.Equal(new Vector2(10f, 20f), item.anchoredPosition);
        Assert.Equal(Vector3.one, item.localScale);
        Assert.Equal(1f, item.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(accept ? 1 : 2, from.childCount);
    }
}
