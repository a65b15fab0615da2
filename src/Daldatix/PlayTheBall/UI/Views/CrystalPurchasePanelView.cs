/*
 * Panel with a fixed background color whose one action requests a crystal reward ad, passing no
 * completion callback.
 */
using Daldatix.PlayTheBall.Advertisement;
using UnityEngine;

namespace Daldatix.PlayTheBall.UI.Views {

    public class CrystalPurchasePanelView : BaseUIView, IBackgroundView {
        public Color backgroundColor { get; } = new Color(0.5294118f, 0.5294118f, 0.5294118f, 0.6875f);

        public void WatchRewardAd() {
            AdvertisementController.instance.ShowCrystalRewardAd(null);
        }
    }
}
