/*
 * Buys crystal packs on Android through the current activity. Each public method passes a Java
 * method name and a ProductType to RawPurchase. RawPurchase allows one purchase at a time, using
 * _productType as the pending marker. DoPurchase shows a WaitingPanel, calls the Java method, and
 * clears the pending state if no result arrives within 3 seconds. WXPayCallback receives a result
 * code string, credits PlayerManager crystals for the pending type, and clears.
 */
using System.Collections;
using Daldatix.PlayTheBall.UI;
using Daldatix.PlayTheBall.UI.Views;
using UnityEngine;

namespace Daldatix.PlayTheBall.Purchase
{
    public class PurchaseController : MonoBehaviour
    {
        public PurchaseController instance { get; private set; }
        private AndroidJavaObject _jobj;
        /// <summary>
        /// None means idle; any other value is the purchase awaiting a result.
        /// </summary>
        private ProductType _productType;

        private void Awake()
        {
            instance = this;
            // UnityPlayer's static currentActivity is the running Android activity that receives
            // the purchase calls.
            var jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            _jobj = jclass.GetStatic<AndroidJavaObject>("currentActivity");
        }

        public void Purchase60Crystals()
        {
            RawPurchase("zhifu1", ProductType.Crystals_60);
        }

        public void Purchase135Crystals()
        {
            RawPurchase("zhifu2", ProductType.Crystals_135);
        }

        public void Purchase300Crystals()
        {
            RawPurchase("zhifu3", ProductType.Crystals_300);
        }

        public void Purchase660Crystals()
        {
            RawPurchase("zhifu4", ProductType.Crystals_660);
        }

        private void RawPurchase(string productName, ProductType type)
        {
            if (_productType != ProductType.None)
            {
                Debug.LogError("Another purchase is handling.");
                return;
            }

            StartCoroutine(DoPurchase(productName, type));
        }

        private IEnumerator DoPurchase(string productName, ProductType type)
        {
            UIController.instance.Overlay<WaitingPanel>();

            try
            {
                _jobj.Call(productName);
                // Marked pending only after the Java call returns without throwing.
                _productType = type;
            }
            catch (System.Exception e)
            {
                Debug.LogError("Failed to invoke purchase method: " + e);
                Clear();
                yield break;
            }

            // If no callback arrives within 3 seconds, the purchase is cleared. A later callback
            // then finds None, matches no case and credits nothing.
            yield return new WaitForSeconds(3);

            if (_productType != ProductType.None)
                Clear();
        }

        private void WXPayCallback(string strCode)
        {
            // Any code other than "0" counts as failure.
            if (strCode != "0")
            {
                Debug.LogError("Purchase failed.");
                Clear();
                return;
            }

            switch (_productType)
            {
                case ProductType.Crystals_60:
                    PlayerManager.instance.crystals += 60;
                    break;

                case ProductType.Crystals_135:
                    PlayerManager.instance.crystals += 135;
                    break;

                case ProductType.Crystals_300:
                    PlayerManager.instance.crystals += 300;
                    break;

                case ProductType.Crystals_660:
                    PlayerManager.instance.crystals += 660;
                    break;
            }

            Clear();
        }

        private void Clear()
        {
            _productType = ProductType.None;
            // Returning to the last view also removes the waiting overlay.
            UIController.instance.BackToLastView();
        }
    }
}
