// Stand-in of Unity Ads (engine service): an ad service with no network, never ready, whose every show ends in Failed on a later frame.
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
            // The result comes when the ad closes, on a later frame, as from the service.
            var show = new GameObject("Advertisement " + placementId).AddComponent<AdShow>();
            show.result = result;
            show.callback = options == null ? null : options.resultCallback;
        }
    }

    class AdShow : MonoBehaviour {
        public ShowResult result;
        public Action<ShowResult> callback;

        void Start() {
            Debug.Log("Advertisement: " + name + " ended " + result);
            if (callback != null) callback(result);
            Destroy(gameObject);
        }
    }
}
