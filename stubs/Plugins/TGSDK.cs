// Stand-in for the Together ad SDK (TGSDK): it shows nothing and reports each advert watched to its end.
using System;
using System.Collections.Generic;

namespace Together
{
    public static class TGSDK
    {
        public static Action<string> SDKInitFinishedCallback, AdShowFailedCallback, PreloadAdSuccessCallback, PreloadAdFailedCallback,
            PlatformLoginFailedCallback, PlatformRegisterFailedCallback, AdCloseCallback, AdRewardSuccessCallback, AdRewardFailedCallback;
        // Scene ids of the adverts shown, for tests.
        public static readonly List<string> shownAds = new List<string>();
        static bool _preloaded;
        // A lost connection, for tests: a show then fails.
        public static bool offline;

        public static void SetDebugModel(bool debug) { }

        public static void Initialize(string appId)
        {
            SDKInitFinishedCallback?.Invoke(appId);
        }

        public static void PreloadAd()
        {
            _preloaded = true;
            PreloadAdSuccessCallback?.Invoke("");
        }

        public static bool CouldShowAd(string sceneId)
        {
            return _preloaded;
        }

        public static void ShowAd(string sceneId)
        {
            if (offline)
            {
                AdShowFailedCallback?.Invoke(sceneId);
                return;
            }
            shownAds.Add(sceneId);
            Action<string> reward = AdRewardSuccessCallback, close = AdCloseCallback;
            reward?.Invoke(sceneId);
            close?.Invoke(sceneId);
        }
    }
}
