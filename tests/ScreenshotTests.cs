/*
 * Tests Screenshot capture, cropping, saving and reading back in the simulated host. Setup points
 * JUICYBLOCKS_DATA at a new unique path and resets Host, so Application.persistentDataPath follows
 * it. It also creates a Screenshot component and a camera cleared to Sky. A TakeScreenShot call
 * yields nothing until the next Host.Frame. After that frame, the callback, OnScreenShotTaken and
 * lastScreenshot all hold the same texture, and every pixel must equal Sky.
 */
using System;
using System.IO;
using SYLELIX;
using UnityEngine;
using Xunit;

public class ScreenshotTests
{
    /// <summary>
    /// Each channel is a whole number of 255ths, so it fits exactly in 8-bit pixels and can be
    /// compared with Equal after a PNG round trip.
    /// </summary>
    static readonly Color Sky = new Color(51 / 255f, 102 / 255f, 153 / 255f);

    static Camera Setup(out Screenshot screenshot, out string dir)
    {
        Environment.SetEnvironmentVariable("JUICYBLOCKS_DATA", Path.Combine(Path.GetTempPath(), "media2-" + Guid.NewGuid().ToString("N")));
        Host.Reset();
        dir = Application.persistentDataPath;
        screenshot = new GameObject("Screenshot").AddComponent<Screenshot>();
        var cam = new GameObject("Camera").AddComponent<Camera>();
        cam.backgroundColor = Sky;
        return cam;
    }

    [Fact]
    public void TakesTheCameraImageSavesItAsPngAndReadsItBack()
    {
        var cam = Setup(out var screenshot, out var dir);
        Texture2D ready = null, taken = null;
        screenshot.OnScreenShotTaken = t => taken = t;
        screenshot.TakeScreenShot(cam, t => ready = t);
        // The capture happens on a later frame, so the callback has not run yet.
        Assert.Null(ready);
        Host.Frame();

        Assert.Same(ready, taken);
        Assert.Same(ready, screenshot.lastScreenshot);
        Assert.Equal((720, 1280), (ready.width, ready.height));
        Assert.All(ready.GetPixels(), c => Assert.Equal(Sky, c));
        // The camera's target texture is back to null once the capture is done.
        Assert.Null(cam.targetTexture);

        var path = screenshot.SaveScreenshotToDisk(ready);
        Assert.Equal(dir, Path.GetDirectoryName(path));
        // The file is written in the data folder, and its name starts with the image's width and
        // height.
        Assert.StartsWith("screenshot_720x1280_", Path.GetFileName(path));
        var back = screenshot.GetScreenshot(path);
        Assert.Equal((720, 1280), (back.width, back.height));
        Assert.Equal(ready.GetPixels(), back.GetPixels());
    }

    /// <summary>
    /// Worked numbers: at 720x1280 the crop is the size asked, 200x100, even around (250, -500). At
    /// 1152x2560 the render is capped at a height of 2048, a factor of 2048/2560 = 0.8, so the crop
    /// is 160x80.
    /// </summary>
    [Theory]
    [InlineData(720, 1280, 0f, 0f, 200f, 100f, 200, 100)]
    [InlineData(720, 1280, 250f, -500f, 200f, 100f, 200, 100)]
    [InlineData(1152, 2560, 0f, 0f, 200f, 100f, 160, 80)]
    public void CropAroundAPointHasTheScaledSize(int width, int height, float x, float y, float sizeX, float sizeY, int w, int h)
    {
        var cam = Setup(out var screenshot, out _);
        // Host.Set overwrites the Screenshot's Width and Height, which choose the size it renders
        // at.
        Host.Set(screenshot, "Width", width);
        Host.Set(screenshot, "Height", height);
        Texture2D crop = null;
        screenshot.TakeScreenShot(cam, new Vector2(x, y), new Vector2(sizeX, sizeY), t => crop = t);
        Host.Frame();

        Assert.Equal((w, h), (crop.width, crop.height));
        Assert.All(crop.GetPixels(), c => Assert.Equal(Sky, c));
    }

    /// <summary>
    /// Worked numbers: a height above 2048 is capped at 2048 and the width scales with it, giving
    /// 600*2048/2400 = 512 and 1440*0.8 = 1152.
    /// </summary>
    [Theory]
    [InlineData(600, 2400, 512)]
    [InlineData(1440, 2560, 1152)]
    public void FullShotAboveTheCapHasTheRenderedSizeFullyDrawn(int width, int height, int w)
    {
        var cam = Setup(out var screenshot, out _);
        Host.Set(screenshot, "Width", width);
        Host.Set(screenshot, "Height", height);
        screenshot.TakeScreenShot(cam);
        Host.Frame();

        Assert.Equal((w, 2048), (screenshot.lastScreenshot.width, screenshot.lastScreenshot.height));
        Assert.All(screenshot.lastScreenshot.GetPixels(), c => Assert.Equal(Sky, c));
    }

    [Fact]
    public void SaveLastScreenshotWritesOncePerNewShot()
    {
        var cam = Setup(out var screenshot, out var dir);
        string a = Path.Combine(dir, "a.png"), b = Path.Combine(dir, "b.png");
        int taken = 0;
        screenshot.OnScreenShotTaken = t => taken++;
        screenshot.TakeScreenShot(cam);
        Host.Frame();
        var first = screenshot.lastScreenshot;

        // The first save writes to a and returns it. A second save of the same shot returns a
        // again and writes nothing to b.
        Assert.Equal(a, screenshot.SaveLastScreenshotToDisk(a));
        Assert.Equal(a, screenshot.SaveLastScreenshotToDisk(b));
        Assert.False(File.Exists(b));

        screenshot.TakeScreenShot(cam, Vector2.zero, new Vector2(200f, 100f));
        Host.Frames(2);
        Assert.Equal(2, taken);
        // Unity's == reports a destroyed object as null, so the earlier texture was destroyed when
        // the new shot replaced it.
        Assert.True(first == null);
        // A new shot can be saved again, and the two files keep their own sizes.
        Assert.Equal(b, screenshot.SaveLastScreenshotToDisk(b));
        Assert.Equal((720, 1280), (screenshot.GetScreenshot(a).width, screenshot.GetScreenshot(a).height));
        Assert.Equal((200, 100), (screenshot.GetScreenshot(b).width, screenshot.GetScreenshot(b).height));
    }

    [Fact]
    public void GetScreenshotOfAMissingFileIsNull()
    {
        Setup(out var screenshot, out var dir);
        // A file that does not exist gives null.
        Assert.Null(screenshot.GetScreenshot(Path.Combine(dir, "missing.png")));
    }
}
