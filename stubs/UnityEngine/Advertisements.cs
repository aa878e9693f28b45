// Stand-in of Unity Ads (engine service): an ad service with no network, never ready, whose every show ends in Failed.
using System;

namespace UnityEngine.Advertisements {
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement {
        // Set only by tests: the result a shown ad ends with, and ads are ready once initialised. Null means no network.
        public static ShowResult? testResult;

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId) {
            isInitialized = true;
            Debug.Log("Advertisement: initialized " + gameId);
        }

        public static bool IsReady(string placementId) { return isInitialized && testResult != null; }

        public static void Show(string placementId, ShowOptions options) {
            ShowResult result = IsReady(placementId) ? testResult.Value : ShowResult.Failed;
            Debug.Log("Advertisement: " + placementId + " ended " + result);
            if (options != null && options.resultCallback != null) options.resultCallback(result);
        }
    }
}
