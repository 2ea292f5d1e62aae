/*
 * Drives the sequencer, coroutine and auto-destroy helpers by stepping Host one frame at a time
 * and checks on which frame each action fires. Each test starts with Host.Reset, builds its
 * timeline, then either advances a fixed number of frames with Host.Frames or polls a condition
 * with RunFrame. The expected frame numbers put a 0.5 second wait 30 frames after the first frame,
 * so a wait of 0.5 fires on frame 31.
 */
using System.Collections;
using System.Collections.Generic;
using SYLELIX;
using UnityEngine;
using Xunit;

public class TimingTests
{
    /// <summary>
    /// Returns the 1-based frame on which done first reports true, checking only after each frame
    /// has run, or -1 if it is still false after limit frames.
    /// </summary>
    static int RunFrame(System.Func<bool> done, int limit = 600)
    {
        for (int frame = 1; frame <= limit; frame++)
        {
            Host.Frame();
            if (done()) { return frame; }
        }
        return -1;
    }

    [Fact]
    public void ASequenceWaitsThenRunsItsActionAfterTheRightNumberOfFrames()
    {
        Host.Reset();
        bool ran = false;
        Sequencer.Sequence().Wait(0.5f).Append(() => ran = true);
        // The action comes after a 0.5 second wait, so it is expected 30 frames after frame 1.
        Assert.Equal(31, RunFrame(() => ran));
    }

    [Fact]
    public void AppendedActionsRunInTurnAfterTheDelayAndTheirDurations()
    {
        Host.Reset();
        var times = new List<int>();
        Sequencer.Sequence().Delay(0.25f)
            .Append(() => times.Add(Time.frameCount), 0.5f)
            .Append(() => times.Add(Time.frameCount));
        Host.Frames(60);
        // The 0.25 delay puts the first action on frame 15, and its 0.5 duration holds the second
        // back 30 frames more, to frame 45.
        Assert.Equal(new[] { 15, 45 }, times);
    }

    [Fact]
    public void RepeatRunsTheActionsThatManyMoreTimesAtItsInterval()
    {
        Host.Reset();
        var times = new List<int>();
        Sequencer.Sequence().Append(() => times.Add(Time.frameCount)).Repeat(0.5f, 2);
        Host.Frames(200);
        // Repeat(0.5f, 2) gives three runs in all: frame 1, then 31 frames apart at 32 and 63.
        Assert.Equal(new[] { 1, 32, 63 }, times);
    }

    [Fact]
    public void RepeatRandomWaitsARandomIntervalWithinItsRange()
    {
        Host.Reset();
        var times = new List<float>();
        // Repeat(0f, 6) asks for six more runs, seven in all, and RepeatRandom then sets each gap
        // to a random value between 0.2 and 0.6.
        Sequencer.Sequence().Append(() => times.Add(Time.time)).Repeat(0f, 6).RepeatRandom(0.2f, 0.6f);
        Host.Frames(300);
        Assert.Equal(7, times.Count);
        var gaps = new HashSet<float>();
        for (int i = 1; i < times.Count; i++)
        {
            gaps.Add(times[i] - times[i - 1]);
            // The upper bound of 0.65 leaves 0.05 of slack above 0.6 for the gap to end on a frame
            // boundary.
            Assert.InRange(times[i] - times[i - 1], 0.2f, 0.65f);
        }
        // More than two distinct gaps shows that the interval is drawn again for each repeat
        // rather than once.
        Assert.True(gaps.Count > 2);
    }

    [Fact]
    public void WhileChecksAtItsIntervalUntilTheConditionHolds()
    {
        Host.Reset();
        int checks = 0;
        // The predicate turns true on its third call, so a count of exactly 3 after 60 frames
        // shows checking stops once it holds.
        Sequencer.While(() => ++checks == 3, 0.1f);
        Host.Frames(60);
        Assert.Equal(3, checks);
    }

    [Fact]
    public void KillStopsASequenceRunningOrNotYetStarted()
    {
        Host.Reset();
        int runs = 0, early = 0;
        var sequence = Sequencer.Sequence().Append(() => runs++).Repeat(0.1f);
        // Killed in the frame it was made, before its zero delay ran out, so early must stay 0.
        Sequencer.Invoke(() => early++, 0f).Kill();
        Host.Frames(30);
        // Repeating every 0.1 seconds, 30 frames allow a few runs; the range absorbs frame
        // rounding.
        Assert.InRange(runs, 3, 5);
        sequence.Kill();
        int killedAt = runs;
        Host.Frames(30);
        Assert.Equal(killedAt, runs);
        Assert.Equal(0, early);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RestartRunsTheSequenceAgainFromItsStart(bool killFirst)
    {
        Host.Reset();
        int runs = 0;
        var sequence = Sequencer.Sequence().Append(() => runs++, 0.5f).Repeat(0f);
        Host.Frames(10);
        if (killFirst) { sequence.Kill(); }
        sequence.Restart();
        Host.Frames(120);
        // The same total of 5 is expected whether or not the sequence was killed before Restart.
        Assert.Equal(5, runs);
    }

    [Fact]
    public void CoroutineHelperWaitResumesAfterItsSeconds()
    {
        Host.Reset();
        int resumedAt = 0;
        CoroutineHelper.Run(Resume(() => resumedAt = Time.frameCount));
        Host.Frames(60);
        // Either frame 30 or 31 is accepted for the 0.5 second wait.
        Assert.InRange(resumedAt, 30, 31);
    }

    static IEnumerator Resume(System.Action action)
    {
        yield return CoroutineHelper.Wait(0.5f);
        action();
    }

    [Fact]
    public void AutoDestroyDestroysItsObjectAfterTheDelay()
    {
        Host.Reset();
        var go = new GameObject("Short-lived");
        go.AddComponent<AutoDestroy>().Delay = 1f;
        // Unity's overloaded == reports a destroyed object as null, so this polls until the
        // component has destroyed its GameObject about one second later.
        Assert.InRange(RunFrame(() => go == null), 61, 63);
    }

    [Fact]
    public void KillAllStopsASequenceMadeInTheSameFrame()
    {
        Host.Reset();
        int runs = 0;
        Sequencer.Invoke(() => runs++, 0f);
        Sequencer.KillAll();
        Host.Frames(5);
        Assert.Equal(0, runs);
    }
}
