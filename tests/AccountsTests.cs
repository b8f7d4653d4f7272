/*
 * Drives the app through its screens against the web service stubs to check e-mail and social
 * sign-in, synced user data, usernames, rewards and subscriptions. Each Phone call gives a phone a
 * data folder, fresh unless an earlier one is passed, hands it with the test's server to Device
 * and relaunches. Reusing a folder stands for the same phone restarting, while a fresh folder
 * stands for a second phone that can find only what the server kept. FB.User and
 * GoogleAccounts.User are static fields that tests set before a social sign-in to name its
 * account, and Dispose puts FB.User back to "fb-user".
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using MiniJSON;
using UnityEngine;
using WebServices;
using Xunit;
using static LanlevexFit.Tests.TestApp;

namespace LanlevexFit.Tests
{
    // Sign-in by e-mail, Facebook and Google+, the synced user data, the username, coins, levels and subscriptions (issues 12 and 5).
    [Collection("engine")]
    public class AccountsTests : WebTest
    {
        /// <summary>
        /// FB.User is static, so without this reset a name set by one test would still be in place
        /// for the next test of the collection.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            FB.User = "fb-user";
        }

        static LanlevexFitUser User { get { return LanlevexFitUser.CurrentUser; } }

        // A phone on the shared server folder, its app started anew.
        string Phone(string data = null)
        {
            // A null folder gives a new, empty phone; passing the folder an earlier call returned
            // restarts that same phone with whatever it stored locally.
            Device(data = data ?? Fresh(), server);
            Restart();
            return data;
        }

        static void Restart()
        {
            Launch();
        }

        static void WaitFor(string text)
        {
            // The wait alone reports no failure, so Shows checks the text once more after it and a
            // timeout ends in that check.
            Engine.WaitUntil(() => Engine.Screen().Contains(text), 20);
            Shows(text);
        }

        static void Email(string email, string password, bool signUp)
        {
            Press("Skip Intro");
            Press("Log in with Email");
            Assert.True(Engine.Type("Email", email));
            Assert.True(Engine.Type("Password", password));
            // The tab is pressed after both fields are filled, so sign-up and log-in share the
            // same fields; the second test relies on this to re-submit an e-mail that is already
            // typed in, this time as a sign-up.
            if (signUp) Press("SignUpTab");
            Press("Submit");
        }

        static void ChooseUsername(string name)
        {
            WaitFor("Create a Username");
            Assert.True(Engine.Type("UserName", name));
            Press("Confirm");
        }

        static void AtHome()
        {
            // Home counts as reached only once the load alert is gone as well; the half-second
            // pause lets the screen settle before the checks, which also make sure neither the
            // username prompt nor the log-in screen is still shown.
            Engine.WaitUntil(() => MainViewController.HasHitHome() && !LoadAlert.Instance.Active, 20);
            Engine.Wait(0.5f);
            Shows("NavBar");
            Assert.DoesNotContain("Create a Username", Engine.Screen());
            Assert.DoesNotContain("Log in with Email", Engine.Screen());
        }

        static void Settings()
        {
            Press("Menu");
            Press("Settings");
        }

        [Fact]
        public void EmailSignUpChoosesAUsernameAndReachesHome_SignOutInSettingsLastsAfterRestart()
        {
            Phone();
            Email("ann@example.com", "secret1", signUp: true);
            ChooseUsername("ann");
            AtHome();
            Assert.Equal("ann", User.Username);
            // The statistics screen names the signed-in user.
            Press("Menu");
            Press("Stats");
            Assert.Equal("ann", Engine.Target<UnityEngine.UI.Text>("Statistics/Username").text);
            Settings();
            Press("LOG OUT");
            Shows("LOG IN");
            // A sign-out must outlast a relaunch: after Restart the same phone comes back at home
            // as a guest and Settings offers LOG IN again.
            Engine.Pause();

            Restart();
            AtHome();
            Assert.True(User.Guest);
            Settings();
            Press("LOG IN");
            Shows("Forgot password?");
        }

        [Fact]
        public void EmailLogInRefusesBlankFieldsWrongPasswordsAndTakenEmails_ResetAnswersByAccount()
        {
            Phone();
            Email("bo@example.com", "secret1", signUp: true);
            WaitFor("Create a Username");

            // A fresh phone on the same server: bo's account exists only on the server, so the
            // checks below run in order from blank e-mail and blank password to a wrong password
            // and finally a sign-up with the taken address.
            Phone();
            Email("", "", signUp: false);
            Shows("Email cannot be blank.");
            Press("OK");
            Assert.True(Engine.Type("Email", "bo@example.com"));
            Press("Submit");
            Shows("Password cannot be blank.");
            Press("OK");
            Assert.True(Engine.Type("Password", "wrong12"));
            Press("Submit");
            WaitFor("You entered an incorrect login or password.");
            Press("OK");
            Press("SignUpTab");
            Press("Submit");
            WaitFor("Email: has already been taken");
            Press("OK");

            // The reset answer depends on whether the address has an account: the known one is
            // told a mail was sent, the unknown one gets the error.
            foreach (var (email, answer) in new[] { ("bo@example.com", "We've sent you an email"), ("nobody@example.com", "An error occured.") })
            {
                Press("ForgotPassword");
                Assert.True(Engine.Type("inputField", email));
                Press("OK");
                WaitFor(answer);
                Press("OK");
            }
        }

        [Fact]
        public void SyncedUserDataIsReadBackAfterARestartAndOnASecondPhone()
        {
            string phone = Phone();
            Email("cy@example.com", "secret1", signUp: true);
            ChooseUsername("cy");
            AtHome();
            // Completing a goal of 100 gives 20 coins and, as the loop checks, 100 XP.
            Assert.Equal(20, User.GoalComplete(100));
            User.UpdateAge("33");
            // The second pass of the loop is a fresh phone that can read the username, coins, XP
            // and age only from the server, so they must have been sent before the phones are
            // switched.
            Engine.Pause();
            Engine.Resume();
            Engine.Wait(1);
            string id = User.UserId;

            // First the same phone restarted and already signed in, then a fresh phone that has to
            // log in by e-mail; both must show the same tuple, the user id included.
            foreach (string data in new[] { phone, null })
            {
                Phone(data);
                if (data == null) Email("cy@example.com", "secret1", signUp: false);
                AtHome();
                Assert.Equal(("cy", id, 20, 100, "33"), (User.Username, User.UserId, User.Coins, User.CalculateRealExp(), User.GetDataFromDataSet("age")));
            }
        }

        [Fact]
        public void ANameTakenByAnotherAccountIsRefused_AFreeOneIsSavedForOtherPhonesToFind()
        {
            // Two Facebook accounts each take a name on a phone of their own, so that eve is held
            // by another account when fay picks a name later.
            foreach (string name in new[] { "dee", "eve" })
            {
                Phone();
                FB.User = name;
                Press("Skip Intro");
                Press("Log in with Facebook");
                ChooseUsername(name);
                AtHome();
            }

            Phone();
            FB.User = "fay";
            Press("Skip Intro");
            Press("Log in with Facebook");
            // An empty name is refused by a prompt, and "eve" then fails because the second
            // account above holds it.
            ChooseUsername("");
            Shows("Please input some text.");
            Press("OK");
            ChooseUsername("eve");
            WaitFor("Username Already Exists");
            // With no network the check shows the error, and the name can be sent again.
            Application.internetReachability = NetworkReachability.NotReachable;
            ChooseUsername("fay");
            WaitFor("We experienced an error when connecting to the database.");
            Press("OK");
            // Reachability is restored, and the same name, which the failed check did not take,
            // goes through.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            ChooseUsername("fay");
            AtHome();
            Assert.Equal("fay", User.Username);
        }

        [Fact]
        public void FacebookSignInReachesHome_SettingsOffersNoOtherSocialLoginUntilSignOut()
        {
            Phone();
            FB.User = "gus";
            Press("Skip Intro");
            Press("Log in with Facebook");
            ChooseUsername("gus");
            AtHome();
            Assert.True(User.Authenticated);
            Settings();
            Shows("sprite=FacebookOut");
            Assert.DoesNotContain("GooglePlus", Engine.Screen());
            // The row is hidden; its handler still refuses.
            UnityEngine.Object.FindObjectOfType<SettingsView>().GooglePlusConnection();
            Shows("You can only use one social login at a time. Please logout of Facebook.");
            Press("OK");
            // Pressing the Facebook row while signed in signs out: the icon turns back to
            // FacebookIn, the Google+ row reappears and the user is a guest.
            Press("Facebook");
            Shows("sprite=FacebookIn");
            Shows("GooglePlus");
            Assert.True(User.Guest);
        }

        [Fact]
        public void GooglePlusSignInThroughTheWebPageReachesHome_FacebookIsRefused_SignsOutAndInAgain()
        {
            Phone();
            GoogleAccounts.User = "hal";
            Press("Skip Intro");
            Press("Log in with Google+");
            ChooseUsername("hal");
            AtHome();
            Settings();
            Shows("sprite=GooglePlusOut");
            Assert.DoesNotContain("Facebook", Engine.Screen());
            UnityEngine.Object.FindObjectOfType<SettingsView>().FacebookConnection();
            Shows("You can only use one social login at a time. Please sign out of Google+.");
            Press("OK");
            // The first press signs out, leaving a guest; the second signs in again through the
            // web page, and the account keeps "hal" with no username prompt on the way.
            Press("GooglePlus");
            WaitFor("sprite=GooglePlusIn");
            Assert.True(User.Guest);
            Press("GooglePlus");
            WaitFor("sprite=GooglePlusOut");
            Engine.WaitUntil(() => User.Authenticated);
            Assert.Equal("hal", User.Username);
        }

        [Fact]
        public void RewardsAddCoinsAndXpAndLevelUpPastTheThreshold_SpendingChecksTheBalance()
        {
            string phone = Phone();
            Press("Skip Intro");
            // A guest, so the rewards below are counted and kept on this phone.
            Press("Continue as Guest");
            AtHome();
            // The scene's ExpMod 0.01: level 2 takes more than 2 x 2 / 0.01 = 400 XP.
            Assert.Equal(20, User.GoalComplete(100));
            Engine.Wait(1);
            // 302 XP gives 60 coins, as 100 gave 20: coins come to a fifth of the XP, rounded down
            // here.
            Assert.Equal(60, User.GoalComplete(302));
            Engine.Wait(1);
            // Worked numbers: 100 + 302 = 402 XP is past the 400 needed, so level 2 with 402 - 400
            // = 2 XP left over; coins are 20 + 60 = 80, so 81 cannot be spent and 80 can, leaving
            // 0.
            Assert.Equal((2, 2, 80), (User.Level, User.CalculateRealExp(), User.Coins));
            Assert.False(User.CanPurchase(81));
            Assert.True(User.CanPurchase(80));
            User.MakePurchase(80);
            Engine.Wait(1);

            // The same phone restarted must read back the level, XP and the spent balance.
            Phone(phone);
            AtHome();
            Assert.Equal((2, 2, 0), (User.Level, User.CalculateRealExp(), User.Coins));
        }

        [Fact]
        public void ASubscriptionIsValidUntilItsExpiry_ARenewalOfALapsedOneCountsFromToday()
        {
            Phone();
            Press("Skip Intro");
            Press("Continue as Guest");
            AtHome();
            const string plan = "com.lanlevex.fit.strength.3months";
            User.UpdateSubscription(plan, 3);
            Assert.True(User.ValidSubscription("strength"));
            Assert.False(User.ValidSubscription("cardio"));
            Assert.Contains(plan, User.GetDataFromDataSet("subscriptions"));

            // The record as another phone left it: lapsed four months ago.
            var lapsed = new Dictionary<string, object> { { plan, new Subscription(plan, DateTime.Now.Date.AddMonths(-4)).ToString() } };
            User.SetDataInDataSet("subscriptions", Json.Serialize(lapsed));
            Engine.Wait(1);
            Assert.False(User.ValidSubscription("strength"));
            // The renewal counts from today: from the lapsed expiry, four months ago, three months
            // would end one month ago and the plan would still be invalid, so the expected expiry
            // is today plus three months.
            User.UpdateSubscription(plan, 3);
            Assert.Equal(DateTime.Now.Date.AddMonths(3), User.GetSubsscriptionExpiration(plan));
            Assert.True(User.ValidSubscription("strength"));
        }
    }
}
