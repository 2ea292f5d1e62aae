/*
 * Tests for the motion helpers: TranslationHandler easing each translation type and pausing,
 * TranslationEvent repeat modes and AutoTranslate. Child builds a child under a parent at x 10,
 * scaled by 2 and turned 90° about y, so local, world and forward motion give different results.
 * Run advances one frame and then updates the handler; the expected values assume 30 frames make
 * half of a 1-second duration.
 */
using UnityEngine;
using Xunit;

public class MotionTests
{
    static Transform s_Parent;

    static Transform Child()
    {
        s_Parent = new GameObject("Parent").transform;
        s_Parent.position = new Vector3(10, 0, 0);
        s_Parent.localScale = Vector3.one * 2;
        var child = new GameObject("Child").transform;
        child.SetParent(s_Parent, false);
        child.localEulerAngles = new Vector3(0, 90, 0);
        return child;
    }

    /// <summary>
    /// Reads the value a type changes: world euler angles, local scale, or position relative to the
    /// parent.
    /// </summary>
    static Vector3 Measure(Transform t, TranslationType type)
    {
        // Position types are measured from the parent, so the parent's x of 10 cancels out.
        return type == TranslationType.Rotation ? t.eulerAngles : type == TranslationType.Scale ? t.localScale : t.position - s_Parent.position;
    }

    static void Run(TranslationHandler handler, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Host.Frame();
            handler.Update();
        }
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 0.05f, expected + " != " + actual);
    }

    [Theory]
    [InlineData(TranslationType.PositionForward, false, 3, 4, 0, 10, 0, 0)]
    [InlineData(TranslationType.Position, false, 0, 2, 0, 0, 4, 0)]
    [InlineData(TranslationType.Position, true, 0, 2, 0, 0, 2, 0)]
    [InlineData(TranslationType.Rotation, false, 0, 45, 0, 0, 45, 0)]
    [InlineData(TranslationType.Scale, true, 1, 1, 1, 1, 1, 1)]
    public void TranslationHandlerEasesEachTypeByItsAmount(TranslationType type, bool world, float ax, float ay, float az, float dx, float dy, float dz)
    {
        Host.Reset();
        var child = Child();
        // The start value is stored so that each case checks only the change.
        var start = Measure(child, type);
        var handler = new TranslationHandler();
        // PositionForward moves by the amount's length, 5, along the child's forward, which is +x
        // after the 90° turn, and the parent's scale doubles this to 10; a local (0,2,0) likewise
        // becomes 4, while a world-space move stays 2.
        handler.Play(new TranslationData { transform = child, type = type, ease = Easings.Functions.Linear, amount = new Vector3(ax, ay, az), duration = 1f, worldSpace = world });
        Run(handler, 30);
        // The 30 paused frames must not move the object, so it is still at the halfway point.
        handler.Pause(true);
        Run(handler, 30);
        Near(start + new Vector3(dx, dy, dz) / 2, Measure(child, type));
        handler.Pause(false);
        // The 40 frames run past the end, so the object must stop at the full amount.
        Run(handler, 40);
        Near(start + new Vector3(dx, dy, dz), Measure(child, type));
    }

    [Theory]
    [InlineData(TranslationRepeatType.None, 2, 2)]
    [InlineData(TranslationRepeatType.Loop, 1, 0.5f)]
    [InlineData(TranslationRepeatType.PingPong, 1, 0.5f)]
    [InlineData(TranslationRepeatType.Continuous, 3, 4.5f)]
    public void TranslationEventRepeatsAsItsRepeatTypeSays(TranslationRepeatType repeat, float y15, float y225)
    {
        Host.Reset();
        var t = new GameObject("Moving").transform;
        var ev = new TranslationEvent().Play(new TranslationData { transform = t, type = TranslationType.Position, amount = new Vector3(0, 2, 0), duration = 1f, repeat = repeat });
        // Frame 90 is 1.5 s and frame 135 is 2.25 s into the motion.
        for (int i = 1; i <= 135; i++)
        {
            Host.Frame();
            ev.Update();
            if (i == 90)
                Assert.Equal(y15, t.position.y, 0.05f);
        }
        // At 2.25 s: None stays at 2; Loop is a quarter into a new run at 0.5; PingPong is rising
        // again at 0.5; Continuous keeps adding 2 per second, giving 4.5.
        Assert.Equal(y225, t.position.y, 0.1f);
        // Only non-repeating motion is expected to have stopped.
        Assert.Equal(repeat != TranslationRepeatType.None, ev.IsPlaying);
    }

    [Fact]
    public void AutoTranslatePlaysOnItsObject()
    {
        Host.Reset();
        var begun = new GameObject("Begun").transform;
        // Quadratic ease-in over 0.5 s: after 15 frames t = 0.5 and the eased value is 0.25,
        // giving a scale of 1 + 0.25 = 1.25.
        AutoTranslate.Begin(begun, TranslationType.Scale, Easings.Functions.QuadraticEaseIn, Vector3.one, 0.5f);
        Host.Frames(15);
        Assert.Equal(1.25f, begun.localScale.x, 0.05f);
        Host.Frames(30);
        Assert.Equal(2f, begun.localScale.x, 0.01f);
    }
}
