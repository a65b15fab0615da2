/*
 * Wraps the SDK's static callbacks so the game can request one advert at a time and get a single
 * completion callback for it. Initialize registers the SDK event handlers; when initialization
 * finishes, preloading starts, and the initialized and preloaded flags are set along the way. Each
 * show call first claims currentSceneId through TrySetSceneId, which serves as the lock, then
 * installs a one-shot close or reward handler and asks the SDK to show the scene. That handler,
 * which a failure to show also runs, releases the lock and detaches itself.
 */
using UnityEngine;
using System;
using Together;

namespace Daldatix.PlayTheBall.Advertisement
{
    public abstract class BaseAdvertisementController : MonoBehaviour {
        public bool initialized { get; private set; }
        public bool preloaded { get; private set; }
        public string currentSceneId { get; private set; }

        /// <summary>
        /// The handlers are assigned before TGSDK.Initialize is called.
        /// </summary>
        protected void Initialize(string appId, bool debugMode = false) {
            Together.TGSDK.SDKInitFinishedCallback = (msg) => {
                initialized = true;
                Debug.Log("TGSDK initialized: " + msg);
                Together.TGSDK.PreloadAd();
            };
            Together.TGSDK.AdShowFailedCallback = (msg) => {
                Debug.LogError("Failed to show ad: " + msg);
                // The advert that holds the lock ends as closed or as not rewarded.
                var pending = TGSDK.AdCloseCallback ?? TGSDK.AdRewardFailedCallback;
                if (pending != null) {
                    pending(msg);
                }
            };
            Together.TGSDK.PreloadAdSuccessCallback = (msg) => {
                preloaded = true;
                Debug.Log("Ads preloaded: " + msg);
            };
            Together.TGSDK.PreloadAdFailedCallback = (msg) => {
                Debug.LogError("Failed to preload ad: " + msg);
            };
            Together.TGSDK.PlatformLoginFailedCallback = (msg) => {
                Debug.LogError("Failed to login platform: " + msg);
            };
            Together.TGSDK.PlatformRegisterFailedCallback = (msg) => {
                Debug.LogError("Failed to register platform: " + msg);
            };
            Together.TGSDK.SetDebugModel(debugMode);
            Together.TGSDK.Initialize(appId);
        }

        protected virtual void ShowAd(string sceneId, Action onClosed = null) {
            // When the lock can't be taken, onClosed still runs immediately, so callers always get
            // their completion.
            if (!TrySetSceneId(sceneId)) {
                Debug.LogError("Unable to show scene: " + sceneId);
                if (onClosed != null) {
                    onClosed();
                }
                return;
            }
            Action<string> finishedHandler = (str) => {
                if (onClosed != null) {
                    onClosed();
                }
                // Clearing currentSceneId releases the lock for the next advert. Clearing the
                // callback stops a later close from running this handler again.
                this.currentSceneId = null;
                TGSDK.AdCloseCallback = null;
            };
            TGSDK.AdCloseCallback = finishedHandler;
            TGSDK.ShowAd(sceneId);
        }

        protected virtual void ShowRewardAd(string sceneId, Action<bool> onClosed = null) {
            if (!TrySetSceneId(sceneId)) {
                Debug.LogError("Unable to show scene: " + sceneId);
                if (onClosed != null) {
                    onClosed(false);
                }
                return;
            }
            // A rewarded advert reports true through the success callback and false through the
            // failure callback; both paths release the lock.
            Action<string> onsuccess = (str) => {
                if (onClosed != null) {
                    onClosed(true);
                }
                this.currentSceneId = null;
                TGSDK.AdRewardSuccessCallback = null;
                TGSDK.AdRewardFailedCallback = null;
            };
            Action<string> onfail = (str) => {
                if (onClosed != null) {
                    onClosed(false);
                }
                this.currentSceneId = null;
                TGSDK.AdRewardSuccessCallback = null;
                TGSDK.AdRewardFailedCallback = null;
            };
            TGSDK.AdRewardSuccessCallback = onsuccess;
            TGSDK.AdRewardFailedCallback = onfail;
            TGSDK.ShowAd(sceneId);
        }

        /// <summary>
        /// Returns false if another advert holds the lock or the SDK says the scene can't be shown.
        /// Only a successful call sets currentSceneId, so a refused request never blocks later
        /// ones.
        /// </summary>
        bool TrySetSceneId(string sceneId) {
            if (currentSceneId != null) {
                Debug.LogError("Another advertisement is showing now.");
                return false;
            }
            if (!TGSDK.CouldShowAd(sceneId)) {
                return false;
            }
            this.currentSceneId = sceneId;
            return true;
        }
    }
}
