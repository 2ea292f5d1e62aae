/*
 * Streams a device camera into a RawImage and takes still photos from it through static calls on a
 * singleton. StartCamera stores the requested size, builds a WebCamTexture for the current device
 * index and plays it. Update keeps the image rotated, mirrored and centre-cropped, and recomputes
 * croppedResolution. Capture copies that cropped region into a new Texture2D. m_playing records
 * whether the camera should run, so a texture rebuilt by Cycle resumes or stays stopped to match.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SYLELIX;

namespace SYLELIX
{
  public class Webcam : SYLELIX.SingletonMono<Webcam>
  {
    public static void StartCamera(int width, int height)
    {
      Instance.StartPhotoMode(width, height);
    }

    public static void StopCamera()
    {
      Instance.StopPhotoMode();
    }

    public static void Capture(System.Action<Texture2D> onFinished)
    {
      Instance.TakePhoto(onFinished);
    }

    public static void Cycle()
    {
      Instance.CycleCamera();
    }

    [SerializeField]
    private int cameraIndex;

    [SerializeField]
    RawImage output;

    [SerializeField]
    WebCamTexture camTexture;

    [SerializeField]
    Vector2 requestedResolution;

    [SerializeField]
    Vector2 croppedResolution;

    [SerializeField]
    Vector2 camResolution;

    void InitCamera(int w, int h)
    {
      this.requestedResolution = new Vector2(w,h);
      UpdateCameraIndex();
    }

    void Update()
    {
      UpdateCamera();
    }

    [SerializeField]
    bool m_VerticalMirror = false;

    bool m_playing;

    [SerializeField]
    WebCamDevice[] devices;

    void UpdateCamera()
    {
      if(camTexture == null) return;
      if(!camTexture.isPlaying) return;

      // Set the camera to correct position
      output.transform.eulerAngles = new Vector3(0, 0, -camTexture.videoRotationAngle);
      output.transform.localScale = new Vector3(VerticalMirror, 1, 1);

      // Correcting the texture to not be stretched
      float aspect = ((float)camTexture.width / camTexture.height);
      // The visible UV width is height over width, centred; for 1280x720 it is 0.5625 starting at
      // 0.21875, which shows a 720x720 square.
      output.uvRect = new Rect((1f - (1f / aspect)) / 2, 0, 1f / aspect, 1);
      CalculateActualRes();
    }

    void UpdateCameraIndex()
    {
      if(camTexture != null)
      {
        camTexture.Stop();
        Destroy(camTexture);
      }
      camTexture = new WebCamTexture(
        Util.HasIndex(WebCamTexture.devices, this.cameraIndex)
        ? WebCamTexture.devices[this.cameraIndex].name
        : string.Empty
          , (int)requestedResolution.x
          , (int)requestedResolution.y
          , 30
      );

      // Set the UI Raw image to display the webcam
      output.texture = camTexture;

      // A new texture starts stopped and is played only if m_playing is set. During StartPhotoMode
      // this still holds the earlier state, and StartPhotoMode plays the texture afterwards.
      if(m_playing != camTexture.isPlaying)
      {
        if(m_playing)
          camTexture.Play();
        else
          camTexture.Stop();
      }
    }

    int VerticalMirror
    {
      get
      {
        // The device flag and the inspector flag each flip the sign, so when both are set they
        // cancel out to 1.
        return (camTexture.videoVerticallyMirrored ? -1 : 1) * (m_VerticalMirror ? -1 : 1 );
      }
    }

    void CalculateActualRes()
    {
      camResolution = new Vector2(camTexture.width, camTexture.height);
      // For example, requesting 640x480 with a 1280x720 feed gives aspect 0.75, min 480 and a
      // 480x360 crop, while requesting 480x640 gives 640x480.
      var aspect = requestedResolution.y / requestedResolution.x;

      float min = Mathf.Min(new float[]{ requestedResolution.x, requestedResolution.y, camTexture.width, camTexture.height });
      this.croppedResolution = (aspect > 1)
      ? new Vector2(min * aspect, min)
      : new Vector2(min, min * aspect);
    }

    void CycleCamera()
    {
      int newCameraIndex = this.cameraIndex + 1;
      // Wraps back to device 0; with a single device at index 0, nothing is stopped or rebuilt.
      if(newCameraIndex >= WebCamTexture.devices.Length) newCameraIndex = 0;

      if(newCameraIndex != this.cameraIndex)
      {
        if(camTexture != null &&camTexture.isPlaying )
        {
          camTexture.Stop();
        }

        this.cameraIndex = newCameraIndex;
        this.UpdateCameraIndex();
      }
    }

    void StartPhotoMode(int w, int h)
    {
      InitCamera(w, h);
      if(camTexture != null && !camTexture.isPlaying)
      {
        camTexture.Play();
      }
      m_playing = true;
    }

    void TakePhoto(System.Action<Texture2D> onFinished)
    {
      StartCoroutine(TakePhotoRoutine(onFinished));
    }

    void StopPhotoMode()
    {
      if(camTexture != null && camTexture.isPlaying)
      {
        camTexture.Stop();
      }
      m_playing = false;
    }

    IEnumerator TakePhotoRoutine(System.Action<Texture2D> onFinished)
    {
      yield return new WaitForEndOfFrame();

      int w = (int)croppedResolution.x;
      int h = (int)croppedResolution.y;
      float aspect = ((float)camTexture.width / camTexture.height);
      // Uses the same centring as uvRect, in pixels: a 1280x720 feed gives an offset of 280.
      int offsetX = (int)((1f - (1f / aspect)) / 2 * camTexture.width);

      var result = new Texture2D(2, 2);
      result.Resize(w, h);
      if(Mathf.Abs(camTexture.videoRotationAngle) % 180 == 90)
        result.Resize(h, w);
      var pixels = camTexture.GetPixels(offsetX, 0, w, h);
      // Pixels are reordered for the device rotation angle, with X flipped when the displayed
      // image is mirrored.
      result.SetPixels(RotateMatrix(pixels, result.width, w, camTexture.videoRotationAngle, VerticalMirror < 0, false));
      result.Apply();

      if(onFinished != null)
        onFinished(result);
    }

    Color[] RotateMatrix(Color[] source, int size, int width, int rotationAngle, bool flipX, bool flipY)
    {
      var rotated = new Color[source.Length];
      int height = source.Length / width;

      while(rotationAngle < 0) rotationAngle += 360;
      while(rotationAngle > 360) rotationAngle -= 360;

      // Walks the photo's grid, size wide: 90 and 270 swap x and y, 180 flips both axes, and any
      // other angle, 360 included, keeps only the requested flips.
      for(int x = 0; x < size; x++)
      {
        for(int y = 0; y < source.Length / size; y++)
        {
          int target = XY(x, y, size, 0, false, false);
          if(rotationAngle == 0)
            rotated[target] = source[XY(x, y, width, height, flipX, flipY)];
          else if(rotationAngle == 270)
            rotated[target] = source[XY(y, x, width, height, flipX, !flipY)];
          else if(rotationAngle == 90)
            rotated[target] = source[XY(y, x, width, height, !flipX, flipY)];
          else if(rotationAngle == 180)
            rotated[target] = source[XY(x, y, width, height, !flipX, !flipY)];
          else
            rotated[target] = source[XY(x, y, width, height, flipX, flipY)];
        }
      }

      return rotated;
    }

    int XY(int x, int y, int width, int height, bool flipX, bool flipY)
    {
      // Row-major index with optional mirroring; for width 4, (1,2) gives 9, and with flipX it
      // gives 10.
      return (flipX ? width - 1 - x : x) + (flipY ? height - 1 - y : y) * width;
    }
  }
}
