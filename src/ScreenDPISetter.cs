/*
 * Sets the frame rate at Start and, on screens denser than dpi, lowers the resolution to approach
 * that density; other screens keep their resolution.
 */
using UnityEngine;

public class ScreenDPISetter : MonoBehaviour
{
  public int dpi = 320;
  public int FrameRate = 60;

  void Start()
  {
    Application.targetFrameRate = FrameRate;
    if(Screen.dpi > dpi)
    {
      SetDPI(dpi, FrameRate);
    }
  }

  public static void SetDPI(int dpi, int frameRate = 60)
  {
    float aspectRatio = (float)Screen.height / Screen.width;
    // Screen.dpi is a float, so the ratio is not truncated; target 320 on a 480 dpi 1080x1920
    // screen gives 720 wide and about 1280 high.
    int w = (int)((dpi / Screen.dpi) * Screen.width);
    int h = (int)(w * aspectRatio);
    Screen.SetResolution(w, h, true, frameRate);
    print(string.Format("Screen: ({0},{1}) {2} {3} ({4},{5}) {6}", Screen.width, Screen.height, aspectRatio, Screen.dpi, w, h, dpi));
  }
}
