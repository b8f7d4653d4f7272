using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using MiniJSON;
using UnityEngine;
using WebServices;
using Xunit;
using static LanlevexFit.Tests.TestApp;

namespace LanlevexFit.Tests
{
    // The health services (Google Fit, RunKeeper, Walgreens) connected from Settings and fed the app's runs, steps and
    // workouts, and the step counter (issue 19).
    [Collection("engine")]
    public class HealthTests : WebTest
    {
        /// <summary>
        /// The base stops the server and clears LANLEVEXFIT_WEB; Walgreens.User is a static that
        /// outlives the test, so a test that set it to null and failed early would otherwise leave
        /// it null for the next one.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Walgreens.User = "walgreens-user";
        }

        // A guest on a new phone, at home.
        string Guest()
        {
            string data = Fresh();
            // The server folder stays the one this test's WebTest server was started on, so Store
            // and Edit open the same files.
            Device(data, server);
            Launch();
            Press("Skip Intro");
            Press("Continue as Guest");
            Engine.Wait(1);
            return data;
        }

        /// <summary>
        /// A relaunch on the same phone folder: in-memory state is lost, and only what the app
        /// saved to that folder comes back.
        /// </summary>
        void Restart(string data)
        {
            Device(data, server);
            Launch(seconds: 2);
        }

        static void Dismiss()
        {
            while (AlertView.IsOpen) Engine.Click("AlertView/confirmButton");
        }

        static void Go(params string[] buttons)
        {
            // Alerts a press raises are closed before the next button, so the next press lands on
            // the screen and not on an alert.
            foreach (string b in buttons) { Press(b); Dismiss(); }
        }

        static void WaitFor(string text)
        {
            // WaitUntil gives up after its limit of 20; Shows then fails with the whole screen in
            // the message.
            Engine.WaitUntil(() => Engine.Screen().Contains(text), 20);
            Shows(text);
        }

        // Settings' row for the service, its "connect?" notice accepted; the row then offers to disconnect.
        static void Connect(string row)
        {
            Go("Menu", "Settings");
            Press(row);
            Press("AlertView/confirmButton");
            // A connected service's row shows the Out sprite, and a disconnected one shows In, as
            // the tests below check.
            WaitFor("sprite=" + row + "Out");
            Engine.Wait(1);
        }

        static void Steps(int total)
        {
            // The value is the day's running total, not an increase; Send returns false when
            // nothing receives the message, which fails the test.
            Assert.True(Engine.Send("AndroidStepManager", "ProcessStepData", total.ToString()));
            Engine.Wait(1);
        }

        static void Run()
        {
            Go("Workout", "Log a Single Exercise", "Track a Run", "NO GOAL", "State");
            // Three fixes at 0, 300 and 600 seconds with totals of 0, 1000 and 1100 metres, so the
            // run lasts 600 s, the figure checked on every service; the invariant culture keeps
            // the decimal points in the JSON.
            foreach (var (s, m, type) in new[] { (0, 0, "start"), (300, 1000, "gps"), (600, 1100, "gps") })
                Engine.Send("Run", "GetLocationData", string.Format(CultureInfo.InvariantCulture,
                    "{{\"timestamp\":{0},\"latitude\":40.0,\"longitude\":-75.0,\"altitude\":10,\"type\":\"{1}\",\"total_distance\":{2},\"accuracy\":5}}", s, type, m));
            Press("FINISH");
            Engine.Wait(3);
        }

        /// <summary>
        /// Use with an identity function returns the loaded object and writes the file back
        /// unchanged; Edit's change is written back before the lock is released.
        /// </summary>
        T Store<T>(string file) where T : new() { return new JsonFile<T>(server, file).Use(x => x); }

        void Edit<T>(string file, Action<T> edit) where T : new() { new JsonFile<T>(server, file).Use(x => { edit(x); return 0; }); }

        /// <summary>
        /// The Google Fit store is keyed by account, and "google-user" is the name the consent page
        /// signs in by default.
        /// </summary>
        GoogleFitness.Account Fit { get { return Store<Dictionary<string, GoogleFitness.Account>>("googlefit.json")["google-user"]; } }

        List<Walgreens.Record> WalgreensRecords { get { return Store<Walgreens.Store>("walgreens.json").Records; } }

        static List<HealthItem> Rows(HealthUnit unit)
        {
            return UnityEngine.Object.FindObjectOfType<HealthManager>()._database.Table<HealthItem>().Where(i => i.UnitType == unit).ToList();
        }

        /// <summary>
        /// The local time keeps its own offset, so local midnight maps to the right instant;
        /// milliseconds times one million give the nanoseconds the store keeps.
        /// </summary>
        static long Nanos(DateTime local) { return new DateTimeOffset(local).ToUnixTimeMilliseconds() * 1000000; }

        [Fact]
        public void GoogleFitConnectsThroughTheSignInPage_StaysConnectedAfterARestart_AndDisconnects()
        {
            string phone = Guest();
            Go("Menu", "Settings");
            Press("GoogleFit");
            Shows("Google Fit is an open platform");
            Press("AlertView/confirmButton");
            WaitFor("sprite=GoogleFitOut");

            // The saved token keeps the app connected across a restart; pressing the row again
            // disconnects, and a second restart shows that this was saved too.
            Restart(phone);
            Go("Menu", "Settings");
            Shows("sprite=GoogleFitOut");
            Assert.True(GoogleFitAPI.Instance.Connected);
            Press("GoogleFit");
            Shows("sprite=GoogleFitIn");
            Restart(phone);
            Assert.False(GoogleFitAPI.Instance.Connected);

            // With no web view assigned, Connect adds its own, which reads the code as well.
            UnityEngine.Object.Destroy(GoogleFitAPI.Instance.WebView);
            GoogleFitAPI.Instance.WebView = null;
            Connect("GoogleFit");
        }

        [Fact]
        public void GoogleFitReceivesTheDaysStepsAsOnePointAndARunWithItsPath()
        {
            string phone = Guest();
            Connect("GoogleFit");
            Steps(1200);
            Go("DONE");
            // 1200 and then, after a restart, 1500: the day still has one point, starting at
            // midnight and holding the latest total.
            Restart(phone);
            Steps(1500);
            Run();

            GoogleFitness.Account fit = Fit;
            GoogleFitness.Point steps = fit.Sources.Single(s => s.DataTypeName == "com.google.step_count.delta").Points.Single();
            Assert.Equal((Nanos(DateTime.Today), 1500), (steps.StartTimeNanos, steps.Value.Single().IntVal.Value));
            Assert.Equal(new double?[] { 0, 1000, 1100 }, fit.Sources.Single(s => s.DataTypeName == "com.google.distance.delta").Points.Select(p => p.Value.Single().FpVal));
            Assert.Equal(new[] { 7, 7, 8 }, fit.Sessions.Select(s => s.ActivityType));
            GoogleFitness.Session run = fit.Sessions.Last();
            // 600000 ms is the 600 s between the first and last fix.
            Assert.Equal(600000, run.EndTimeMillis - run.StartTimeMillis);
        }

        // The free plan moved onto today and its workout done: each of its exercises is a point and a session on Google Fit.
        [Fact]
        public void GoogleFitReceivesEachExerciseOfACompletedWorkout()
        {
            Guest();
            Connect("GoogleFit");
            Go("Workout", "Choose a Workout Plan", "Abs", "Classic Bodyweight Abs", "PICK WORKOUT DAYS");
            Engine.Wait(1);
            Dismiss();
            int today = (int)DateTime.Today.DayOfWeek;
            string[] days = { "SUN", "MON", "TUE", "WED", "THU", "FRI", "SAT" };
            // On an even day number this presses the next day's button, or FRI on Saturday since
            // there is no day 7, then today's; for Tuesday (2) that is WED then TUE.
            if (today % 2 == 0) Go(days[today == 6 ? 5 : today + 1], days[today]);
            Go("PICK START DATE", "SCHEDULE");
            Engine.Wait(2);
            Dismiss();
            Go("Classic Bodyweight Abs", "START WORKOUT");
            Engine.Type("reps", "12");
            for (int i = 0; i < 9; i++)
            {
                // The rest screen between circuits is waited out, 31 seconds, before Done is
                // pressed again.
                if (Engine.Screen().Contains("Rest Between Circuits")) Engine.Wait(31);
                Go("Done");
            }
            WaitFor("AWESOME JOB!");
            Engine.Wait(3);

            GoogleFitness.Account fit = Fit;
            List<GoogleFitness.Source> exercises = fit.Sources.Where(s => s.DataTypeName.EndsWith(".exercise")).ToList();
            Assert.Equal(9, exercises.Count);
            Assert.Equal(9, fit.Sessions.Count(s => s.ActivityType == 80));
            // The 12 among one exercise's values is the reps typed above.
            Assert.Contains(exercises, s => s.Points.Single().Value.Select(v => v.IntVal).SequenceEqual(new int?[] { 1, 12, 0, 0 }));
        }

        // Weight and height another app put on Google Fit are read when Statistics opens; with none there the profile keeps its own.
        [Fact]
        public void GoogleFitWeightAndHeightAreReadIntoTheProfile()
        {
            Guest();
            Connect("GoogleFit");
            Go("Menu", "Stats");
            // Type returns false when no field of that name is on screen; reopening Stats shows
            // the weight was kept.
            Assert.True(Engine.Type("Weight", "150"));
            Go("Menu", "Stats");
            Engine.Wait(1);
            Shows("Weight: InputField \"150\"");

            // Readings a scale's app put on the user's Google Fit a day ago.
            long at = Nanos(DateTime.Now.AddDays(-1));
            Edit<Dictionary<string, GoogleFitness.Account>>("googlefit.json", all =>
            {
                foreach (var (type, value) in new[] { ("com.google.weight", 72.5), ("com.google.height", 1.8) })
                    all["google-user"].Sources.Add(new GoogleFitness.Source { DataStreamId = "raw:" + type + ":scale", DataTypeName = type, Formats = new List<string> { "floatPoint" },
                        Points = { new GoogleFitness.Point { StartTimeNanos = at, EndTimeNanos = at, DataTypeName = type, Value = new List<GoogleFitness.Value> { new GoogleFitness.Value { FpVal = value } } } } });
            });
            Go("Menu", "Stats");
            Engine.Wait(1);
            // 72.5 kg shows as 72.5 × 2.20462 = 159.83495 lb, and 1.8 m is about 70.9 inches,
            // shown as 5 feet 11.
            Shows("Weight: InputField \"159.83495\"");
            Shows("Feet: InputField \"5\"");
            Shows("Inches: InputField \"11\"");
        }

        [Fact]
        public void RunKeeperConnects_ReceivesAFinishedRun_AndDisconnects()
        {
            string phone = Guest();
            Connect("RunKeeper");
            // The phone starts offline, so RunKeeper's user is not read; the run finished back online still reaches it.
            string web = Environment.GetEnvironmentVariable("LANLEVEXFIT_WEB");
            // Nothing answers on port 1 of the loopback, so each request fails as if offline; the
            // real address is put back before the run.
            Environment.SetEnvironmentVariable("LANLEVEXFIT_WEB", "http://127.0.0.1:1");
            Restart(phone);
            Shows("Could not get your user account.");
            Dismiss();
            Environment.SetEnvironmentVariable("LANLEVEXFIT_WEB", web);
            Run();
            RunKeeper.Activity run = Store<RunKeeper.Store>("runkeeper.json").Activities.Single();
            Assert.Equal(("Running", 600.0), (run.Type, run.Duration));

            Go("Menu", "Settings", "RunKeeper");
            WaitFor("sprite=RunKeeperIn");
            // Disconnecting removes the app's grant from the server's store.
            Assert.Empty(Store<RunKeeper.Store>("runkeeper.json").Grants);
        }

        [Fact]
        public void WalgreensConnects_ReceivesARunTheDaysStepsAndALoggedExercise_AndDisconnects()
        {
            Guest();
            Connect("Walgreens");
            Run();
            Go("DONE");
            Steps(1200);
            Go("DONE");
            Steps(1500);
            Go("DONE", "Workout", "Log a Single Exercise", "Choose an Exercise", "Gym", "Bench Press");
            Engine.Type("sets", "3");
            Go("LOG EXERCISE");
            Engine.Wait(1);

            List<Walgreens.Record> records = WalgreensRecords;
            Assert.Equal(new[] { "running", "total_steps", "general_exercise" }, records.Select(r => r.Type));
            // The second record holds 1500, the latest total of the day's steps, and no extra
            // record is added for the first total.
            Assert.Equal("1500", records[1].Value);
            Assert.Equal("{\"duration\":60,\"type\":\"Bench Press\"}", records[2].Value);

            Go("Menu", "Settings", "Walgreens");
            WaitFor("sprite=WalgreensIn");
            Assert.Empty(Store<Walgreens.Store>("walgreens.json").Grants);
        }

        // A refused sign-in is reported, and the next try goes through.
        [Fact]
        public void ARefusedWalgreensSignInDoesNotBlockTheNextTry()
        {
            Guest();
            // With no Walgreens user the sign-in ends with access_denied, which the test waits for
            // before putting the user back.
            Walgreens.User = null;
            Go("Menu", "Settings");
            Press("Walgreens");
            Press("AlertView/confirmButton");
            WaitFor("Received the following error: access_denied");
            Dismiss();
            Walgreens.User = "walgreens-user";
            Press("Walgreens");
            Press("AlertView/confirmButton");
            WaitFor("sprite=WalgreensOut");
        }

        // The phone sends the day's running total: each rise is stored, rewarded by its increase and shown; a restart builds the same.
        [Fact]
        public void StepsFromThePhoneAreStoredForTheDay_Rewarded_AndShownOnStatistics()
        {
            string phone = Guest();
            Steps(1200);
            Shows("You've walked a total of 1200 steps today.");
            Shows("XP: \"120\"");
            Go("DONE");
            Steps(1500);
            // 1200 steps give 120 XP; the rise to 1500 gives 30, one per ten steps of the 300
            // increase; the drop to 1400 gives no goal screen.
            Shows("XP: \"30\"");
            Go("DONE");
            Steps(1400);
            Assert.DoesNotContain("GoalCompleteView", Engine.Screen());
            Go("Menu", "Stats");
            Shows("Value: \"1500\"");

            Restart(phone);
            Go("Menu", "Stats");
            Shows("Value: \"1500\"");
            Assert.Equal(1500, Rows(HealthUnit.STEPS).Single().Value);
            // Calories come from the same helper the app uses, compared to three decimal places.
            Assert.Equal(Helper.CaloriesBurnedForSteps(1500), Rows(HealthUnit.CALORIES).Single().Value, 3);
        }

        // The app started with the day's 8000 steps and runs past midnight: that day's rows are closed and new ones begin;
        // back after ten minutes away, the app asks for the steps of the day it is, not of the day it started.
        [Fact]
        public void ANewDayStartsNewRows_AndTheStepsAskedForAfterTenMinutesAwayAreThatDays()
        {
            string phone = Guest();
            Steps(8000);
            Go("DONE");
            Restart(phone);
            DateTime yesterday = DateTime.Today.AddDays(-1);
            var manager = UnityEngine.Object.FindObjectOfType<HealthManager>();
            // The open items and every stored row are moved to yesterday by reflection, so the
            // next totals fall on a new day without changing the clock.
            foreach (string f in new[] { "_stepsItem", "_caloriesItem" })
                ((HealthItem)typeof(HealthManager).GetField(f, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager)).Date = yesterday;
            manager._database.Execute("UPDATE HealthItem SET Date = ?", yesterday);

            Steps(300);
            Steps(500);
            Go("DONE");
            Engine.Pause();
            var last = typeof(AppStateWatcher).GetField("_lastDate", BindingFlags.NonPublic | BindingFlags.Instance);
            // Set while paused, so the resume sees the app as away for ten minutes.
            last.SetValue(AppStateWatcher.Instance, DateTime.Now.AddMinutes(-10));
            Engine.Resume();
            Engine.Wait(1);

            // Yesterday's row keeps its 8000 and today's holds only the new day's latest total,
            // 500.
            Assert.Equal(new[] { (yesterday, 8000.0), (DateTime.Today, 500.0) }, Rows(HealthUnit.STEPS).OrderBy(r => r.Date).Select(r => (r.Date, r.Value)));
            Assert.Equal(2, Rows(HealthUnit.CALORIES).Count);
        }

        // An expired token is refreshed on coming back to the app, and before an upload, which then goes on; a refresh the
        // server refuses is reported.
        [Fact]
        public void AnExpiredGoogleFitTokenIsRefreshedOnReturnAndBeforeAnUpload_ARefusedRefreshIsReported()
        {
            string phone = Guest();
            Connect("GoogleFit");
            string token = Expire(phone);
            Engine.Pause();
            // Pausing and resuming after the expiry makes the app refresh, so the saved access
            // token changes.
            Engine.Resume();
            Engine.Wait(1);
            Assert.NotEqual(token, Token());

            token = Expire(phone);
            Steps(1200);
            Go("DONE");
            Assert.Equal(1200, Fit.Sources.Single().Points.Single().Value.Single().IntVal);
            Assert.NotEqual(token, Token());

            Expire(phone);
            // The user ends the app's access from the Google account.
            Edit<List<GoogleAccounts.Grant>>("google.json", all => all.Clear());
            Steps(1500);
            WaitFor("invalid_grant");
        }

        /// <summary>
        /// Single: each test has one grant, as Connect made it.
        /// </summary>
        string Token() { return Store<List<GoogleAccounts.Grant>>("google.json").Single().AccessToken; }

        // The saved token, its expiry moved an hour back, as a phone finds it after an hour away; returns the old token.
        string Expire(string phone)
        {
            var saved = (Dictionary<string, object>)Json.Deserialize(PlayerPrefs.GetString("GoogleFitData"));
            saved["expire_date"] = DateTime.Now.AddHours(-1).ToString();
            PlayerPrefs.SetString("GoogleFitData", Json.Serialize(saved));
            // Saved before the restart so the relaunch reads the moved expiry.
            PlayerPrefs.Save();
            Restart(phone);
            return (string)saved["access_token"];
        }
    }
}
