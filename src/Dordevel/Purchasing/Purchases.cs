/*
 * Lists the in-app products as a static catalogue of Purchase entries. Each entry pairs its store
 * ids with optional callbacks for success, failure and failed store start-up. Purchaser registers
 * each entry with the store under its title and later sends store events back to it by matching on
 * that title. Each Purchase takes the next number from a shared static counter, so ids follow
 * creation order.
 */
using System;
using UnityEngine;

namespace Dordevel.Purchasing
{
    public class Purchases
    {
        public class Purchase
        {
            /// <summary>
            /// Shared by every instance. The constructor increments it and nothing resets it, so no
            /// two Purchase objects get the same id.
            /// </summary>
            private static int currentId = 0;

            public int id;
            public string title;
            public string desc;
            public string appstore_id;
            public string gplay_id;
            /// <summary>
            /// Starts empty. Purchaser.OnInitialized fills it with the store's localized price
            /// text.
            /// </summary>
            public string priceStr = string.Empty;

            public Action callback;
            public Action failCallback;
            public Action failInitCallback;
            public bool consumable;
            /// <summary>
            /// Set only on the gold_video entry. That entry has no callbacks, so Success, Fail and
            /// FailInit do nothing for it.
            /// </summary>
            public bool forVideo;

            public Purchase(string title, string gplay_id, string appstore_id,
                string desc, bool forVideo, bool consumable,
                Action callback, Action failCallback = null, Action failInitCallback = null)
            {
                this.title = title;
                this.desc = desc;
                this.forVideo = forVideo;
                this.appstore_id = appstore_id;
                this.gplay_id = gplay_id;
                this.consumable = consumable;
                this.callback = callback;
                this.failCallback = failCallback;
                this.failInitCallback = failInitCallback;
                this.id = currentId++;
            }

            public void SetPrice(string price)
            {
                this.priceStr = price;
            }

            /// <summary>
            /// Success, Fail and FailInit each call their callback only if one was given. For
            /// entries built with null callbacks the event is quietly ignored.
            /// </summary>
            public void Success()
            {
                if (callback != null)
                    callback();
            }

            public void Fail()
            {
                if (failCallback != null)
                    failCallback();
            }

            public void FailInit()
            {
                if (failInitCallback != null)
                    failInitCallback();
            }

            public static void OnSuccess(string id)
            {
            }

            public static void OnFail(string id)
            {
            }
        }

        /// <summary>
        /// The title is the product id that Purchaser registers with the store and matches incoming
        /// events against, so renaming a title changes which events reach the entry. The six gold
        /// packs are consumable and report to ShopWindow.PackBuyed with their title, or to
        /// ShopWindow.PackFail.
        /// </summary>
        public static Purchase[] list = {
            new Purchase("gold_80", "gold_80", "gold_80",
                "gold_80", false, true, delegate() { ShopWindow.PackBuyed("gold_80"); }, delegate() { ShopWindow.PackFail(); }),
			
			new Purchase("gold_500", "gold_500", "gold_500",
                "gold_500", false, true, delegate() { ShopWindow.PackBuyed("gold_500"); }, delegate() { ShopWindow.PackFail(); }),
			
			new Purchase("gold_1200", "gold_1200", "gold_1200",
                "gold_1200", false, true, delegate() { ShopWindow.PackBuyed("gold_1200"); }, delegate() { ShopWindow.PackFail(); }),
			
			new Purchase("gold_2500", "gold_2500", "gold_2500",
                "gold_2500", false, true, delegate() { ShopWindow.PackBuyed("gold_2500"); }, delegate() { ShopWindow.PackFail(); }),
			
			new Purchase("gold_6500", "gold_6500", "gold_6500",
                "gold_6500", false, true, delegate() { ShopWindow.PackBuyed("gold_6500"); }, delegate() { ShopWindow.PackFail(); }),
			
			new Purchase("gold_14000", "gold_14000", "gold_14000",
                "gold_14000", false, true, delegate() { ShopWindow.PackBuyed("gold_14000"); }, delegate() { ShopWindow.PackFail(); }),

            new Purchase("gold_video", "gold_video", "gold_video",
                "gold_video", true, true, null),
        };
    }
}
