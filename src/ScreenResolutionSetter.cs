/*
 * At Start, sets the target frame rate and a fullscreen resolution whose width is Scale and whose
 * height keeps the current aspect ratio.
 */
using UnityEngine;

public class ScreenResolutionSetter : MonoBehaviour {

  public int Scale = 640;
  public int FrameRate = 60;

  void Start()
  {
    Application.targetFrameRate = FrameRate;

    SetResolution(Scale, FrameRate);
  }

  public static void SetResolution(int pixelScale, int frameRate = 60)
  {
    float aspectRatio = (float)Screen.height / Screen.width;
    int w = pixelScale;
    // For example, Scale 640 on a 1080x1920 screen gives 640x1137, because the product is
    // truncated to int.
    int h = (int)(w * aspectRatio);
    Screen.SetResolution(w, h, true, frameRate);
    print(string.Format("Screen: ({0},{1}) {2} {3} ({4},{5}) {6}", Screen.width, Screen.height, aspectRatio, Screen.dpi, w, h, pixelScale));
  }
}
