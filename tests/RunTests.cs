/*
 * Drives the run-tracking screen as a guest, feeding it location points through the engine's
 * message send to the Run object and reading the figures it shows. Each test signs in on fresh
 * data, opens the screen through OpenRun, may set a goal, and presses State to start, pause and
 * resume a run. Results are checked on screen and in the user's coins, personal records, stored
 * preferences and the recorded analytics, HealthKit and Android calls. The xUnit engine collection
 * runs these tests one at a time, so the location flag changed in one test is set back before the
 * next.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LanlevexFit.Tests.TestApp;

namespace LanlevexFit.Tests
{
    // The GPS run screen: starting a run, tracking the points the phone sends, goals, finishing and discarding (issue 18).
    [Collection("engine")]
    public class RunTests
    {
        static LanlevexFitUser User { get { return LanlevexFitUser.CurrentUser; } }

        static string Guest()
        {
            string data = Fresh();
            Device(data);
            Launch();
            Press("Skip Intro");
            Press("Continue as Guest");
            Engine.Wait(1);
            return data;
        }

        static void Dismiss()
        {
            while (AlertView.IsOpen) Engine.Click("AlertView/confirmButton");
        }

        /// <summary>
        /// Dismiss after each of the first two presses closes those screens' first-visit notices.
        /// </summary>
        static void OpenRun()
        {
            Press("Workout");
            Dismiss();
            Press("Log a Single Exercise");
            Dismiss();
            Press("Track a Run");
        }

        /// <summary>
        /// Chooses no goal, then presses State, which starts the run.
        /// </summary>
        static void StartRun()
        {
            OpenRun();
            Press("NO GOAL");
            Press("State");
        }

        // A point as the phone's location service sends it: seconds from the start and metres since the last point.
        static void Point(double seconds, double meters, string type = "gps")
        {
            // InvariantCulture keeps a dot as the decimal mark, so 1609.344 is never written as
            // 1609,344. Send must return true, meaning the message reached the Run object.
            Assert.True(Engine.Send("Run", "GetLocationData", string.Format(CultureInfo.InvariantCulture,
                "{{\"timestamp\":{0},\"latitude\":40.0,\"longitude\":-75.0,\"altitude\":10,\"type\":\"{1}\",\"total_distance\":{2},\"accuracy\":5}}", seconds, type, meters)));
        }

        /// <summary>
        /// Reads the text under a figure's Value child, such as Distance/Value.
        /// </summary>
        static string Figure(string name) { return Engine.Target<Text>(name + "/Value").text; }

        /// <summary>
        /// True only while a button of that name can be found; FINISH exists only while a run is
        /// going.
        /// </summary>
        static bool Shown(string button) { return Engine.Target<Button>(button) != null; }

        /// <summary>
        /// Counts the analytics events for runs, to show when a finished run was reported.
        /// </summary>
        static int RunHits() { return GoogleAnalytics.Client.Hits.Count(h => h.StartsWith("event Exercise|Run|")); }

        [Fact]
        public void StartARun_AsksForAGoal_NeedsGoodAccuracy_AndAsksBeforeLeaving()
        {
            Guest();
            // Clears the recorded Android calls, so the Init check below sees only this run's
            // calls.
            AndroidJavaObject.Calls.Clear();
            OpenRun();
            Shows("Choose Your Goal");
            Press("NO GOAL");
            // At an accuracy of 250 the run does not start and a warning shows; at 12 it starts.
            Engine.Send("Run", "Accuracy", "250");
            Press("State");
            Shows("Your gps accuracy is extremely low");
            Dismiss();
            Assert.False(Shown("FINISH"));

            Engine.Send("Run", "Accuracy", "12");
            Press("State");
            Assert.True(Shown("FINISH"));
            Assert.Contains(AndroidJavaObject.Calls, c => c.EndsWith(".LocationServicesManager.Init"));
            Press("Back");
            Shows("If you go back you will stop and delete you current run.");
            Press("CANCEL");
            Assert.True(Shown("FINISH"));
            // A nav-bar button confirmed during a run goes where it was pressed.
            Press("Menu");
            Press("OK");
            Shows("\n  Menu\n");
        }

        [Fact]
        public void ARunEndedByTheLocationServiceIsLeftWithoutAsking()
        {
            Guest();
            StartRun();
            Point(0, 0, "start");
            // An end point from the location service finishes the run by itself, so Escape
            // afterwards leaves without the stop-and-delete prompt.
            Point(600, 1000, "end");
            Shows("You completed a run of");
            Press("DONE");
            Engine.Key("Escape");
            Shows("\n  LogExercise\n");
        }

        [Fact]
        public void TrackARun_ShowsDistanceTimePaceCaloriesAndCoins_PausesAndShowsTheGoal()
        {
            Guest();
            OpenRun();
            Press("TIME");
            Engine.Type("Value", "30");
            Press("CONFIRM");
            Assert.Equal("30:00", Figure("Goal"));
            Shows("MINUTES");
            Press("State");

            // The start point's 500 metres are not counted, so the distance stays 0.0.
            Point(0, 500, "start");
            Assert.Equal("0.0", Figure("Distance"));
            // 1609.344 metres is one mile, so distance is shown in miles.
            Point(480, 1609.344);
            Assert.Equal("1", Figure("Distance"));
            Assert.Equal("08:00", Figure("Time"));
            Point(960, 1609.344);
            Assert.Equal("2", Figure("Distance"));
            Assert.Equal("16:00", Figure("Time"));
            // Pace is per kilometre: 16 minutes over 3.219 km is about 4.97 minutes, shown as
            // 4:58.
            Assert.Equal("4:58", Figure("Pace"));
            Assert.Equal("225", Figure("Calories"));
            Assert.Equal("24", Figure("Coins"));
            // The clock keeps running between points.
            Engine.Wait(2);
            Assert.Equal("16:02", Figure("Time"));

            // State now pauses, so the five-second wait and the 1000-metre point add nothing.
            Press("State");
            Engine.Wait(5);
            Point(1200, 1000);
            Assert.Equal("2", Figure("Distance"));
            Assert.Equal("16:02", Figure("Time"));
            Press("State");
            Engine.Wait(2);
            Assert.Equal("16:04", Figure("Time"));
        }

        [Fact]
        public void FinishARun_ChecksRecords_RewardsXpAndCoins_AndHandsTheRunOn()
        {
            Guest();
            int hits = RunHits(), healthKit = dranevel.iOS.HealthKit.HealthKitBinding.Runs.Count;
            StartRun();
            Point(0, 0, "start");
            Point(1800, 5000);
            Press("FINISH");

            // 1800 s gives 30 XP, 3.11 mi gives 150; the first run only sets the records.
            Shows("You completed a run of 3.11mi");
            Assert.Equal("180", Engine.Target<Text>("GoalCompleteView/XP").text);
            Assert.Equal(36, User.Coins);
            // The two values are compared to one decimal place.
            Assert.Equal(5000, User.PersonalRecord.FurthestDistance, 1);
            // Records are also stored in preferences as JSON under personal_records.
            Assert.Contains("\"Longest\":5000", PlayerPrefs.GetString("personal_records"));
            Assert.Equal(hits + 1, RunHits());
            Assert.Equal(healthKit + 1, dranevel.iOS.HealthKit.HealthKitBinding.Runs.Count);
            Assert.False(Shown("FINISH"));
        }

        [Fact]
        public void ABetterRunEarnsEachRecordsXp_AndARunStoppedBeforeAnyPointEndsCleanly()
        {
            Guest();
            StartRun();
            // This first run gets no start point.
            Point(1800, 5000);
            Press("FINISH");
            Press("DONE");
            Press("State");
            // Resumed after DONE, 8000 m in 2400 s is 5.0 min/km, which beats the first run's
            // 6:00.
            Point(2400, 8000);
            Press("FINISH");

            // 40 + 4 mi × 50 + three records × 100 (longer, further, faster than 6:00 min/km).
            Assert.Equal("540", Engine.Target<Text>("GoalCompleteView/XP").text);
            Assert.Equal(36 + 108, User.Coins);
            // The quickest pace is in minutes per kilometre, compared to two places.
            Assert.Equal(5.0, User.PersonalRecord.QuickestPace, 2);

            Press("DONE");
            Press("State");
            // Finishing before any point ends the run: FINISH goes away, State shows Play again
            // and the coins stay the same.
            Press("FINISH");
            Assert.False(Shown("FINISH"));
            Assert.Equal("Play", Engine.Target<Image>("State/Icon").sprite.name);
            Assert.Equal(36 + 108, User.Coins);
        }

        [Fact]
        public void ADiscardedRunGivesNothing_AndTheNextRunStartsAfresh()
        {
            Guest();
            int hits = RunHits();
            StartRun();
            Point(0, 0, "start");
            Point(1800, 5000);
            Press("Back");
            // OK confirms the back-out, which deletes the run.
            Press("OK");

            Assert.Equal(0, User.Coins);
            Assert.Equal(hits, RunHits());
            // Still -1, the value it has before any run is kept.
            Assert.Equal(-1, User.PersonalRecord.FurthestDistance);
            Press("Track a Run");
            // The screen reopens without a run in progress.
            Assert.False(Shown("FINISH"));
            Press("NO GOAL");
            Press("State");
            Point(600, 1000);
            Press("FINISH");
            Assert.Equal(hits + 1, RunHits());
            // A 600-second, 1000-metre run is worth 2 coins and one analytics event.
            Assert.Equal(2, User.Coins);
        }

        [Fact]
        public void TheGoalAlertStartsOverEachTime_AndDontShowAgainIsKept()
        {
            string data = Guest();
            OpenRun();
            Press("DISTANCE");
            // A value that is not a number is not taken: the alert stays for another.
            Press("CONFIRM");
            Engine.Type("Value", "x");
            Press("CONFIRM");
            Shows("Choose Your Goal");
            Engine.Type("Value", "3");
            Press("CONFIRM");
            Assert.Equal("3", Figure("Goal"));
            // Leaving and coming back resets the goal to NONE, and the alert no longer asks for a
            // value.
            Press("Back");
            Press("Track a Run");
            Assert.Equal("NONE", Figure("Goal"));
            Assert.False(Shown("CONFIRM"));
            Press("TIME");
            Engine.Type("Value", "20");
            Press("CONFIRM");
            Assert.Equal("20:00", Figure("Goal"));

            Press("Back");
            Press("Track a Run");
            // The choice must survive the relaunch on the same data that follows.
            Engine.Toggle("Don't show again");
            Press("NO GOAL");
            Device(data);
            Launch(seconds: 2);
            Dismiss();
            OpenRun();
            Assert.DoesNotContain("Choose Your Goal", Engine.Screen());
        }

        [Fact]
        public void WithLocationOffTheRunCannotStartUntilItIsTurnedOn()
        {
            Guest();
            // The location flag is shared with later tests, so finally sets it back even if an
            // assertion fails.
            Input.location.isEnabledByUser = false;
            try
            {
                OpenRun();
                Shows("You don't have location services enabled");
                Assert.DoesNotContain("Choose Your Goal", Engine.Screen());
                // State cannot be pressed while location is off.
                Assert.False(Engine.Target<Button>("State").interactable);
                Input.location.isEnabledByUser = true;
                Press("OK");
                Press("State");
                Assert.True(Shown("FINISH"));
            }
            finally { Input.location.isEnabledByUser = true; }
        }
    }
}
