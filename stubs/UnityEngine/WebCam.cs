/*
 * Stand-in for the Unity engine's device cameras: WebCamDevice and WebCamTexture. Two devices
 * exist, "Back Camera" (rotated 90 degrees) and "Front Camera" (front-facing, rotated 270 degrees
 * and vertically mirrored). Each gives 640x480 frames of a fixed pattern: the pixel at x, y has
 * r = x / width, g = y / height, b = 0.5, a = 1.
 */
namespace UnityEngine
{
    public struct WebCamDevice
    {
        internal WebCamDevice(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public sealed class WebCamTexture : Texture
    {
        const string k_Front = "Front Camera";

        public static WebCamDevice[] devices
        {
            get { return new[] { new WebCamDevice("Back Camera"), new WebCamDevice(k_Front) }; }
        }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = string.IsNullOrEmpty(deviceName) ? devices[0].name : deviceName;
            m_Width = 640;
            m_Height = 480;
            m_RotationAngle = this.deviceName == k_Front ? 270 : 90;
        }

        internal int m_RotationAngle;

        public string deviceName { get; }
        public bool isPlaying { get; private set; }
        public int videoRotationAngle { get { return m_RotationAngle; } }
        public bool videoVerticallyMirrored { get { return deviceName == k_Front; } }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        /// <summary>The block's pixels, bottom row first.</summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var pixels = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    pixels[j * blockWidth + i] = new Color((float)(x + i) / width, (float)(y + j) / height, 0.5f);
                }
            }
            return pixels;
        }
    }
}
