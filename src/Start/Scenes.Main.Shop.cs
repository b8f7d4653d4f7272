/*
 * Fills the store with its subscription texts and restore button, three coin packs built by Coins,
 * the plans list with its all-owned placeholder, a plan row template, and the subscription alert
 * found under alerts. The coin packs go both into _coinPurchasables and into the store's
 * _elements. The plan row is built from scratch and passed to Engine.MarkAsset before the store
 * keeps it as _routinePurchasablePrefab.
 */
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;
using static LanlevexFit.Start.SceneKit;

namespace LanlevexFit.Start
{
    // The shop: coin packs, the plans for sale (a row prefab), the subscription state and button, and the subscription alert.
    public static partial class Scenes
    {
        static partial void WireShop(Store store, Transform alerts)
        {
            Transform t = store.transform;
            store._basicSubscriptionIds = new[] { "subscriptions.basic.3months", "subscriptions.basic.6months", "subscriptions.basic.1year" };
            store._expireText = Label(t, "", "Expires");
            store._subscribeText = Entry(t, "Subscription", store.Subscribe);
            store._subscribeSubText = Label(t, "", "SubscribeInfo");
            Wire(store._restoreTransactionsButton = Add<UIButton>("Restore", t), store.RestorePurchases);

            store.BuyCoinsHeader = Label(t, "", "CoinsHeader");
            // Each pack's product id comes from its name: Purse becomes coins.purse, with 150
            // coins at a price of 1.99.
            store._coinPurchasables = new[] { Coins(t, "Stack", 50, 0.99f), Coins(t, "Purse", 150, 1.99f), Coins(t, "Chest", 500, 4.99f) };
            store._elements.AddRange(store._coinPurchasables);

            store.BuyRoutinesHeader = Label(t, "", "PlansHeader");
            // GetComponent<RectTransform> yields null if the made object has a plain Transform.
            store._listTransform = Make("Plans", t).GetComponent<RectTransform>();
            var empty = Add<UIText>("AllOwned", t);
            // The two-argument Label puts the text on a child of AllOwned, and that Text replaces
            // the UIText's own _text.
            empty._text = Label(empty.transform, "");
            store._emptyListItem = empty;

            // A plan row: tapping it previews the plan for purchase; its Subscribe button shows while no subscription covers it.
            GameObject row = Make("Plan");
            Engine.MarkAsset(row);
            var plan = store._routinePurchasablePrefab = row.AddComponent<RoutinePurchasable>();
            plan._nameText = Label(row.transform, "", "Name");
            plan._infoText = Label(row.transform, "", "Info");
            plan._priceText = Label(row.transform, "", "Price");
            row.AddComponent<Image>();
            // The row's Button sits on the row object itself, and a tap calls Preview.
            plan._button = row.AddComponent<Button>();
            plan._button.onClick.AddListener(plan.Preview);
            plan._subscribeButton = Add<UIButton>("Subscribe", row.transform, false);
            Wire(plan._subscribeButton, plan.Subscribe);

            // Transform.Find looks up a child by name. If RoutinePurchasableAlert is missing, Find
            // returns null and the GetComponent call throws.
            var subscriptions = alerts.Find("RoutinePurchasableAlert").GetComponent<RoutinePurchasableAlert>();
            Wire(subscriptions._month3 = Add<UIButton>("3Months", subscriptions.transform), subscriptions.Purchase3Months);
            Wire(subscriptions._month6 = Add<UIButton>("6Months", subscriptions.transform), subscriptions.Purchase6Months);
            Wire(subscriptions._month12 = Add<UIButton>("12Months", subscriptions.transform), subscriptions.Purchase12Months);
            // The three duration buttons also go into the alert's _elements.
            subscriptions._elements.AddRange(new[] { subscriptions._month3, subscriptions._month6, subscriptions._month12 });
            subscriptions._purchase = Add<UIButton>("Purchase", subscriptions.transform, false);
            Button("Close", subscriptions.transform, subscriptions.Close, "CLOSE");
        }

        /// <summary>
        /// Builds one coin pack: the product id from the lowercased name, the stored coin count and
        /// price, three labels, a background Image, a Button whose tap calls MakePurchase, and a
        /// coin icon. For example, Coins(t, "Chest", 500, 4.99f) gives the id coins.chest.
        /// </summary>
        static CoinPurchasable Coins(Transform shop, string name, int coins, float price)
        {
            var pack = Add<CoinPurchasable>(name, shop);
            pack._productId = "coins." + name.ToLower();
            pack._coins = coins;
            pack._price = price;
            pack._nameText = Label(pack.transform, "", "Name");
            pack._descriptionText = Label(pack.transform, "", "Coins");
            pack._costText = Label(pack.transform, "", "Price");
            pack.gameObject.AddComponent<Image>();
            pack._button = pack.gameObject.AddComponent<Button>();
            pack._button.onClick.AddListener(pack.MakePurchase);
            pack._icon = Make("Icon", pack.transform).AddComponent<Image>();
            pack._icon.sprite = Art("Coins");
            return pack;
        }
    }
}
