/*
 * Exercises the platform wrappers against stubs: in-app purchases through SGIAP and the IAP stub,
 * local Android notifications, OneSignal push handlers, and Play Games sign-in, snapshots and
 * achievements. Purchase tests go through the Buy helper, which waits for the first callback.
 * IAP.AnswerNextPurchase scripts the next store reply; without it a purchase comes back unpaid.
 * Tests that change shared static state such as reachability, event handlers or log callbacks undo
 * it in finally blocks or right after use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalriVex.Center;
using Prime31;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlatformTests
    {
        /// <summary>
        /// Starts a purchase and waits up to 1 for a callback, recording the success flag and the
        /// error-or-receipt text. The RunUntil result is ignored, so the list comes back empty when
        /// no callback arrives, which one test relies on.
        /// </summary>
        private static List<(bool result, string text)> Buy(string name, bool consumable)
        {
            var results = new List<(bool, string)>();
            SGIAP.Buy(name, consumable, (result, product, errorOrReceipt, signature) => results.Add((result, errorOrReceipt)));
            Host.RunUntil(() => results.Count > 0, 1f);
            return results;
        }

        [Fact]
        public void ProductsArriveAfterBillingIsSupported()
        {
            Host.StartMain();
            var store = new GameObject("store").AddComponent<SGIAP>();
            // Before the product list arrives, GetPrice returns the fallback given by the caller.
            Assert.Equal("later", SGIAP.GetPrice("gold_chest", "later"));

            // Once products are loaded, price and currency come from the product list, while
            // unknown ids still get the fallback.
            Host.RunUntil(() => SGIAP.GetProducts() != null, 1f);
            Assert.Equal("$0.99", SGIAP.GetPrice("gold_chest", "later"));
            Assert.Equal("USD", SGIAP.GetProduct("equip_pack").currencyCode);
            Assert.Equal("later", SGIAP.GetPrice("unknown", "later"));
        }

        [Fact]
        public void PurchasesAreUnpaidUnlessTheTestAnswers()
        {
            Host.StartMain();
            // With no scripted answer the purchase fails and its text contains IAP.UnpaidText.
            var refused = Buy("gold_chest", true);
            Assert.False(refused.Single().result);
            Assert.Contains(IAP.UnpaidText, refused.Single().text);

            // A scripted failure with Item Already Owned on a consumable still reports false, and
            // the full product id is recorded as consumed.
            IAP.AnswerNextPurchase(false, "Item Already Owned", string.Empty);
            Assert.False(Buy("gold_chest", true).Single().result);
            Assert.Contains("com.example.shooter.gold_chest", GoogleIAB.ConsumedProducts);

            var errors = new List<string>();
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) errors.Add(text); };
            Application.logMessageReceived += log;
            try
            {
                // A scripted success with a receipt and a signature must produce no callback
                // within the wait, and an exception mentioning FormatException must be logged.
                IAP.AnswerNextPurchase(true, "{\"orderId\":\"GPA.1\"}", "c2lnbmF0dXJl");
                Assert.Empty(Buy("equip_pack", false));
                Assert.Contains(errors, e => e.Contains("FormatException"));
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
        }

        [Fact]
        public void BuyBeforeProductsAsksAgain()
        {
            Host.StartMain();
            // With no reachability when the store is created, a purchase answers No connection.
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                new GameObject("store").AddComponent<SGIAP>();
                Assert.Equal((false, "No connection"), Buy("gold_chest", true).Single());
            }
            finally
            {
                // Reachability is restored even if an assertion above fails.
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
            // A store created once the network is reachable again lets the purchase reach the
            // unpaid answer.
            new GameObject("store").AddComponent<SGIAP>();
            Assert.Contains(IAP.UnpaidText, Buy("gold_chest", true).Single().text);
        }

        [Fact]
        public void NotificationsAreScheduledReplacedAndCancelled()
        {
            Host.StartMain();
            // For base id 100 the first notification is stored under 101, with 5 minutes as 300000
            // ms at index 2 and the text at index 4.
            SGNotification.UpdateNotification("reminder", "Come back", TimeSpan.FromMinutes(5), 100);
            object[] first = AndroidJavaClass.Notifications[101].Value;
            Assert.Equal(300000L, first[2]);
            Assert.Equal("Come back", first[4]);
            Assert.Equal(8355711, first[11]);

            // Updating the same key removes entry 101 and stores 102 with 10 seconds as 10000 ms.
            SGNotification.UpdateNotification("reminder", "Again", TimeSpan.FromSeconds(10), 100);
            Assert.False(AndroidJavaClass.Notifications.ContainsKey(101));
            Assert.Equal(10000L, AndroidJavaClass.Notifications[102].Value[2]);

            // A repeating notification is stored under its own id 5 with the call name
            // SetRepeatingNotification, the one-hour interval as 3600000 ms at index 6, and red as
            // 255 shifted past 16 bits at index 12.
            SGNotification.SendRepeatingNotification(5, TimeSpan.FromMinutes(1), TimeSpan.FromHours(1), "t", "m", Color.red);
            Assert.Equal(("SetRepeatingNotification", 3600000L, 255 * 65536), (AndroidJavaClass.Notifications[5].Key, (long)AndroidJavaClass.Notifications[5].Value[6], (int)AndroidJavaClass.Notifications[5].Value[12]));
            SGNotification.CancelNotification(5);
            Assert.False(AndroidJavaClass.Notifications.ContainsKey(5));
        }

        [Fact]
        public void PushesReachTheHandlers()
        {
            Host.StartMain();
            var received = new List<string>();
            var opened = new List<string>();
            // Each handler must see only its own kind of event: a delivered push reaches the
            // received list and an opened one reaches the opened list.
            OneSignal.NotificationReceived onReceived = n => received.Add(n.body);
            OneSignal.NotificationOpened onOpened = r => opened.Add(r.notification.body);
            SGNotification.OnNotificationReceived += onReceived;
            SGNotification.OnNotificationOpened += onOpened;
            try
            {
                OneSignal.Deliver(new OSNotification { body = "hello" });
                OneSignal.Open(new OSNotification { body = "open me" });
                Assert.Equal(new[] { "hello" }, received);
                Assert.Equal(new[] { "open me" }, opened);
            }
            finally
            {
                SGNotification.OnNotificationReceived -= onReceived;
                SGNotification.OnNotificationOpened -= onOpened;
            }
        }

        [Fact]
        public void PlayServicesSignInSnapshotsAndAchievements()
        {
            Host.StartMain();
            var results = new List<bool>();
            SGStoreGameServices.DAuthenticateResult onResult = (result, error) => results.Add(result);
            SGStoreGameServices.OnConnectResult += onResult;
            // Sign-in fails for this one Authenticate call only; the flag is cleared at once so
            // that later sign-ins succeed.
            PlayGameServices.SignInFails = true;
            SGStoreGameServices.Authenticate();
            PlayGameServices.SignInFails = false;
            Assert.False(SGStoreGameServices.IsConnected);

            // The restart signs in again, so the handler, still subscribed until after it, records
            // false and then true.
            Host.Restart();
            SGStoreGameServices.OnConnectResult -= onResult;
            Assert.Equal(new[] { false, true }, results);
            Assert.True(SGStoreGameServices.IsConnected);

            var loaded = new List<Snapshot>();
            SGStoreGameServices.DLoadSnapshotResult onLoad = s => loaded.Add(s);
            SGStoreGameServices.OnLoadSnapshotResult += onLoad;
            // A saved slot loads back the same bytes, while an unknown slot is delivered as a null
            // snapshot.
            SGStoreGameServices.SaveSnapshot("slot", new byte[] { 1, 2, 3 });
            SGStoreGameServices.LoadSnapshot("slot");
            SGStoreGameServices.LoadSnapshot("missing");
            SGStoreGameServices.OnLoadSnapshotResult -= onLoad;
            Assert.Equal(new byte[] { 1, 2, 3 }, loaded[0].Data);
            Assert.Null(loaded[1]);

            var logged = new List<string>();
            Application.LogCallback log = (text, stack, type) => logged.Add(text);
            Application.logMessageReceived += log;
            // Unlocking logs an analytics line and stores int.MaxValue as that achievement's
            // progress.
            SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_GRUNT");
            Application.logMessageReceived -= log;
            Assert.Contains("[Analytics] Achievement / Unlocked / ACHIEVEMENT_ID_GRUNT", logged);
            Assert.Equal(int.MaxValue, PlayGameServices.Achievements["ACHIEVEMENT_ID_GRUNT"]);
        }
    }
}
