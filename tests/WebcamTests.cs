/*
 * Tests the Webcam component against Host's simulated cameras, whose frames are 640x480. Setup
 * wires a RawImage as the component's output, StartCamera opens the back camera and Cycle moves to
 * the next device. After one frame the preview shows a centred crop with rotation and mirroring
 * applied. Capture requests a photo through a callback and runs one frame so it can arrive. The
 * photo tests read pixel colours, which encode frame coordinates, to check cropping, turning and
 * mirroring.
 */
using System;
using SYLELIX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WebcamTests
{
    static RawImage Setup()
    {
        Host.Reset();
        var output = new GameObject("Output").AddComponent<RawImage>();
        Host.Set(new GameObject("Webcam").AddComponent<Webcam>(), "output", output);
        return output;
    }

    static Texture2D Capture()
    {
        Texture2D photo = null;
        // The callback fires during the next frame, so photo stays null until Host.Frame has run.
        Webcam.Capture(t => photo = t);
        Host.Frame();
        return photo;
    }

    [Fact]
    public void StartsCyclesCapturesAndStopsTheCamera()
    {
        var output = Setup();
        Webcam.StartCamera(480, 480);
        Host.Frame();
        var back = (WebCamTexture)output.texture;
        Assert.Equal("Back Camera", back.deviceName);
        Assert.True(back.isPlaying);
        // The centred square crop of the 640-wide frame shows 480/640 = 0.75 of the width,
        // starting at (1-0.75)/2 = 0.125.
        Assert.Equal(new Rect(0.125f, 0f, 0.75f, 1f), output.uvRect);
        Assert.Equal(270f, output.transform.eulerAngles.z, 1e-3f);
        Assert.Equal(1f, output.transform.localScale.x);

        Webcam.Cycle();
        Host.Frame();
        var front = (WebCamTexture)output.texture;
        Assert.Equal("Front Camera", front.deviceName);
        Assert.True(front.isPlaying);
        Assert.False(back.isPlaying);
        Assert.Equal(90f, output.transform.eulerAngles.z, 1e-3f);
        // The front camera is mirrored with a negative x scale and is turned the other way, to 90
        // instead of 270.
        Assert.Equal(-1f, output.transform.localScale.x);
        var photo = Capture();
        Assert.Equal((480, 480), (photo.width, photo.height));

        Webcam.StopCamera();
        Assert.False(front.isPlaying);
        Webcam.Cycle();
        var wrapped = (WebCamTexture)output.texture;
        Assert.Equal("Back Camera", wrapped.deviceName);
        // Cycling while stopped still wraps from front back to the back camera but does not start
        // it.
        Assert.False(wrapped.isPlaying);
    }

    [Theory]
    [InlineData(1024, 480)]
    [InlineData(300, 300)]
    public void CaptureIsCroppedToTheSmallerOfRequestAndFrame(int requested, int size)
    {
        Setup();
        Webcam.StartCamera(requested, requested);
        Host.Frame();
        var photo = Capture();
        // A 1024 request is limited by the 480-pixel frame height, while 300 fits inside the frame
        // and is kept.
        Assert.Equal((size, size), (photo.width, photo.height));
    }

    // Corners of the 480x480 crop of the 640x480 frame (B/T bottom/top, L/R left/right) seen at the
    // photo's bottom-left, bottom-right and top-left: the crop turned clockwise by the angle, after
    // the mirror flip.
    [Theory]
    [InlineData(0, false, "BL BR TL")]
    [InlineData(90, false, "BR TR BL")]
    [InlineData(180, false, "TR TL BR")]
    [InlineData(270, false, "TL BL TR")]
    [InlineData(270, true, "TR BR TL")]
    public void CaptureTurnsTheFrameByTheDeviceAngleAndMirrors(int angle, bool front, string corners)
    {
        var output = Setup();
        Webcam.StartCamera(480, 480);
        if (front)
            Webcam.Cycle();
        ((WebCamTexture)output.texture).m_RotationAngle = angle;
        Host.Frame();
        var photo = Capture();

        var seen = new[] { photo.GetPixel(0, 0), photo.GetPixel(479, 0), photo.GetPixel(0, 479) };
        var names = corners.Split(' ');
        for (int i = 0; i < 3; i++)
        {
            // Red holds frame column over 640 and green frame row over 480, so R means column 559
            // and L column 80 of the crop, T row 479 and B row 0.
            Assert.Equal((names[i][1] == 'R' ? 559 : 80) / 640f, seen[i].r, 0.01f);
            Assert.Equal((names[i][0] == 'T' ? 479 : 0) / 480f, seen[i].g, 0.01f);
        }
    }

    // 640x480 crops x 80-559, y 0-359 of the frame and 480x640 x 80-719, y 0-479; a quarter turn
    // swaps the photo's sides. Its bottom-left and bottom-right show frame pixels x0,y0 and x1,y1.
    [Theory]
    [InlineData(640, 480, 90, false, 360, 480, 559, 0, 559, 359)]
    [InlineData(640, 480, 270, true, 360, 480, 559, 359, 559, 0)]
    [InlineData(480, 640, 270, false, 480, 640, 80, 479, 80, 0)]
    public void NonSquareCaptureIsTurnedWithItsSidesSwapped(int width, int height, int angle, bool front, int w, int h, int x0, int y0, int x1, int y1)
    {
        var output = Setup();
        Webcam.StartCamera(width, height);
        if (front)
            Webcam.Cycle();
        ((WebCamTexture)output.texture).m_RotationAngle = angle;
        Host.Frame();
        var photo = Capture();

        Assert.Equal((w, h), (photo.width, photo.height));
        Color bl = photo.GetPixel(0, 0), br = photo.GetPixel(w - 1, 0);
        // Each colour channel is compared within 0.01, about the step of one pixel in either axis.
        Assert.Equal(new[] { x0 / 640f, y0 / 480f, x1 / 640f, y1 / 480f }, new[] { bl.r, bl.g, br.r, br.g }, (a, b) => Math.Abs(a - b) < 0.01f);
    }
}
