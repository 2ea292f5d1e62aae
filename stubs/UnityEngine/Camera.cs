/*
 * Stand-in for the Unity engine's Camera: Camera.main, projection of world points to the screen
 * and viewport (perspective with fieldOfView, or orthographic with orthographicSize) and Render,
 * which fills the target texture with the background colour; nothing else is drawn.
 */
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public Color backgroundColor = Color.black;
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;

        /// <summary>The first enabled camera tagged "MainCamera", else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                var cameras = FindObjectsOfType<Camera>();
                return cameras.FirstOrDefault(c => c.tag == "MainCamera") ?? cameras.FirstOrDefault();
            }
        }

        int PixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        int PixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        /// <summary>x and y run 0..1 across the view; z is the depth along the camera's forward axis.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = orthographic ? orthographicSize : p.z * (float)System.Math.Tan(fieldOfView * Mathf.PI / 360f);
            float halfWidth = halfHeight * PixelWidth / PixelHeight;
            return new Vector3((p.x / halfWidth + 1f) / 2f, (p.y / halfHeight + 1f) / 2f, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * PixelWidth, v.y * PixelHeight, v.z);
        }

        public void Render()
        {
            if (targetTexture != null)
            {
                System.Array.Fill(targetTexture.m_Pixels, backgroundColor);
            }
        }
    }
}
