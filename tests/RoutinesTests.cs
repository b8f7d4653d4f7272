/*
 * Drives the running app through the engine's test hooks as a guest. Each test starts from fresh
 * device data, presses buttons by label or object path, and checks the screen text, the stored
 * tables and the app's singletons. Guest, App and Restart set up or relaunch the device; Restart
 * reuses the data handle Guest returned, so stored plans survive a relaunch. Go presses buttons in
 * order and clears alerts after each press, because first visits raise notices. Some tests build
 * ScheduledRoutine, Workout and Routine objects directly to check the date and step rules without
 * the screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static LanlevexFit.Tests.TestApp;

namespace LanlevexFit.Tests
{
    // The plan and workout jobs of the main scene, as a person runs them, and the rules they rest on.
    [Collection("engine")]
    public class RoutinesTests
    {
        /// <summary>
        /// Pressed as a label and looked for on screen; the reminder texts and today's workout list
        /// also carry this name.
        /// </summary>
        const string FreePlan = "Classic Bodyweight Abs";
        /// <summary>
        /// Indexed by DayOfWeek's integer value, where Sunday is 0, so Days[Today] is today's
        /// weekday button label.
        /// </summary>
        static readonly string[] Days = { "SUN", "MON", "TUE", "WED", "THU", "FRI", "SAT" };
        /// <summary>
        /// Read once when the class loads; ScheduleFreePlan and the assertions compare plan
        /// weekdays against it.
        /// </summary>
        static readonly int Today = (int)DateTime.Today.DayOfWeek;

        /// <summary>
        /// Signs in as a guest on new device data and returns that data's handle, so a test can
        /// relaunch on the same data with Restart.
        /// </summary>
        static string Guest()
        {
            string data = Fresh();
            Device(data);
            Launch();
            Press("Skip");
            Engine.Wait(1);
            Press("Continue as Guest");
            Engine.Wait(2);
            return data;
        }

        /// <summary>
        /// Launches on new data without passing the intro, for tests that build routine objects and
        /// only need the app's singletons loaded.
        /// </summary>
        static void App()
        {
            Device(Fresh());
            Launch();
        }

        /// <summary>
        /// Relaunches on the same data, waiting two seconds and closing any notices, so the checks
        /// that follow read what was stored rather than what was left on screen.
        /// </summary>
        static void Restart(string data)
        {
            Device(data);
            Launch(seconds: 2);
            Dismiss();
        }

        // First-time help and notices: read and closed.
        static void Dismiss()
        {
            while (AlertView.IsOpen) Engine.Click("AlertView/confirmButton");
        }

        /// <summary>
        /// Clears alerts after every press, not just the last one, so a notice raised by one press
        /// is closed before the next label is looked for.
        /// </summary>
        static void Go(params string[] buttons)
        {
            foreach (string b in buttons) { Press(b); Dismiss(); }
        }

        // The free plan's days are Mon, Wed, Fri. Unless today is one of them, a day is moved onto today;
        // with edit, a day is always moved and the moved day loses an exercise. Returns the plan's weekdays.
        static int[] ScheduleFreePlan(bool edit = false)
        {
            // Goes from the workout tab down to the free plan's weekday picker; the wait and
            // Dismiss let the picker's first-time help appear and then close it.
            Go("Workout", "Choose a Workout Plan", "Abs", FreePlan, "PICK WORKOUT DAYS");
            Engine.Wait(1);
            Dismiss();
            // Starts from the plan's own weekdays and mirrors each move made on screen, so the
            // returned array matches what gets scheduled.
            var days = new List<int> { 1, 3, 5 };
            // Odd weekday numbers are the plan's Monday, Wednesday and Friday. On an even day
            // (Sunday, Tuesday, Thursday, Saturday) today has no workout, so one is moved onto it.
            if (edit || Today % 2 == 0)
            {
                // On a Tuesday (2), from is 3 and to is 2, giving Mon, Fri, Tue; on a Saturday,
                // from falls back to 5. With edit on a Monday (1), from is 3 and to is 4, giving
                // Mon, Fri, Thu; on a Friday, from falls back to 3, so it is never today.
                int from = Today % 2 == 0 ? (Today == 6 ? 5 : Today + 1) : (Today == 5 ? 3 : Today + 2);
                int to = Today % 2 == 0 ? Today : from + 1;
                // Pressing the source weekday and then the target moves that day's workout.
                Go(Days[from], Days[to]);
                days.Remove(from);
                days.Add(to);
                // The moved day's exercise entry is addressed by the full weekday name that
                // DayOfWeek's ToString gives, such as Thursday.
                if (edit) Go(((DayOfWeek)to) + "/Items/WeekdayExercise(Clone)", "REMOVE");
            }
            // Whichever branch ran, today ends up a plan day, which the tests that start or count
            // today's workout rely on.
            Go("PICK START DATE", "SCHEDULE");
            Engine.Wait(2);
            Dismiss();
            return days.ToArray();
        }

        /// <summary>
        /// Reaches the manager's database handle directly, so tests can count stored rows once the
        /// screens are done.
        /// </summary>
        static SimpleSQL.SimpleSQLManager Database { get { return RoutineManager.Instance._database; } }

        [Fact]
        public void BrowsePlansAndExercises()
        {
            Guest();
            Go("Workout", "Choose a Workout Plan", "Abs");
            Shows(FreePlan);
            Shows("3 Days per Week / Easy");
            Shows("GO!");
            // Back returns to the category list before Gym is opened; its plan is locked, so it
            // reads SUBSCRIBE instead of GO!.
            Go("Back", "Gym");
            Shows("Gym Strength Builder");
            Shows("SUBSCRIBE");
            Go("Workout", "Log a Single Exercise", "Choose an Exercise", "Abs");
            Shows("Leg Raise");
            // Rows in the list carry their category's sprite, while the info page opened next
            // shows the exercise's own sprite.
            Shows("icon: Image sprite=Abs");
            // Opens an exercise entry's info page by object path rather than by label.
            Go("Exercise(Clone)/Info");
            Shows("Bicycle Crunch");
            Shows("Icon: Image sprite=BicycleCrunch");
            Shows("Bring each elbow to the opposite knee");
        }

        [Fact]
        public void PreviewTheFreePlan()
        {
            Guest();
            Go("Workout", "Choose a Workout Plan", "Abs", FreePlan);
            Shows("2 weeks");
            // Long exercise names are cut short with an ellipsis on the plan preview.
            Shows("Bicycle C...");
            Shows("PICK WORKOUT DAYS");
            // Pressing an exercise in the preview opens its description.
            Go("Plank");
            Shows("Hold a straight line from head to heels");
        }

        [Fact]
        public void ScheduleAPresetPlanWithAMovedDay()
        {
            string data = Guest();
            // Notifications are counted before scheduling, so only the reminders this plan adds
            // are checked.
            int sent = ELANNotification.Sent.Count;
            int[] days = ScheduleFreePlan(edit: true);
            // The trailing newline makes the match the exact Workout sprite, not a longer name
            // such as WorkoutComplete that starts the same way.
            Shows("Image sprite=Workout\n");
            Shows("Text: \"" + FreePlan + "\"");
            var reminders = ELANNotification.Sent.Skip(sent).ToList();
            // One reminder for each plan day from today to the end of this week, plus three for
            // the plan's second week. On a Monday with Mon, Fri, Thu that is 3 + 3 = 6.
            Assert.Equal(days.Count(d => d >= Today) + 3, reminders.Count);
            Assert.All(reminders, n => Assert.Equal(FreePlan + " has a workout scheduled today.", n.message));
            // The relaunch shows that the schedule and the removed exercise were stored.
            Restart(data);
            Shows("Text: \"" + FreePlan + "\"");
            Go(FreePlan);
            // Counts occurrences by splitting the screen text. On an even day, today is the moved
            // day, which lost one exercise, so 5 of 6 remain; on an odd day, the moved day is
            // another day and today keeps all 6.
            Assert.Equal(Today % 2 == 0 ? 5 : 6, Engine.Screen().Split("WorkoutExercise(Clone)").Length - 1);
        }

        [Fact]
        public void CreateACustomPlan()
        {
            string data = Guest();
            Go("Workout", "Choose a Workout Plan", "Create your own Plan");
            // FINALIZE stays disabled until a day holds an exercise.
            Shows("Action: [Button] (disabled)\n      Text: \"FINALIZE\"");
            // Adds Crunch to today's weekday; that day's Add button is found under its full
            // weekday name.
            Go(Days[Today], ((DayOfWeek)Today) + "/Add", "Abs", "Crunch", "ADD", "FINALIZE");
            Engine.Type("Name", "Morning Core");
            Engine.Type("Description", "Crunches before breakfast");
            Engine.Type("Weeks", "3");
            Go("PICK START DATE", "SCHEDULE");
            Engine.Wait(2);
            Dismiss();
            Shows("Text: \"Morning Core\"");
            // A custom workout's start and end each wait for an interstitial ad to close.
            Go("Morning Core", "START WORKOUT");
            Engine.Wait(1);
            Go("Done");
            Shows("AWESOME JOB!");
            // After the relaunch, the plan must be listed among the managed plans and in the
            // calendar, with its typed description and the added Crunch.
            Restart(data);
            Go("Workout", "Manage My Workout Plans");
            Shows("Text: \"Morning Core\"");
            Go("Menu", "Calendar", "Morning Core");
            Shows("Crunches before breakfast");
            Shows("exerciseInfo: \"3 sets / 15 reps\"");
        }

        [Fact]
        public void CalendarShowsTheDaysAndTheirWorkouts()
        {
            Guest();
            int[] days = ScheduleFreePlan();
            // Week start plus 7 plus a plan weekday's number gives that weekday in the following
            // week. Excluding today's weekday picks a plan day that is not today's.
            DateTime nextWeek = DateTime.Today.StartOfWeek().AddDays(7 + days.First(d => d != Today));
            Go("Menu", "Calendar");
            // The calendar opens on the current month, so a date that falls in the next month
            // needs one press of >.
            if (nextWeek.Month != DateTime.Today.Month) Go(">");
            // Only active cells are searched, since the grid can hold an inactive cell with the
            // same day number.
            CalendarButton cell = Resources.FindObjectsOfTypeAll<Calendar>()[0]._calendarButtons.First(b => b.Active && b.Text == nextWeek.Day.ToString());
            // A day that holds the plan's workout has its first goal marker lit and its second one
            // off.
            Assert.True(cell._goalImages[0]._image.enabled);
            Assert.False(cell._goalImages[1]._image.enabled);
            Go(nextWeek.Day.ToString(), FreePlan);
            Shows("Circuit 1 - X2 - 30sec. rest");
            // A future day's workout can be viewed but not started.
            Shows("Start: [Button] (disabled)\n      Text: \"NOT CURRENT DAY\"");
            // Opening the plan straight from the calendar, without picking a day, gives a workout
            // that can be started, unlike the future day's.
            Go("Menu", "Calendar", FreePlan);
            Shows("Start: [Button]\n      Text: \"START WORKOUT\"");
        }

        [Fact]
        public void DeleteAScheduledPlan()
        {
            Guest();
            int[] days = ScheduleFreePlan();
            Go("Workout", "Manage My Workout Plans");
            Press("DELETE");
            Shows("Deleting this routine will remove it from your calendar.");
            Press("OK");
            Engine.Wait(1);
            // After the delete is confirmed, the managed list is empty and the calendar falls back
            // to its New Workout entry.
            Shows("( you have no scheduled routines )");
            Go("Menu", "Calendar");
            Shows("Text: \"New Workout\"");
            // Six stored exercises per plan day become ABANDONED for each plan day after today,
            // plus the three of the second week; today's are not counted. On a Tuesday with Mon,
            // Fri, Tue that is 1 + 3 = 4 days, or 24 rows.
            int ahead = days.Count(d => d > Today) + 3;
            Assert.Equal(6 * ahead, Database.Table<ScheduledExercise>().Count(e => e.Status == ScheduledItemStatus.ABANDONED));
        }

        [Fact]
        public void RunTodaysWorkout()
        {
            string data = Guest();
            ScheduleFreePlan();
            // The balance before the workout, so the check at the end shows that finishing pays
            // coins.
            int coins = LanlevexFitUser.CurrentUser.Coins;
            Go(FreePlan, "START WORKOUT");
            Shows("Progress: \"1 / 9\"");
            Engine.Type("reps", "12");
            // Going back to the first step still shows the 12 typed before Done, so the value is
            // kept per step.
            Go("Done", "Previous");
            Shows("reps: InputField \"12\"");
            // Two more Dones after returning to step two reach the rest between circuits.
            Go("Next", "Done", "Done");
            Shows("Rest Between Circuits");
            // Waits 31 seconds so the circuit's 30-second rest runs out.
            Engine.Wait(31);
            // Six more Dones, for i from 3 to 8, finish the remaining steps.
            for (int i = 3; i < 9; i++) Go("Done");
            Engine.Wait(1);
            Shows("AWESOME JOB!");
            Shows("XP: \"25\"");
            Assert.True(LanlevexFitUser.CurrentUser.Coins > coins);
            Go("DONE");
            Shows("Image sprite=WorkoutComplete");
            Restart(data);
            // The completed sprite is still shown after the relaunch, so the completion was
            // stored.
            Shows("Image sprite=WorkoutComplete");
            // Rest entries are left out of the count of completed rows.
            Assert.Equal(8, Database.Table<ScheduledExercise>().Where(e => e.Status == ScheduledItemStatus.COMPLETED && e.Type != Exercise.PerformanceType.REST).Count());
            Assert.Equal(12, Database.Table<ScheduledExercise>().First().Reps);
            // One finished day does not complete the plan, so its completion date stays at
            // DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, Database.Table<ScheduledRoutineTableItem>().First().CompletionDate);
        }

        [Fact]
        public void LogASingleExercise()
        {
            string data = Guest();
            Go("Workout", "Log a Single Exercise", "Choose an Exercise", "Gym", "Bench Press");
            Engine.Type("sets", "3");
            Engine.Type("reps", "8");
            Engine.Type("weight", "100");
            Go("LOG EXERCISE");
            // Logging returns to the single-exercise menu.
            Shows("Log a Custom Activity");
            Restart(data);
            // The logged exercise is stored under the Daily Activity entry of today.
            Go("Daily Activity");
            Shows("exerciseInfo: \"3 sets / 8 reps\"");
            Go("Bench Press");
            Shows("weight: InputField \"100\"");
            // A logged exercise reopens for viewing only, without the logging button.
            Assert.DoesNotContain("LOG EXERCISE", Engine.Screen());
        }

        [Fact]
        public void MakeAndDeleteACustomExercise()
        {
            string data = Guest();
            Go("Workout", "Log a Single Exercise", "Choose an Exercise", "Create your own Exercise", "CREATE NEW");
            Engine.Type("inputField", "Wall Sit");
            Go("OK");
            Shows("Text: \"Wall Sit\"");
            // The relaunch shows the new exercise was stored.
            Restart(data);
            Go("Workout", "Log a Single Exercise", "Choose an Exercise", "Create your own Exercise");
            Shows("Text: \"Wall Sit\"");
            Press("DELETE");
            Shows("This will remove this exercise from the app and all scheduled routines.");
            Go("OK");
            Engine.Wait(1);
            Assert.DoesNotContain("Wall Sit", Engine.Screen());
            Restart(data);
            Go("Workout", "Log a Single Exercise", "Choose an Exercise", "Create your own Exercise");
            // After a second relaunch the list shows its empty text, so the delete was stored too.
            Shows("( nothing here yet )");
        }

        [Fact]
        public void LogACustomActivity()
        {
            string data = Guest();
            Go("Workout", "Log a Single Exercise", "Log a Custom Activity");
            Engine.Type("Name", "Yoga class");
            Engine.Type("Info", "45 minutes of vinyasa");
            Go("Log Exercise", "Menu", "Calendar");
            Shows("Text: \"Daily Activity\"");
            Restart(data);
            Shows("Text: \"Daily Activity\"");
            // Single throws unless exactly one custom row was stored; that row must also be stored
            // as already completed.
            var logged = Database.Table<ScheduledCustomExercise>().Single();
            Assert.Equal("Yoga class", logged.Name);
            Assert.Equal("45 minutes of vinyasa", logged.Information);
            Assert.Equal(ScheduledItemStatus.COMPLETED, logged.Status);
        }

        // The gate: a plan opens when free, purchased or under a valid subscription; otherwise the shop's subscribe path.
        [Fact]
        public void PlanGateFollowsPurchaseAndSubscription()
        {
            Guest();
            Go("Workout", "Choose a Workout Plan", "Gym");
            Press("Gym Strength Builder");
            Shows("Subscribing unlocks all basic workout plans.");
            // A locked plan does not open its summary.
            Assert.DoesNotContain("PlanSummary", Engine.Screen());
            Press("CANCEL");
            // A subscription given -1 still leaves the plan locked, while one given 12 unlocks it
            // below.
            LanlevexFitUser.CurrentUser.UpdateSubscription("lanlevexfit.basic.monthly", -1);
            Go("Back", "Gym");
            Press("Gym Strength Builder");
            Shows("Subscribing unlocks all basic workout plans.");
            Press("CANCEL");
            LanlevexFitUser.CurrentUser.UpdateSubscription("lanlevexfit.basic.yearly", 12);
            // With the yearly subscription, the Cardio plan reads GO! and opens to its summary.
            Go("Back", "Cardio");
            Shows("GO!");
            Go("Cardio Kickstart");
            Shows("Three weeks of short cardio sessions");
        }

        // Active days run from the start weekday to the end of the first week, then every plan day of the later weeks;
        // ActiveOnDay agrees with them.
        [Fact]
        public void ScheduledDaysFollowTheStartDate()
        {
            App();
            Routine plan = FitnessDatabase.Instance.GetRoutine("plan.classic-bodyweight-abs");
            // A Wednesday start skips week one's Monday, leaving Wed and Fri, then Mon, Wed and
            // Fri of week two: day numbers 30, 1, 4, 6, 8.
            var fromWednesday = new ScheduledRoutine(plan, new DateTime(2026, 12, 30));
            Assert.Equal(new[] { 30, 1, 4, 6, 8 }, fromWednesday.ActiveDays.Select(d => d.Day));
            // Only the first active day falls in the start's month, and the same month a year
            // later has none.
            Assert.Equal(new[] { 30 }, fromWednesday.GetMonthlyWorkouts(new DateTime(2026, 12, 1)).Select(w => w.Date.Day));
            Assert.Empty(fromWednesday.GetMonthlyWorkouts(new DateTime(2027, 12, 1)));
            // A Saturday afternoon start has no plan days left in its week, so only the second
            // week's three days remain; the time of day does not shift them.
            Assert.Equal(new[] { 28, 30, 1 }, new ScheduledRoutine(plan, new DateTime(2026, 12, 26, 15, 0, 0)).ActiveDays.Select(d => d.Day));
            // A two-week plan with a workout only on Days[1], Monday.
            var mondays = new Routine("Mondays") { Length = 2 };
            mondays.Week.Days[1].AddValue(new ExerciseValue("ex.crunch"));
            var fromSaturday = new ScheduledRoutine(mondays, new DateTime(2026, 12, 26));
            // Twenty-one days from the Saturday cover both weeks; the days ActiveOnDay accepts
            // must equal ActiveDays in the same order.
            Assert.Equal(fromSaturday.ActiveDays, Enumerable.Range(0, 21).Select(d => new DateTime(2026, 12, 26).AddDays(d)).Where(fromSaturday.ActiveOnDay));
        }

        // A day lists its open workouts before its completed ones, and only that date's.
        [Fact]
        public void CalendarDayListsThatDatesWorkouts()
        {
            Guest();
            ScheduleFreePlan();
            Go("Workout", "Log a Single Exercise", "Choose an Exercise", "Abs", "Crunch");
            Engine.Type("reps", "20");
            Go("LOG EXERCISE");
            // Each date query follows a month query for the same month.
            RoutineManager.Instance.GetWorkoutsForMonth(DateTime.Today);
            var today = RoutineManager.Instance.GetWorkoutsForDate(DateTime.Today);
            // The plan's open workout comes before the completed Daily Activity logged just above.
            Assert.Equal(new[] { FreePlan, "Daily Activity" }, today.Select(w => w.RoutineInfo.Name));
            Assert.Equal(new[] { false, true }, today.Select(w => w.Completed));
            RoutineManager.Instance.GetWorkoutsForMonth(DateTime.Today.AddYears(1));
            // A date a year ahead lists nothing.
            Assert.Empty(RoutineManager.Instance.GetWorkoutsForDate(DateTime.Today.AddYears(1)));
        }

        // Circuit rounds repeat with the rest between them; the singles follow without rest.
        [Fact]
        public void WorkoutStepsThroughCircuitRounds()
        {
            App();
            // A Tuesday workout of the full-body plan, built without any screen.
            var workout = new Workout("w", new DateTime(2026, 12, 15), FitnessDatabase.Instance.GetRoutine("plan.full-body-blast"));
            workout.Start();
            var rests = new List<string>();
            for (int i = 1; i <= 10; i++)
            {
                Workout.State state = workout.CompleteCurrentExercise();
                // Only states other than IN_PROGRESS are recorded, as step:rest for a circuit wait
                // or step:end otherwise.
                if (state != Workout.State.IN_PROGRESS) rests.Add(i + (state == Workout.State.WAIT_CIRCUIT ? ":" + workout.CurrentCircuit.RestPeriod : ":end"));
            }
            // Steps 1 to 3 form a circuit that runs twice, with a 45-second rest after each round;
            // steps 7 to 10 are singles, and the tenth ends the workout.
            Assert.Equal(new[] { "3:45", "6:45", "10:end" }, rests);
        }

        // A plan is complete only when each of its workout days has a completed exercise.
        [Fact]
        public void PlanCompletesWhenEveryWorkoutIsDone()
        {
            App();
            var plan = new ScheduledRoutine(FitnessDatabase.Instance.GetRoutine("plan.classic-bodyweight-abs"), new DateTime(2026, 12, 30));
            // Records are made for the first four of the five active days. The 18:00 and 07:00
            // times show that a record counts for its day whatever the hour.
            var done = plan.ActiveDays.Take(4).Select(d => new ScheduledExercise { ScheduledDay = d.AddHours(18) }).ToList();
            Assert.False(plan.CheckForCompletion(done));
            // A failed check leaves the completion date unset.
            Assert.Equal(DateTime.MinValue, plan.RoutineItem.CompletionDate);
            done.Add(new ScheduledExercise { ScheduledDay = plan.ActiveDays[4].AddHours(7) });
            Assert.True(plan.CheckForCompletion(done));
            // The completion date becomes the day of the check, not the plan's last day.
            Assert.Equal(DateTime.Today, plan.RoutineItem.CompletionDate.Date);
        }

        // Deleting a custom exercise takes it out of the plans that use it, and drops days left empty.
        [Fact]
        public void DeletedExerciseLeavesScheduledPlans()
        {
            var own = new Routine("Mine");
            own.Week.Days[0].AddValue(new ExerciseValue("ex.custom"));
            own.Week.Days[0].AddValue(new ExerciseValue("ex.crunch"));
            own.Week.Days[1].AddValue(new ExerciseValue("ex.custom"));
            // A Sunday start, so both the Sunday and the Monday of week one are active.
            var scheduled = new ScheduledRoutine(own, new DateTime(2026, 12, 13));
            Assert.Equal(2, scheduled.ActiveDays.Count);
            // Removing the custom exercise leaves Sunday with Crunch and Monday empty, so Monday
            // drops out of ActiveDays.
            scheduled.RemoveExercise("ex.custom");
            Assert.Equal(new[] { "ex.crunch" }, own.Week.Days[0].ExerciseValues.Select(v => v.ExerciseId));
            Assert.Equal(new[] { new DateTime(2026, 12, 13) }, scheduled.ActiveDays);
        }
    }
}
