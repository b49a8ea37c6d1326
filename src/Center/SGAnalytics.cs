/*
 * Analytics calls that do nothing but write formatted lines to the Unity log.
 */
using UnityEngine;

namespace DalriVex.Center
{
    /// <summary>
    /// The analytics facade: events go to the log.
    /// </summary>
    public static class SGAnalytics
    {
        public static void LogEvent(string category, string action, string label)
        {
            Debug.LogFormat("[Analytics] {0} / {1} / {2}", category, action, label);
        }

        /// <summary>
        /// Writes the product's id, price and currency code, then the order id and the zone,
        /// separated by slashes.
        /// </summary>
        public static void LogIAP(Prime31.IAPProduct product, string orderId, string zone)
        {
            Debug.LogFormat("[Analytics] IAP {0} {1} {2} / {3} / {4}", product.productId, product.price, product.currencyCode, orderId, zone);
        }
    }
}
