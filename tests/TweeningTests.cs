/*
 * Checks the Basics and Sequences tween components frame by frame: each test attaches the
 * component, wires its serialized target fields through Host.Set, then advances Host and compares
 * transform positions, directions and scales against the expected points of the timeline.
 */
using UnityEngine;
using Xunit;

public class TweeningTests
{
    /// <summary>
    /// Compares each component separately within 1e-3, so float error in tweened values does not
    /// fail the test.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.Equal(expected.x, actual.x, 1e-3f);
        Assert.Equal(expected.y, actual.y, 1e-3f);
        Assert.Equal(expected.z, actual.z, 1e-3f);
    }

    [Fact]
    public void BasicsMovesBothCubesRelativeAndBack()
    {
        Host.Reset();
        var cubeA = new GameObject("CubeA").transform;
        var cubeB = new GameObject("CubeB").transform;
        cubeA.position = new Vector3(1f, 1f, 1f);
        cubeB.position = new Vector3(0f, 0f, 5f);
        var basics = new GameObject("Basics").AddComponent<Basics>();
        Host.Set(basics, "cubeA", cubeA);
        Host.Set(basics, "cubeB", cubeB);

        Host.Frames(30);
        // After 30 frames cubeA is midway between its start (1,1,1) and (-1,3,1), an offset of
        // (-2,2,0).
        Near(new Vector3(-0.5f, 2.5f, 1f), cubeA.position);
        Host.Frames(30);
        Near(new Vector3(-1f, 3f, 1f), cubeA.position);
        // cubeB moves by the same (-2,2,0) offset from its own start (0,0,5).
        Near(new Vector3(-2f, 2f, 5f), cubeB.position);
        Host.Frames(60);
        // After 60 more frames both cubes are back at their starting positions.
        Near(new Vector3(1f, 1f, 1f), cubeA.position);
        Near(new Vector3(0f, 0f, 5f), cubeB.position);
        Host.Frames(60);
        // Another 60 frames carries cubeA out to the offset point again.
        Near(new Vector3(-1f, 3f, 1f), cubeA.position);
    }

    [Fact]
    public void SequencesPlaysItsTimelineBackAndForthFourTimes()
    {
        Host.Reset();
        var target = new GameObject("Target").transform;
        var sequences = new GameObject("Sequences").AddComponent<Sequences>();
        Host.Set(sequences, "target", target);

        Host.Frames(60);
        Near(new Vector3(3f, 2f, 0f), target.position);
        Near(new Vector3(0.7071f, 0f, -0.7071f), target.forward);
        Assert.Equal(1f, target.localScale.y, 1e-3f);
        Host.Frames(60);
        // After 120 frames the forward play ends at (4,2,0) with y scale 0.2.
        Near(new Vector3(4f, 2f, 0f), target.position);
        Assert.Equal(0.2f, target.localScale.y, 1e-3f);
        Host.Frames(120);
        // The next 120 frames play it backwards to the start pose.
        Near(Vector3.zero, target.position);
        Near(Vector3.forward, target.forward);
        Assert.Equal(1f, target.localScale.y, 1e-3f);
        Host.Frames(120);
        Near(new Vector3(4f, 2f, 0f), target.position);
        Host.Frames(180);
        // Frames 360 to 480 play the fourth pass back to the start; the check at 540 and the later
        // one at 600 show no fifth pass begins.
        Near(Vector3.zero, target.position);
        Assert.Equal(1f, target.localScale.y, 1e-3f);
        Host.Frames(60);
        Near(Vector3.zero, target.position);
    }
}
