// Stand-in for the Unity Ads service (UnityEngine.Advertisements). No ad network is reached: Show
// prints that an ad was shown and hands over what the viewer did, Finished unless host/ or a test
// set ViewerResult to Skipped or Failed.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool initialized;

        /// <summary>What the viewer does with the next ads.</summary>
        public static ShowResult ViewerResult = ShowResult.Finished;

        public static bool isShowing { get; private set; }

        public static void Initialize(string gameId, bool testMode) => initialized = true;

        public static bool IsReady(string placementId) => initialized;

        public static void Show(string placementId, ShowOptions options)
        {
            isShowing = true;
            Debug.Log("Ad shown (" + (placementId ?? "default") + "): " + ViewerResult);
            isShowing = false;
            options.resultCallback?.Invoke(ViewerResult);
        }

        internal static void Reset()
        {
            initialized = false;
            isShowing = false;
            ViewerResult = ShowResult.Finished;
        }
    }
}
