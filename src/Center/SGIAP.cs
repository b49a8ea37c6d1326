/*
 * Wraps the Prime31 in-app purchase plugin for the store products listed in the settings of
 * SGCenter. Awake starts billing, and once billing is supported a coroutine keeps requesting
 * product data until the first full product list is cached. Static lookups and Buy read that
 * cache, so they work only after Awake has set the instance. A purchase result is passed through
 * checkPaymentFunction, which is RSA receipt verification by default, before the caller's callback
 * learns of success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Prime31;

namespace DalriVex.Center
{
    public class SGIAP : MonoBehaviour
    {
        static SGIAP instance;

        /// <summary>
        /// Cache keyed by full productId (bundle identifier, a dot, then the short name). It stays
        /// null until the first non-null store response, and later responses never replace it.
        /// </summary>
        Dictionary<string, IAPProduct> storeProducts;

        /// <summary>
        /// On success errorOrReceipt holds the store receipt JSON; on failure it holds the error
        /// text.
        /// </summary>
        public delegate void DBuyResult(bool result, IAPProduct product, string errorOrReceipt, string signature);
        public delegate void DRestoreResult(IAPProduct product);
        public delegate void DProductsReceived(Dictionary<string, IAPProduct> products);

        public delegate void DExternalCheckPayment(IAPProduct product, string storeReceiptOrError, string storeSignature, 
            System.Action<bool> callback);
        /// <summary>
        /// Awake sets this to VerifyAndroid, so any other checker must be assigned after Awake.
        /// </summary>
        public static DExternalCheckPayment checkPaymentFunction;

        public static event DProductsReceived OnProductsReceived;

        /// <summary>
        /// Set while a product request is in flight, so the polling coroutine does not send
        /// overlapping requests.
        /// </summary>
        bool requestingProductData = false;

        void Awake()
        {
            instance = this;
            checkPaymentFunction = new DExternalCheckPayment(VerifyAndroid);

            // Both handlers are declared as null first, so each anonymous method can refer to its
            // own variable and unsubscribe itself after it fires once.
            Action successInit = null;
            Action<string> errorInit = null;
            successInit = delegate ()
            {
                GoogleIABManager.billingSupportedEvent -= successInit;
                StartCoroutine(RequestProductDataCoroutine());
            };

            errorInit = delegate (string error)
            {
                GoogleIABManager.billingNotSupportedEvent -= errorInit;
                Debug.LogWarning("Biling is not supported on this device");
            };

            GoogleIABManager.billingSupportedEvent += successInit;
            GoogleIABManager.billingNotSupportedEvent += errorInit;

            IAP.init(SGCenter.instance.iapSettings.androidPublicKey);
        }

        /// <summary>
        /// Polls until the cache is filled: every 10 seconds with a network connection, every 30
        /// seconds without one. While a request is still pending, a round only waits.
        /// </summary>
        IEnumerator RequestProductDataCoroutine()
        {
            while (storeProducts == null)
            {
                if (!requestingProductData)
                    RequestProductData();

                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    yield return new WaitForSeconds(30f);
                }
                else
                {
                    yield return new WaitForSeconds(10f);
                }
            }
        }

        void RequestProductData(Action<List<IAPProduct>> callback = null)
        {
            string[] aProducts = SGCenter.instance.iapSettings.products;

            // Both store lists use the same prefixed ids. For example, a short name "gems" becomes
            // identifier plus ".gems".
            string[] iosProducts = aProducts.Select(p => Bundle.identifier + "." + p).ToArray();
            string[] androidProducts = aProducts.Select(p => Bundle.identifier + "." + p).ToArray();

            requestingProductData = true;

            Debug.Log("Requesting products...");
            IAP.requestProductData(androidProducts, iosProducts, delegate (List<IAPProduct> storeProducts)
            {
                if (storeProducts == null)
                {
                    Debug.LogWarning("Couldn't retrieve IAP from store");
                }
                else
                {
                    // Only the first successful list fills the cache and raises
                    // OnProductsReceived. Add throws if the list repeats a productId.
                    if (this.storeProducts == null)
                    {
                        this.storeProducts = new Dictionary<string, IAPProduct>();
                        foreach (IAPProduct product in storeProducts)
                        {
                            this.storeProducts.Add(product.productId, product);
                        }

                        Debug.Log("Products received: " + storeProducts.Count);
                        if (OnProductsReceived != null)
                            OnProductsReceived(this.storeProducts);
                    }
                }

                // Cleared before the callback runs, so a callback that requests again is not
                // blocked.
                requestingProductData = false;

                // The callback receives the raw store list, or null on failure, even when the
                // cache was already filled.
                if (callback != null)
                    callback(storeProducts);
            });
        }

        static string GetProductId(string name)
        {
            return Bundle.identifier + "." + name;
        }

        /// <summary>
        /// Takes the short name and returns null both before products arrive and for names the
        /// store did not return.
        /// </summary>
        public static IAPProduct GetProduct(string name)
        {
            if (instance.storeProducts == null)
                return null;

            if (!instance.storeProducts.ContainsKey(GetProductId(name)))
                return null;

            return instance.storeProducts[GetProductId(name)];
        }

        /// <summary>
        /// Returns null, not an empty sequence, until the first product list arrives.
        /// </summary>
        public static IEnumerable<IAPProduct> GetProducts()
        {
            if (instance.storeProducts == null)
                return null;

            return instance.storeProducts.Values;
        }

        public static string GetPrice(string name, string fallbackPrice = "")
        {
            IAPProduct p = GetProduct(name);
            if (p == null)
                return fallbackPrice;
            else
                return p.displayPrice;
        }

        public static void Buy(string productName, bool consumable, DBuyResult callback, string zone = "default")
        {
            IAPProduct product;
            product = GetProduct(productName);

            // The product is missing if the cache is empty or lacks the name. The cache is never
            // replaced once filled, so a new request helps only in the first case; otherwise the
            // exception below is thrown.
            if (product == null)
            {
                Debug.Log("No product info found for " + productName + ". Requesting again...");
                instance.RequestProductData(delegate(List<IAPProduct> storeProducts)
                {
                    if (storeProducts == null)
                    {
                        // A null list means the store request failed, and the caller gets a
                        // failure with the error "No connection".
                        Debug.LogError("Purchase fail. Still no connection for " + productName);
                        if (callback != null)
                            callback(false, null, "No connection", string.Empty);
                    }
                    else
                    {
                        product = GetProduct(productName);

                        if (product == null)
                        {
                            throw new Exception("Couldn't find product " + productName);
                        }

                        Buy(GetProduct(productName), consumable, callback, zone);
                    }
                });
            }
            else
            {
                Buy(product, consumable, callback, zone);
            }
        }

        /// <summary>
        /// Queries the store again for this single sku and starts the purchase only when that query
        /// answers, whatever the query returns.
        /// </summary>
        public static void Buy(IAPProduct product, bool consumable, DBuyResult callback, string zone = "default")
        {
            if (product == null)
                throw new NullReferenceException("product cannot be null");

            Debug.Log("Purchasing " + product.ToString());
            string[] skus = new string[] { product.productId };
            IAP.requestProductData(skus, skus, delegate (List<IAPProduct> result)
            {
                ApplyItem(product, consumable, callback, zone);
            });
        }

        static void ApplyItem(IAPProduct product, bool consumable, DBuyResult callback, string zone = "")
        {
            Debug.Log("PRODUCT: " + product.productId);

            Action<bool, string, string> resultHandler = delegate (bool result, string errorOrReceipt, string signature)
            {


                // On success the receipt is parsed as JSON only to get orderId, which is used for
                // analytics; the check below still decides the result.
                if (result)
                {
                    string orderId = string.Empty;
                    Hashtable hash = MiniJson.JsonDecode(errorOrReceipt) as Hashtable;
                    if (hash.ContainsKey("orderId"))
                    {
                        orderId = hash["orderId"].ToString();
                    }

                    checkPaymentFunction(product, errorOrReceipt, signature, delegate (bool checkingResult)
                    {
                        Debug.LogFormat("[LogIAP] {0} : {1} {2}", product.productId, product.price, product.currencyCode);

                        if (checkingResult)
                        {
                            // Analytics are sent only from non-debug builds and only when the
                            // receipt contained an orderId.
                            if (!Debug.isDebugBuild && orderId != string.Empty)
                            {
                                SGAnalytics.LogIAP(product, orderId, zone);
                            }

                            callback(true, product, errorOrReceipt, signature);
                        }
                        else
                        {
                            Debug.LogWarning(string.Format("Cheating IAP attempt with {0}", product));
                            // A failed check turns a store success into a failure, with a null
                            // signature.
                            callback(false, product, "Spoofed transaction", null);
                        }
                    });

                }
                else
                {
                    // If a consumable purchase fails because the item is still owned, the product
                    // is consumed so a later purchase can go through. This attempt still reports
                    // failure.
                    if (consumable && errorOrReceipt.IndexOf("Item Already Owned") >= 0)
                    {
                        GoogleIAB.consumeProduct(product.productId);

                        callback(false, product, errorOrReceipt, string.Empty);
                    }
                    else
                    {
                        callback(false, product, errorOrReceipt, string.Empty);
                    }
                }
            };

            if (consumable)
                IAP.purchaseConsumableProduct(product.productId, resultHandler);
            else
                IAP.purchaseNonconsumableProduct(product.productId, resultHandler);
        }

        public static void RestoreTransactions(DRestoreResult callback)
        {
        }   

        /// <summary>
        /// Checks that storeSignature is a valid RSA signature, using SHA-1, over the UTF-8 bytes
        /// of the receipt, against the configured public key.
        /// </summary>
        static void VerifyAndroid(IAPProduct product, string storeReceipt, string storeSignature, Action<bool> callback)
        {
            System.Security.Cryptography.RSACryptoServiceProvider provider = PEMKeyLoader.CryptoServiceProviderFromPublicKeyInfo(SGCenter.instance.iapSettings.androidPublicKey);

            // The PEM-loaded key is exported as public-only XML and imported into a new provider
            // used for verification.
            string publicKeyString = provider.ToXmlString(false);

            bool result = false;
            try
            {
                System.Security.Cryptography.RSACryptoServiceProvider rsaProvider = new System.Security.Cryptography.RSACryptoServiceProvider();
                rsaProvider.FromXmlString(publicKeyString);
                byte[] signature = Convert.FromBase64String(storeSignature);
                System.Security.Cryptography.SHA1Managed sha = new System.Security.Cryptography.SHA1Managed();
                byte[] data = System.Text.Encoding.UTF8.GetBytes(storeReceipt);
                result = rsaProvider.VerifyData(data, sha, signature);
            }
            catch (Exception ex)
            {
                // Bad base64 in the signature or a bad key ends up here, and result stays false.
                Debug.LogError("Error in SGIAP.VerifyGoogle(): " + ex.Message + " " + ex.StackTrace);
            }
            callback(result);
        }
    }
}
