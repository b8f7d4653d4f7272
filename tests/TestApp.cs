using System;
using System.IO;
using System.Reflection;
using LanlevexFit.Start;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using WebServices;
using Xunit;

namespace LanlevexFit.Tests
{
    // Every test drives the one engine, so they run one at a time.
    [CollectionDefinition("engine", DisableParallelization = true)]
    public class EngineCollection { }

    // Starts the program as `dotnet run --project src [-- SCENE]` does, on fresh data folders.
    public static class TestApp
    {
        public static string Fresh()
        {
            string dir = Path.Combine(Path.GetTempPath(), "lanlevexfit-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Uses DATA as the phone's data folder (and SERVER, else DATA/server, as the servers').</summary>
        public static void Device(string data, string server = null)
        {
            Environment.SetEnvironmentVariable("LANLEVEXFIT_DATA", data);
            Environment.SetEnvironmentVariable("LANLEVEXFIT_SERVER_DATA", server);
        }

        /// <summary>Ends what runs, loads SCENE as the start does and runs SECONDS of frames.</summary>
        public static void Launch(string scene = Scenes.Main, float seconds = 1f)
        {
            // A new process starts without what the AWS sample and the sign-in SDK keep in statics.
            foreach (string f in new[] { "_credentials", "_syncManager" })
                typeof(CognitoSyncClientManager).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            LanlevexFitCredentials.DeveloperId = false;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            FB.Logout();
            Engine.Reset();
            Scenes.Register();
            Engine.LoadScene(scene);
            Engine.Wait(seconds);
        }

        public static void Press(string name)
        {
            Assert.True(Engine.Click(name), "no button " + name + " on\n" + Engine.Screen());
        }

        public static void Shows(string text)
        {
            string screen = Engine.Screen();
            Assert.True(screen.Contains(text), "'" + text + "' is not on\n" + screen);
        }
    }

    // Tests that reach the outside web services: the web stand-in hosted on this machine for each test.
    public abstract class WebTest : IDisposable
    {
        protected readonly string server = TestApp.Fresh();
        readonly WebApplication web;

        protected WebTest()
        {
            web = WebServer.Start(server);
            Environment.SetEnvironmentVariable("LANLEVEXFIT_WEB", WebServer.Address(web));
        }

        public virtual void Dispose()
        {
            Environment.SetEnvironmentVariable("LANLEVEXFIT_WEB", null);
            web.DisposeAsync().AsTask().Wait();
        }
    }
}
