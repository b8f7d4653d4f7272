/*
 * Checks the shop screens as a guest; each purchase stays unpaid unless GoogleIAB.PayNextPurchase
 * is called just before it. Paid wraps that choice and, when the purchase is unpaid, expects and
 * closes the not-paid message; SubscriptionOptions walks the two CONTINUE screens to the purchase
 * options. Results are read from the screen, the user's coins and subscription expiry, and the
 * PurchasedRoutines preference. A bought plan is consumed again in a finally block, so later tests
 * find it locked.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static LanlevexFit.Tests.TestApp;

namespace LanlevexFit.Tests
{
    // The shop through the billing stand-in: unpaid unless a test pays the next purchase (issue 14).
    [Collection("engine")]
    public class ShopTests
    {
        static void ToHomeAsGuest()
        {
            Device(Fresh());
            Launch();
            Press("Skip Intro");
            Press("Continue as Guest");
            Engine.Wait(1);
        }

        static void ToShop()
        {
            Press("Menu");
            Press("Shop");
            // The short wait comes before any check of the shop's contents.
            Engine.Wait(0.5f);
        }

        static void SubscriptionOptions(string opener)
        {
            Press(opener);
            Press("CONTINUE");
            Shows("Subscriptions are tied to your user account");
            Press("CONTINUE");
            Shows("PURCHASE OPTIONS");
        }

        static void Paid(bool paid, string button)
        {
            // Only the next purchase is paid, so the flag is set right before the press.
            if (paid) GoogleIAB.PayNextPurchase();
            Press(button);
            Engine.Wait(0.5f);
            if (!paid) { Shows("The purchase was not paid."); Press("OK"); }
        }

        [Fact]
        public void TheShopListsPacksPlansAndSubscribing_AndAnUnpaidPurchaseOfEachKindChangesNothing()
        {
            ToHomeAsGuest();
            ToShop();
            Shows("Stack: [Button]\n      Name: \"coins.stack\"\n      Coins: \"50 Coins\"");
            Shows("Name: \"Cardio Kickstart\"\n        Info: \"4 Days per Week / Easy\"\n        Price: \"BUY FOR \"\n        Subscribe: [Button]");
            Shows("Subscription: [Button]\n      Text: \"SUBSCRIBE TO ");
            // The free Abs plan is not for sale.
            Assert.DoesNotContain("Classic Bodyweight Abs", Engine.Screen());

            // The coin pack, the plan and the subscription are each tried unpaid.
            Paid(false, "Stack");
            Press("Cardio Kickstart");
            Press("CONTINUE");
            Paid(false, "BUY PLAN");
            Engine.Key("Escape");
            SubscriptionOptions("Subscription");
            Paid(false, "3Months");

            // None of the three purchases left a trace: no coins, no bought plan, no subscription
            // expiry, and the plan is still on sale.
            Assert.Equal(0, LanlevexFitUser.CurrentUser.Coins);
            Assert.DoesNotContain("CardioKickstart", PlayerPrefs.GetString("PurchasedRoutines"));
            Assert.Null(LanlevexFitUser.CurrentUser.ClosestSubscriptionExpiration());
            Shows("Name: \"Cardio Kickstart\"");
            Assert.DoesNotContain("Your subscription expires", Engine.Screen());
        }

        [Fact]
        public void APaidCoinPackAddsItsCoins()
        {
            ToHomeAsGuest();
            ToShop();
            // The Purse pack gives 150 coins.
            Paid(true, "Purse");
            Assert.Equal(150, LanlevexFitUser.CurrentUser.Coins);
            Shows("Coins\n      text: \"150\"");
        }

        [Fact]
        public void APaidPlanIsUnlockedForGood_LeavesTheShopAndItsListButtonReadsGo()
        {
            ToHomeAsGuest();
            ToShop();
            try
            {
                Press("Cardio Kickstart");
                Press("CONTINUE");
                Paid(true, "BUY PLAN");
                // The bought plan's id is stored in the PurchasedRoutines preference.
                Assert.Contains("routines.CardioKickstart", PlayerPrefs.GetString("PurchasedRoutines"));
                Shows("Shop\n");
                // Once bought, the plan leaves the shop's list.
                Assert.DoesNotContain("Cardio Kickstart", Engine.Screen());

                Press("Workout");
                // Each OK closes a notice on the workout screens.
                Press("OK");
                Press("ChoosePlan");
                Press("OK");
                Press("Cardio");
                Shows("Text: \"Cardio Kickstart\"\n        difficultyText: \"4 Days per Week / Easy\"\n        subscribeText: \"GO!\"");
            }
            finally
            {
                // The stand-in's store account keeps the plan bought; with the app ended, give it back for the tests that follow.
                Engine.Reset();
                GoogleIAB.consumeProduct("routines.cardiokickstart");
            }
        }

        [Fact]
        public void APaidSubscriptionShowsItsExpiry_CoversLockedPlans_AndIsOfferedForRenewal()
        {
            ToHomeAsGuest();
            // A locked plan leads to the subscription options.
            Press("Workout");
            Press("OK");
            Press("ChoosePlan");
            Press("OK");
            Press("Cardio");
            Shows("subscribeText: \"SUBSCRIBE\"");
            SubscriptionOptions("Cardio Kickstart");
            Paid(true, "3Months");
            // Expected as three months after today's date at midnight.
            DateTime expiry = DateTime.Now.Date.AddMonths(3);
            Assert.Equal(expiry, LanlevexFitUser.CurrentUser.ClosestSubscriptionExpiration());

            ToShop();
            // The date is shown in the current culture's short form.
            Shows("Your subscription expires: " + expiry.ToShortDateString());
            Shows("RENEW SUBSCRIPTION");
            // While a subscription runs, the plans have no Subscribe buttons.
            Assert.DoesNotContain("Subscribe: [Button]", Engine.Screen());

            // Renewing asks first, with the date it would extend to; unpaid, the expiry stays.
            SubscriptionOptions("Subscription");
            Shows("Renew 3 Month Subscription");
            Shows("Text: \"6 Month Subscription");
            Press("3Months");
            // The confirmation names the date three months past the current expiry.
            Shows("This will extend your subscription until " + expiry.AddMonths(3).ToShortDateString());
            Press("OK");
            Engine.Wait(0.5f);
            Shows("The purchase was not paid.");
            Assert.Equal(expiry, LanlevexFitUser.CurrentUser.ClosestSubscriptionExpiration());
        }

        // Only the phone's native plug-ins message the app: a typed send to the shop grants nothing (issue 24).
        [Fact]
        public void ATypedSendToTheShopGrantsNoCoins()
        {
            ToHomeAsGuest();
            // Engine.Run reads its commands from the reader; this one sends SendEvent with a coin
            // pack id to the Shop object.
            Engine.Run(new StringReader("send Shop SendEvent coins.chest\n"));
            Assert.Equal(0, LanlevexFitUser.CurrentUser.Coins);
        }
    }
}
