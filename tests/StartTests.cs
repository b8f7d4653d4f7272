/*
 * Checks the cold start and the shell for a guest. A first start shows the intro and the login,
 * and a restart on the same data folder skips both straight to home. Each menu entry must open its
 * view, and the Escape key must close it back to the nav bar. ToHomeAsGuest gives a test a new
 * data folder and walks through the intro and the guest login.
 */
using LanlevexFit.Start;
using UnityEngine;
using Xunit;
using static LanlevexFit.Tests.TestApp;

namespace LanlevexFit.Tests
{
    // The start and the shell: cold start to home, and navigation (issue 8).
    [Collection("engine")]
    public class StartTests
    {
        static void ToHomeAsGuest()
        {
            Device(Fresh());
            Launch();
            Press("Skip Intro");
            Press("Continue as Guest");
            Engine.Wait(1);
        }

        [Fact]
        public void FirstStartShowsIntroThenLoginAndGuestReachesHome_RestartSkipsBoth()
        {
            Device(Fresh());
            Launch();
            Shows("Skip Intro");
            // Swiping to the last page turns Skip into Done.
            for (int i = 0; i < 3; i++) Engine.Drag(900, 1000, 300, 1000);
            Assert.DoesNotContain("Skip Intro", Engine.Screen());
            Press("DONE");
            Press("Continue as Guest");
            Engine.Wait(1);
            Shows("NavBar");
            Assert.DoesNotContain("Continue as Guest", Engine.Screen());

            // A second Launch on the same folder skips both the intro and the login.
            Launch();
            Assert.DoesNotContain("Skip Intro", Engine.Screen());
            Assert.DoesNotContain("Continue as Guest", Engine.Screen());
            Shows("NavBar");
        }

        [Fact]
        public void MenuEntriesOpenTheirViewsAndTheBackKeyWalksHome()
        {
            ToHomeAsGuest();
            // Each pair holds a menu label and the name of its view's root; the newline after the
            // name matches a whole line of the dump, so a longer name that begins the same way
            // doesn't count. Inbox is listed twice to cover a second visit.
            foreach (var entry in new[] { ("Settings", "SettingsView"), ("Stats", "Statistics"), ("Calendar", "Calendar View"),
                                          ("Shop", "Shop"), ("Friends", "FriendsView"), ("Inbox", "Inbox"), ("Inbox", "Inbox") })
            {
                Press("Menu");
                Press(entry.Item1);
                Shows(entry.Item2 + "\n");
                // Some views show a first-visit hint (once).
                if (Engine.Screen().Contains("confirmButton")) Press("OK");
                // The Escape key is Unity's Android back key.
                Engine.Key("Escape");
                Assert.DoesNotContain(entry.Item2 + "\n", Engine.Screen());
                Shows("NavBar");
            }
            Press("Menu");
            Press("Inbox");
            // After two earlier visits, opening the Inbox again must not show "Your Inbox".
            Assert.DoesNotContain("Your Inbox", Engine.Screen());
        }
    }
}
