/*
 * Routes the game's advert requests to the SDK base class and wraps each one so a waiting overlay
 * covers the screen while the advert runs and is removed when it closes. Rewarded requests get a
 * success flag: when it is true, crystals are added or a level's hint is unlocked, and then the
 * caller's callback runs. Forced requests only report that the advert closed.
 */
using UnityEngine;
using Together;
using Daldatix.PlayTheBall.UI;
using Daldatix.PlayTheBall.UI.Views;

namespace Daldatix.PlayTheBall.Advertisement
{
    public class AdvertisementController : BaseAdvertisementController {
        /// <summary>
        /// Cached on first access by searching the scene with FindObjectOfType. If no controller
        /// exists in the scene, the property returns null.
        /// </summary>
        static AdvertisementController _instance;
        public static AdvertisementController instance {
            get {
                if (_instance == null) {
                    _instance = FindObjectOfType<AdvertisementController>();
                }
                return _instance;
            }
        }

        const string kAppId = "YOUR_TGSDK_APP_ID";

        const string kCrystalRewardAdSceneId = "YOUR_CRYSTAL_REWARD_AD_SCENE_ID";
        const string kHintRewardAdSceneId = "YOUR_HINT_REWARD_AD_SCENE_ID";
        const string kForcedAdSceneId = "YOUR_FORCED_AD_SCENE_ID";

        const string kDataKey = "AdData";

        [Tooltip("每隔多少次游戏失败显示一次强制广告。")]
        public uint forcedAdPlayCount = 10;
        [Tooltip("每看一次激励广告获得的水晶数目。")]
        public uint crystalAdReward = 10;

        void Awake() {
            Initialize(kAppId);
        }

        public void ShowCrystalRewardAd(System.Action<bool> onClosed = null) {
            ShowRewardAd(kCrystalRewardAdSceneId, (success) => {
                if (success) {
                    // With the default reward of 10, each completed view adds 10 crystals. This
                    // happens before onClosed, so the caller already sees the new total.
                    PlayerManager.instance.crystals += crystalAdReward;
                }
                if (onClosed != null) {
                    onClosed(success);
                }
            });
        }

        public void ShowHintRewardAd(string levelName, System.Action<bool> onClosed = null) {
            ShowRewardAd(kHintRewardAdSceneId, (success) => {
                if (success) {
                    LevelManager.instance.PurchaseTipPath(levelName);
                }
                if (onClosed != null) {
                    onClosed(success);
                }
            });
        }

        public void ShowForcedAd(System.Action onClosed = null) {
            ShowAd(kForcedAdSceneId, onClosed);
        }

        protected override void ShowAd(string sceneId, System.Action onClosed = null) {
            // The overlay is pushed before the base call. When the base refuses a request, it
            // calls the callback at once, so the overlay is shown and then popped straight away.
            UIController.instance.Overlay<WaitingPanel>();
            base.ShowAd(sceneId, () => {
                // Runs on every close, including refusals, so the overlay is always dismissed
                // before the caller is told.
                UIController.instance.BackToLastView();
                if (onClosed != null) {
                    onClosed();
                }
            });
        }

        protected override void ShowRewardAd(string sceneId, System.Action<bool> onClosed = null) {
            // Works like ShowAd, but the success flag is passed through unchanged.
            UIController.instance.Overlay<WaitingPanel>();
            base.ShowRewardAd(sceneId, (success) => {
                UIController.instance.BackToLastView();
                if (onClosed != null) {
                    onClosed(success);
                }
            });
        }
    }
}
