/*
 * Checks the statistics screen against rows written straight into the phone's SimpleSQL database,
 * the profile fields across a restart, and StatisticsSet's seven-bucket daily, weekly and monthly
 * windows directly. Stored seeds the database and relaunches, so the screen counts everything at
 * start. AsIfMadeOn and Counted build sets dated as if made on another day, so that Update's
 * roll-over can be checked by position. The last test covers the personal running records.
 */
using System;
using System.Reflection;
using SimpleSQL;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LanlevexFit.Tests.TestApp;

namespace LanlevexFit.Tests
{
    // The statistics screen, its history graphs, the day roll-over, the profile and the running records (issue 11).
    [Collection("engine")]
    public class StatisticsTests
    {
        static readonly DateTime Today = DateTime.Today;
        /// <summary>
        /// Labels are compared with day and month names in en-US.
        /// </summary>
        static readonly System.Globalization.CultureInfo En = System.Globalization.CultureInfo.GetCultureInfo("en-US");

        /// <summary>
        /// A missing target fails with the whole screen dump in the message.
        /// </summary>
        static string Text(string path) { var t = Engine.Target<Text>(path); Assert.True(t != null, path + " is not on\n" + Engine.Screen()); return t.text; }
        static string Field(string name) { return Engine.Target<InputField>(name).text; }

        static void OpenStatistics()
        {
            Press("Menu");
            Press("Stats");
        }

        // What earlier days left in the phone's database: exercises done or abandoned, a finished plan, step and calorie counts.
        static void Stored()
        {
            Device(Fresh());
            Launch();
            Press("Skip Intro");
            Press("Continue as Guest");
            Engine.Wait(1);
            var db = UnityEngine.Object.FindObjectOfType<SimpleSQLManager>();
            // Each call inserts one exercise row with a new UID, fixed exercise and plan ids, the
            // status as an int and type 0.
            Action<DateTime, ScheduledItemStatus> exercise = (day, status) => db.Execute(
                "INSERT INTO ScheduledExercise (UID, ScheduledDay, ExerciseID, ScheduledProgramID, Status, Type) VALUES (?, ?, ?, ?, ?, ?)",
                Guid.NewGuid().ToString(), day, "pushups", "plan", (int)status, 0);
            // Two exercises are completed today, and yesterday has one completed and one
            // abandoned, so 3 of 4 are completed and the rate shows 75%.
            exercise(Today.AddHours(9), ScheduledItemStatus.COMPLETED);
            exercise(Today.AddHours(10), ScheduledItemStatus.COMPLETED);
            exercise(Today.AddDays(-1), ScheduledItemStatus.COMPLETED);
            exercise(Today.AddDays(-1), ScheduledItemStatus.ABANDONED);
            // The routine's completion date is today, which makes it one workout.
            db.Execute("INSERT INTO ScheduledRoutineTableItem (UID, RoutineId, StartDate, CompletionDate) VALUES (?, ?, ?, ?)", "done", "gone", Today.AddDays(-3), Today.AddHours(8));
            db.Execute("INSERT INTO HealthItem (UID, Value, UnitType, Date) VALUES (?, ?, ?, ?)", "s", 4000.0, (int)HealthUnit.STEPS, Today);
            db.Execute("INSERT INTO HealthItem (UID, Value, UnitType, Date) VALUES (?, ?, ?, ?)", "c", 228.0, (int)HealthUnit.CALORIES, Today);
            // Pausing and relaunching makes the screen read the rows that were just written.
            Engine.Pause();
            Launch();
        }

        // As the constructor would have dated the buckets on THEN; each bucket's value is kept.
        static void AsIfMadeOn(StatisticsSet set, DateTime then)
        {
            for (int i = 0; i < 7; i++)
            {
                // Bucket 6 is dated on then and bucket 0 six days before it; weekly buckets step
                // back by weeks from the start of then's week, and monthly buckets by months from
                // the start of its month.
                set.DailyData[i].Date = then.AddDays(i - 6);
                set.WeeklyData[i].Date = then.StartOfWeek().AddDays(7 * (i - 6));
                set.MonthlyData[i].Date = then.StartOfMonth().AddMonths(i - 6);
            }
        }

        static StatisticsSet Counted(DateTime then)
        {
            var set = new StatisticsSet();
            AsIfMadeOn(set, then);
            // The values 1 to 7, 10 to 70 and 100 to 700 show each bucket's old position after a
            // shift.
            for (int i = 0; i < 7; i++) { set.DailyData[i].Value = i + 1; set.WeeklyData[i].Value = 10 * (i + 1); set.MonthlyData[i].Value = 100 * (i + 1); }
            return set;
        }

        [Fact]
        public void StatisticsScreenShowsTheCardsTheRateAndEachIntervalsHistory()
        {
            Stored();
            OpenStatistics();
            Assert.Equal("4000", Text("Steps/Value"));
            Assert.Equal("228", Text("Calories/Value"));
            Assert.Equal("3", Text("Exercises/Value"));
            Assert.Equal("1", Text("Workouts/Value"));
            Assert.Equal("75%", Text("CompletionRate/Rate"));
            Assert.Equal(0.75f, Engine.Target<Image>("CompletionRate/Fill").fillAmount);

            Press("Exercises/History");
            Assert.Equal("Exercise History", Text("StatisticsHistory/Header"));
            Assert.Equal("3", Text("StatisticsHistory/Lifetime"));
            Assert.Equal(Today.ToString("ddd", En), Text("Bar7/Label"));
            // Today's 2 exercises are the tallest bar, so its fill is 1, and yesterday's single
            // exercise fills half as much.
            Assert.Equal(1f, Engine.Target<Image>("Bar7/Fill").fillAmount);
            Assert.Equal(0.5f, Engine.Target<Image>("Bar6/Fill").fillAmount);
            Assert.Equal(Today.ToShortDateString(), Text("Row7/Date"));
            Assert.Contains(">2 </color>exercises", Text("Row7/Value"));

            Press("Weekly");
            Assert.Equal(Today.StartOfWeek().Month + "/" + Today.StartOfWeek().Day, Text("Bar7/Label"));
            Press("Monthly");
            Assert.Equal(Today.ToString("MMM", En), Text("Bar7/Label"));
            Assert.Equal(Today.ToString("MMMM", En), Text("Row7/Date"));
            Assert.Contains(">3 </color>exercises", Text("Row7/Value"));

            Engine.Key("Escape");
            Press("Workouts/History");
            Press("Weekly");
            Assert.Contains(">1 </color>routines", Text("Row7/Value"));
            Press("Monthly");
            Assert.Contains(">1 </color>routines", Text("Row7/Value"));
        }

        [Fact]
        public void AnExerciseLoggedInTheAppCountsAtOnce()
        {
            Stored();
            Press("Workout");
            Press("OK");
            // Logging 3 sets of one crunch counts as one exercise: 4 in all, 4 of 5 is 80%, and
            // today's row becomes 3.
            Press("LogSingle");
            Press("OK");
            Press("Choose an Exercise");
            Press("Abs");
            Press("Crunch");
            Engine.Type("sets", "3");
            Press("LOG EXERCISE");
            OpenStatistics();
            Assert.Equal("4", Text("Exercises/Value"));
            Assert.Equal("80%", Text("CompletionRate/Rate"));
            Press("Exercises/History");
            Assert.Contains(">3 </color>exercises", Text("Row7/Value"));
        }

        [Fact]
        public void ResumingOnANewDayRollsTheWindows()
        {
            Stored();
            OpenStatistics();
            // The app last counted yesterday: its buckets and the view's last update are a day old.
            var view = StatisticsView.Instance;
            // Every card's set is redated to yesterday and the private _lastUpdatedDate is set
            // through reflection, so the resume sees a new day.
            foreach (StatsComponent card in view._statsComponents) AsIfMadeOn(card.InformationSet, Today.AddDays(-1));
            typeof(StatisticsView).GetField("_lastUpdatedDate", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(view, Today.AddDays(-1));

            Engine.Pause();
            Engine.Resume();
            Press("Exercises/History");
            Assert.Equal(Today.ToShortDateString(), Text("Row7/Date"));
            // The roll-over moves today's 2 into yesterday's row and opens an empty row for today;
            // Row1 is six days back.
            Assert.Contains(">0 </color>", Text("Row7/Value"));
            Assert.Equal(Today.AddDays(-1).ToShortDateString(), Text("Row6/Date"));
            Assert.Contains(">2 </color>", Text("Row6/Value"));
            Assert.Equal(Today.AddDays(-6).ToShortDateString(), Text("Row1/Date"));
        }

        [Fact]
        public void ProfileEnteredOnTheScreenIsShownAgainAfterARestart()
        {
            Device(Fresh());
            Launch();
            Press("Skip Intro");
            Press("Continue as Guest");
            Engine.Wait(1);
            OpenStatistics();
            Engine.Type("Age", "34");
            Engine.Type("Weight", "180");
            Engine.Type("Feet", "6");
            Engine.Type("Inches", "1");
            Engine.Type("Inches", "one"); // does not parse: the height keeps 6' 1"
            // The profile is typed, the app is paused, and a new Launch must show the same four
            // fields.
            Engine.Pause();

            Launch();
            OpenStatistics();
            Assert.Equal("34", Field("Age"));
            Assert.Equal("180", Field("Weight"));
            Assert.Equal("6", Field("Feet"));
            Assert.Equal("1", Field("Inches"));
        }

        [Fact]
        public void ARollOverShiftsEachBucketByTheDaysWeeksOrMonthsPassed()
        {
            StatisticsSet set = Counted(Today.AddDays(-1));
            // Made yesterday, the set shifts by one: 2 to 7 move down and 5 fills the new day. The
            // HashSet count checks that the shift leaves seven distinct buckets.
            set.Update(5);
            for (int i = 0; i < 7; i++) Assert.Equal(Today.AddDays(i - 6), set.DailyData[i].Date);
            Assert.Equal(new[] { 2, 3, 4, 5, 6, 7, 5 }, Array.ConvertAll(set.DailyData, d => d.Value));
            Assert.Equal(7, new System.Collections.Generic.HashSet<StatisticsData>(set.DailyData).Count);
            // A second Update on the same day adds to today's bucket: 5 + 1 = 6.
            set.Update(1);
            Assert.Equal(6, set.DailyData[6].Value);

            set = Counted(Today.AddDays(-3));
            // Three days shift by three, so the 4, 5, 6 and 7 stay, two empty days follow, and
            // then today's 5.
            set.Update(5);
            Assert.Equal(new[] { 4, 5, 6, 7, 0, 0, 5 }, Array.ConvertAll(set.DailyData, d => d.Value));
            Assert.Equal(Today.AddDays(-2), set.DailyData[4].Date);

            set = Counted(Today.AddDays(-7));
            // After seven days every daily bucket is gone, while the weekly window has moved by a
            // single week.
            set.Update(0);
            Assert.Equal(new int[7], Array.ConvertAll(set.DailyData, d => d.Value));
            Assert.Equal(new[] { 20, 30, 40, 50, 60, 70, 0 }, Array.ConvertAll(set.WeeklyData, d => d.Value));
            for (int i = 0; i < 7; i++) Assert.Equal(Today.StartOfWeek().AddDays(7 * (i - 6)), set.WeeklyData[i].Date);

            // The phone's clock set back over a month: the windows end today again.
            set = Counted(Today.AddMonths(1).AddDays(7));
            set.Update(4);
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 4 }, Array.ConvertAll(set.DailyData, d => d.Value));
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 4 }, Array.ConvertAll(set.WeeklyData, d => d.Value));
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 4 }, Array.ConvertAll(set.MonthlyData, d => d.Value));
            for (int i = 0; i < 7; i++) Assert.Equal(Today.AddDays(i - 6), set.DailyData[i].Date);
            Assert.Equal(Today.StartOfWeek(), set.WeeklyData[6].Date);
            Assert.Equal(Today.StartOfMonth().AddMonths(-6), set.MonthlyData[0].Date);
        }

        [Fact]
        public void MonthlyRollOverDatesEachBucketByItsOwnMonthAcrossYears()
        {
            // Made at the start of the month two months back, the monthly window shifts by two:
            // 300 to 700, an empty month, and then 9.
            StatisticsSet set = Counted(Today.StartOfMonth().AddMonths(-2));
            set.Update(9);
            for (int i = 0; i < 7; i++) Assert.Equal(Today.StartOfMonth().AddMonths(i - 6), set.MonthlyData[i].Date);
            Assert.Equal(new[] { 300, 400, 500, 600, 700, 0, 9 }, Array.ConvertAll(set.MonthlyData, d => d.Value));
        }

        [Fact]
        public void RecordsSeedOnTheFirstRunThenCountOnlyABetterOne_AndAreKeptAfterARestart()
        {
            Device(Fresh());
            Launch();
            PersonalRecords records = LanlevexFitUser.CurrentUser.PersonalRecord;
            // On the first run each check stores the value it is given and returns false, and a
            // pace of 0 stores nothing.
            Assert.False(records.CheckDistance(3000));
            Assert.False(records.CheckDuration(900));
            Assert.False(records.CheckPace(0)); // a run with no distance has no pace
            Assert.False(records.CheckPace(5));
            // After that only a better value returns true: 5000 beats 3000, 600 doesn't beat 900,
            // and for pace the lower 4.5 beats 5 while 6 doesn't.
            Assert.True(records.CheckDistance(5000));
            Assert.False(records.CheckDuration(600));
            Assert.False(records.CheckPace(6));
            Assert.True(records.CheckPace(4.5));
            LanlevexFitUser.CurrentUser.SavePRs();

            Launch();
            records = LanlevexFitUser.CurrentUser.PersonalRecord;
            // SavePRs before the relaunch keeps the better distance, the seeded duration and the
            // better pace.
            Assert.Equal(5000, records.FurthestDistance);
            Assert.Equal(900, records.LongestDuration);
            Assert.Equal(4.5, records.QuickestPace);
        }
    }
}
