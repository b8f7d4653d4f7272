using System.Linq;
using dranevel.UI;
using UnityEngine;
using Xunit;
using static LanlevexFit.Tests.TestApp;
namespace LanlevexFit.Tests
{
    [Collection("engine")]
    public class SocialScratch
    {
        [Fact]
        public void Lock()
        {
            string server = Fresh(), a = Fresh();
            Device(a, server);
            foreach (string f in new[] { "_credentials", "_syncManager" })
                typeof(CognitoSyncClientManager).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            FB.Logout(); FB.User = "fb-x";
            Launch(seconds: 3);
            Press("Skip Intro"); Press("Log in with Facebook"); Engine.Wait(3); Engine.Type("UserName", "x"); Press("Confirm"); Engine.Wait(3);
            Press("Team"); Engine.Wait(0.5f); Press("OK"); Press("CREATE TEAM"); Engine.Type("inputField", "T"); Press("OK"); Engine.Wait(1);
            var team = (Team)((MainViewController)UIViewController.Instance)._teamView;
            for (int i = 0; i < 22; i++) team.PostMessage(new TeamMessage { MessagePrefix = "05-01-2024", Owner = "x", Content = "p" + i });
            Engine.Wait(1);
            Device(a, server);
            foreach (string f in new[] { "_credentials", "_syncManager" })
                typeof(CognitoSyncClientManager).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            FB.Logout(); Launch(seconds: 3); MainViewController.LoadMain();
            for (int v = 0; v < 2; v++) { Press("Team"); Engine.Wait(1); Engine.Drag(540, 0, 540, 1900); Engine.Wait(1); Press("Menu"); Press("Calendar"); }
            Press("Team"); Engine.Wait(1);
            Engine.Drag(540, 0, 540, 1900); Engine.Wait(1);
            var t2 = (Team)((MainViewController)UIViewController.Instance)._teamView;
            Assert.True(t2._scrollRect.enabled);
        }
    }
}
