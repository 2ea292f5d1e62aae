/*
 * Stand-in for the video ad service (Ads.ShowVideo, UnityEngine.Advertisements.ShowResult). No ad
 * network can be had: a "video" lasts one second of frames (unscaled time), then it is logged and
 * reports Finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
}

public static class Ads
{
    const float k_VideoLength = 1f;
    static readonly List<KeyValuePair<float, Action<ShowResult>>> s_Playing = new List<KeyValuePair<float, Action<ShowResult>>>();

    static Ads()
    {
        Host.AfterUpdate += () =>
        {
            foreach (var video in s_Playing.ToArray())
            {
                if (Time.unscaledTime >= video.Key)
                {
                    s_Playing.Remove(video);
                    Debug.Log("Ad: video shown");
                    if (video.Value != null)
                    {
                        video.Value(ShowResult.Finished);
                    }
                }
            }
        };
        Host.Resetting += s_Playing.Clear;
    }

    public static void ShowVideo(Action<ShowResult> callback)
    {
        s_Playing.Add(new KeyValuePair<float, Action<ShowResult>>(Time.unscaledTime + k_VideoLength, callback));
    }
}
