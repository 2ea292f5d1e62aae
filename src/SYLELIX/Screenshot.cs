/*
 * Renders a camera off-screen at the end of a frame and copies the whole image, or a crop around a
 * given point, into a new Texture2D. That texture becomes lastScreenshot and is passed to the
 * per-call callback, then to OnScreenShotTaken. Saving writes PNG files, and GetScreenshot reads
 * one back.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace SYLELIX
{
    public class Screenshot : SingletonMono<Screenshot>
    {
        [SerializeField]
        private int Width = 720;

        [SerializeField]
        private int Height = 1280;

        private Vector2 textureSize = new Vector2(2048, 2048);

        public Action<Texture2D> OnScreenShotTaken;
        public Texture2D lastScreenshot;

        private bool lastScreenshotDirty;
        private string lastScreenshotPath;

        public void TakeScreenShot(Camera cam, Action<Texture2D> OnScreenShotReady = null)
        {
            StartCoroutine(ScreenShotHelper(cam, OnScreenShotReady, true));
        }

        public void TakeScreenShot(Camera cam, Vector2 screenPosition, Vector2 size, Action<Texture2D> OnScreenshotReady = null)
        {
            StartCoroutine(ScreenShotHelper(cam, OnScreenshotReady, false, screenPosition, size));
        }

        /// <summary>
        /// Sizes come from Width and Height, not the screen. sh is Height capped at textureSize.y
        /// (2048), and sw is sh × Width / Height, so 720×1280 renders at 720×1280 with k = 1.
        /// For a crop, position is the centre measured from the texture centre and size its extent,
        /// both scaled by k. Position (0,0) with size (200,100) gives w 200, h 100, x −100 + 360 =
        /// 260 and y −50 + 640 = 590.
        /// </summary>
        private IEnumerator ScreenShotHelper(Camera cam, Action<Texture2D> OnScreenShotReady, bool isFullScreen, Vector2 position = default(Vector2), Vector2 size = default(Vector2))
        {
            yield return new WaitForEndOfFrame();

            int w = Width;
            int h = Height;

            int x = 0;
            int y = 0;

            // scale render texture size
            float sf = (float)w / h;
            int sh = (int)Mathf.Min(h, textureSize.y);
            int sw = (int)(sh * sf);

            float k = (float)sh / h;
            w = sw;
            h = sh;
            size *= k;
            position *= k;

            if (!isFullScreen)
            {
                var pos = position;
                var p0 = pos - new Vector2(size.x, size.y) / 2;
                var p1 = pos + new Vector2(size.x, size.y) / 2;

                float minx = p0.x;
                float maxx = p1.x;
                float miny = p0.y;
                float maxy = p1.y;

                w = (int)(maxx - minx);
                h = (int)(maxy - miny);

                x = (int)minx + sw / 2;
                y = (int)miny + sh / 2;
            }

            // ReadPixels copies from the active RenderTexture, so rt is made active and rendered
            // into before reading. Both it and the camera target are cleared afterward.
            var rt = new RenderTexture(sw, sh, 24);
            RenderTexture.active = rt;

            cam.targetTexture = rt;
            cam.Render();

            var tex = new Texture2D(w, h, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(x, y, w, h), 0, 0);
            tex.Apply();
            RenderTexture.active = null;
            cam.targetTexture = null;

            // cleanup
            Destroy(rt);
            // Destroys the previous screenshot, so a texture kept from an earlier callback stops
            // being usable once the next one is taken.
            if (lastScreenshot != null)
                Destroy(lastScreenshot);

            // result
            lastScreenshot = tex;
            lastScreenshotDirty = true;

            // callbacks
            if (OnScreenShotReady != null)
            {
                OnScreenShotReady(tex);
                OnScreenShotReady = null;
            }

            if (OnScreenShotTaken != null)
            {
                OnScreenShotTaken(tex);
            }
        }

        public Texture2D GetScreenshot(string filename)
        {
            if (File.Exists(filename))
            {
                var fileContent = File.ReadAllBytes(filename);
                // The 2×2 size is a placeholder; LoadImage resizes the texture to the file's
                // dimensions.
                var newTexture = new Texture2D(2, 2);
                newTexture.LoadImage(fileContent);
                return newTexture;
            }
            return null;
        }

        /// <summary>
        /// The dirty flag makes repeated calls return the first saved path without writing again;
        /// filename is ignored until a new screenshot is taken.
        /// </summary>
        public string SaveLastScreenshotToDisk(string filename = null)
        {
            if (lastScreenshotDirty)
            {
                lastScreenshotDirty = false;
                lastScreenshotPath = SaveScreenshotToDisk(lastScreenshot, filename);
            }
            return lastScreenshotPath;
        }

        public string SaveScreenshotToDisk(Texture2D tex, string filename = null)
        {
            if (string.IsNullOrEmpty(filename))
            {
                filename = ScreenshotName(tex.width, tex.height);
            }

            var bytes = tex.EncodeToPNG();
            File.WriteAllBytes(filename, bytes);

            Debug.Log(string.Format("Took screenshot to: {0}", filename));

            return filename;
        }

        /// <summary>
        /// The name holds the size and a timestamp to the second, so two same-sized saves within
        /// one second write to the same file.
        /// </summary>
        private static string ScreenshotName(int width, int height)
        {
            return string.Format("{0}/screenshot_{1}x{2}_{3}.png",
                                 Application.persistentDataPath,
                                                width, height,
                                 System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
        }
    }
}
