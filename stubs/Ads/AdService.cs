// Stand-in for the video ad network: a video shown is reported watched on the next frame.
using System;
using System.Collections;
using UnityEngine;

namespace Ads
{
    public static class AdService
    {
        public static IEnumerator ShowVideo(Action onWatched)
        {
            Debug.Log("ad video shown");
            yield return null;
            onWatched();
        }
    }
}
