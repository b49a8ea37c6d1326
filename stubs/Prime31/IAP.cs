// Stand-in for the Prime31 billing plugin and the store behind it. The store knows a catalog of
// products with prices, answers a product request with the asked ones it knows (nothing while the
// device is offline), and answers every purchase unpaid with its failure text; only a test's own
// AnswerNextPurchase call sets another answer. Answers come on a later frame, through the
// plugin's manager object, as from the device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public class IAPProduct
    {
        public string productId;
        public string title;
        public string price;
        public string currencyCode;

        public string displayPrice
        {
            get { return "$" + price; }
        }

        public override string ToString()
        {
            return string.Format("<IAPProduct> ID: {0}, title: {1}, price: {2} {3}", productId, title, price, currencyCode);
        }
    }

    public static class IAP
    {
        public const string UnpaidText = "Purchase was not paid";

        private static readonly Dictionary<string, decimal> catalog = new Dictionary<string, decimal>
        {
            { "com.example.shooter.gold_chest", 0.99m },
            { "com.example.shooter.equip_pack", 4.99m }
        };

        private static Tuple<bool, string, string> nextAnswer;

        public static void init(string androidPublicKey)
        {
            GoogleIABManager.Answer(() => GoogleIABManager.RaiseBillingSupported());
        }

        public static void requestProductData(string[] androidProductIdentifiers, string[] iosProductIdentifiers, Action<List<IAPProduct>> completionHandler)
        {
            List<IAPProduct> products = Application.internetReachability == NetworkReachability.NotReachable ? null :
                androidProductIdentifiers.Where(catalog.ContainsKey).Select(id => new IAPProduct
                {
                    productId = id,
                    title = id.Substring(id.LastIndexOf('.') + 1),
                    price = catalog[id].ToString(CultureInfo.InvariantCulture),
                    currencyCode = "USD"
                }).ToList();
            GoogleIABManager.Answer(() => completionHandler(products));
        }

        public static void purchaseConsumableProduct(string productId, Action<bool, string, string> completionHandler)
        {
            Purchase(productId, completionHandler);
        }

        public static void purchaseNonconsumableProduct(string productId, Action<bool, string, string> completionHandler)
        {
            Purchase(productId, completionHandler);
        }

        /// <summary>
        /// A test's own call: how the store answers the next purchase.
        /// </summary>
        public static void AnswerNextPurchase(bool paid, string receiptOrError, string signature)
        {
            nextAnswer = Tuple.Create(paid, receiptOrError, signature);
        }

        private static void Purchase(string productId, Action<bool, string, string> completionHandler)
        {
            Tuple<bool, string, string> answer = nextAnswer ?? Tuple.Create(false, UnpaidText + ": " + productId, string.Empty);
            nextAnswer = null;
            GoogleIABManager.Answer(() => completionHandler(answer.Item1, answer.Item2, answer.Item3));
        }
    }

    public static class GoogleIAB
    {
        public static readonly List<string> ConsumedProducts = new List<string>();

        public static void consumeProduct(string sku)
        {
            ConsumedProducts.Add(sku);
        }
    }

    /// <summary>
    /// The plugin's manager object: it raises the store's answers on the frame after they come.
    /// </summary>
    public class GoogleIABManager : MonoBehaviour
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;

        private static GoogleIABManager instance;
        private readonly List<Action> answers = new List<Action>();

        internal static void Answer(Action answer)
        {
            if (instance == null)
            {
                instance = new GameObject("GoogleIABManager").AddComponent<GoogleIABManager>();
            }
            instance.answers.Add(answer);
        }

        internal static void RaiseBillingSupported()
        {
            if (billingSupportedEvent != null)
            {
                billingSupportedEvent();
            }
        }

        private void Update()
        {
            Action[] due = answers.ToArray();
            answers.Clear();
            foreach (Action answer in due)
            {
                answer();
            }
        }
    }
}
