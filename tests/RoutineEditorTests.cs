/*
 * Drives the routine editor scene through its screens and checks both what it lists and the XML it
 * writes, read back with LINQ to XML. Saved loads Routines.xml from the device data folder, where
 * Save File writes unless another path is set. Named finds one entry of a list, Values flattens
 * exercise values into text rows and Day picks a weekday of a program, so a test can compare a
 * whole entry in one assertion. InPlaceOfTheResource swaps the bundled Routines.xml under the test
 * output folder for another file, so a saved file can be loaded back by the editor or by the app's
 * FitnessDatabase. Each test starts from Fresh device data.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;
using static LanlevexFit.Tests.TestApp;

namespace LanlevexFit.Tests
{
    // The routine editor: its lists, exercises, programs, circuits and the file it saves (issue 20).
    [Collection("engine")]
    public class RoutineEditorTests
    {
        const string Editor = "RoutineEditor";
        /// <summary>
        /// The bundled file next to the test binaries is the data the editor's lists are compared
        /// against, and the file that InPlaceOfTheResource overwrites for a while.
        /// </summary>
        static readonly string Bundled = Path.Combine(AppContext.BaseDirectory, "Resources", "Routines.xml");

        /// <summary>
        /// Load throws if nothing has been saved there yet.
        /// </summary>
        static XElement Saved(string data) { return XDocument.Load(Path.Combine(data, "Routines.xml")).Root; }

        static XElement Named(XElement data, string list, string name)
        {
            // Programs and circuits carry a name attribute and exercises a Name element, so both
            // are tried. Single fails the test when a name is missing or appears twice.
            return data.Element(list).Elements().Single(e => ((string)e.Attribute("name") ?? (string)e.Element("Name")) == name);
        }

        // "ExerciseId Sets Reps Length RestPeriod Type" for each value of a program's day or of a circuit.
        static string[] Values(XElement owner)
        {
            // A missing child element becomes an empty field, since string.Join writes null as
            // empty. A full row looks like "ex.crunch 4 15 0 45 SET_REP". Descendants reaches
            // values at any depth under OWNER.
            return owner.Descendants("ExerciseValue").Select(v => string.Join(" ", new[] { "ExerciseId", "Sets", "Reps", "Length", "RestPeriod", "Type" }
                .Select(f => (string)v.Element(f)))).ToArray();
        }

        static XElement Day(XElement program, DayOfWeek day)
        {
            // Days are stored in DayOfWeek order, so Sunday (value 0) is the first RoutineWeekDay
            // and Monday the second. Fewer than seven days makes ElementAt throw.
            return program.Element("Week").Element("Days").Elements("RoutineWeekDay").ElementAt((int)day);
        }

        static string[] Shown(string list)
        {
            // Collects the text of every active Text under the object at that path. Find gives
            // null for a missing path, which fails here.
            return GameObject.Find(list).GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text).ToArray();
        }

        // Runs the program with FILE in place of the bundled Routines resource, then puts the resource back.
        static void InPlaceOfTheResource(string file, Action run)
        {
            // The text and write time are kept so the finally block can restore both even when an
            // assertion inside RUN throws.
            string bundled = File.ReadAllText(Bundled);
            DateTime written = File.GetLastWriteTimeUtc(Bundled);
            try { File.Copy(file, Bundled, true); run(); }
            finally { File.WriteAllText(Bundled, bundled); File.SetLastWriteTimeUtc(Bundled, written); }
        }

        /// <summary>
        /// Timed exercises such as Plank are confirmed with "Confirm Time" instead of the default
        /// button.
        /// </summary>
        static void AddToDay(string day, string category, string exercise, string confirm = "Confirm")
        {
            Press(day + "/Add");
            Press(category);
            Press(exercise);
            Press(confirm);
        }

        [Fact]
        public void LoadsTheBundledPlansCircuitsAndExercisesIntoTheListsAndMovesBetweenTheScreens()
        {
            Device(Fresh());
            Launch(Editor);
            XElement bundled = XDocument.Load(Bundled).Root;
            Press("Exercises");
            // The exercise and circuit lists are sorted by name, while the program list keeps file
            // order.
            Assert.Equal(bundled.Element("Exercises").Elements().Select(e => (string)e.Element("Name")).OrderBy(n => n), Shown("ExerciseView/List"));
            Press("Back");
            Press("Programs");
            Assert.Equal(bundled.Element("Routines").Elements().Select(e => (string)e.Attribute("name")), Shown("ProgramList/List"));
            // Opening the programs screen shows the file's first program in the form.
            Shows("Name: InputField \"" + (string)bundled.Element("Routines").Elements().First().Attribute("name") + "\"");
            Press("Back");
            Press("Circuits");
            Assert.Equal(bundled.Element("Cycles").Elements().Select(e => (string)e.Attribute("name")).OrderBy(n => n), Shown("CircuitView/List"));
            Press("Back");
            Shows("Menu\n    Exercises: [Button]");
        }

        [Fact]
        public void PicksMakesEditsAndDeletesAnExercise()
        {
            string data = Fresh();
            Device(data);
            Launch(Editor);
            Press("Exercises");
            Press("Squat");
            Shows("Name: InputField \"Squat\"");
            Shows("Icon: Image sprite=Squat");

            // An exercise picked for a day is then chosen here as any other, and its edits are its own.
            Press("Back");
            Press("Programs");
            Press("Week");
            // Crunch is first used by a program day, then edited from the exercise list.
            AddToDay("Monday", "Abs", "Crunch");
            Press("Back");
            Press("Exercises");
            Press("Crunch");
            Engine.Type("Reps", "20");
            // Typing into Reps writes the file at once, without pressing Save Exercise. Crunch
            // becomes 20 while Squat keeps its 15.
            Assert.Equal("20 15", string.Join(" ", new[] { "Crunch", "Squat" }.Select(n => (string)Named(Saved(data), "Exercises", n).Element("Reps"))));

            Press("New Exercise");
            Engine.Type("Name", "Kettlebell Swing");
            Engine.Type("Description", "Swing the bell to shoulder height.");
            Engine.Type("Sets", "3");
            Engine.Type("Reps", "15");
            Engine.Type("Time", "40");
            Engine.Toggle("Free Weight");
            Engine.Toggle("Cardio");
            Engine.Toggle("Severe");
            Press("Choose Icon");
            Press("Lunge");
            Press("Done");
            Press("Save Exercise");
            XElement made = Named(Saved(data), "Exercises", "Kettlebell Swing");
            // The toggles map to fields: Severe to Toughness, Cardio to ExerciseCategory and Free
            // Weight to ExerciseTag. Time is stored as Length and the chosen icon as IconName.
            Assert.Equal("Swing the bell to shoulder height. Lunge 3 15 40 SEVERE CARDIO FREE_WEIGHT", string.Join(" ",
                new[] { "Description", "IconName", "Sets", "Reps", "Length", "Toughness", "ExerciseCategory", "ExerciseTag" }.Select(f => (string)made.Element(f))));

            Engine.Type("Name", "Kettlebell Swings");
            Engine.Type("Reps", "20");
            Press("Save Exercise");
            Assert.Contains("Kettlebell Swings", Shown("ExerciseView/List"));
            // The edits are saved under the new name.
            Assert.Equal("20", (string)Named(Saved(data), "Exercises", "Kettlebell Swings").Element("Reps"));

            // Delete removes the exercise from both the list and the saved file.
            Press("Delete Exercise");
            Assert.DoesNotContain("Kettlebell Swings", Shown("ExerciseView/List"));
            Assert.DoesNotContain("Kettlebell Swings", Saved(data).Element("Exercises").Elements().Select(e => (string)e.Element("Name")));
        }

        [Fact]
        public void MakesAProgramWithAWeekOfExercisesCopiedDaysAndACircuit()
        {
            string data = Fresh();
            Device(data);
            Launch(Editor);
            Press("Programs");
            Press("Full Body Blast");
            Shows("Name: InputField \"Full Body Blast\"");
            Press("New Program");
            Engine.Type("Name", "Morning Power");
            Engine.Type("Description", "Three mornings a week.");
            Engine.Type("Weeks", "3");
            Engine.Type("Product Id", "routines.MorningPower");
            Engine.Toggle("Cardio");

            Press("Week");
            Press("Monday/Add");
            Press("Abs");
            Press("Crunch");
            Engine.Type("Sets", "4");
            Engine.Type("Reps", "12");
            Engine.Type("Rest", "45");
            Press("Confirm");
            // Plank is confirmed as a timed exercise and is saved with TIME and a length of 60.
            AddToDay("Monday", "Abs", "Plank", "Confirm Time");
            AddToDay("Monday", "Abs", "Leg Raise");
            // Pressing a row reopens its values, and the reps set here replace the 12 typed first.
            Press("Crunch");
            Shows("Exercise: \"Crunch\"");
            Engine.Type("Reps", "15");
            Press("Confirm");
            // Leg Raise is removed, which leaves two entries on Monday.
            Press("Leg Raise");
            Press("Delete");
            // Monday is copied to Wednesday before the circuit is added, so Wednesday gets only
            // the exercises.
            Press("Monday/Copy");
            Press("Wednesday/Paste");
            Press("Monday/Add Circuit");
            Press("Abs Circuit");
            Engine.Type("Repetitions", "2");
            Engine.Type("Rest", "30");
            Press("Confirm");
            Press("Close");
            Press("Save File");

            XElement program = Named(Saved(data), "Routines", "Morning Power");
            Assert.Equal("Three mornings a week. routines.MorningPower 3 CARDIO", string.Join(" ",
                new[] { "Description", "ProductId", "Length", "Category" }.Select(f => (string)program.Element(f))));
            // Each row reads ExerciseId, Sets, Reps, Length, RestPeriod, Type. Crunch has 4 sets,
            // the edited 15 reps, no length and 45 rest.
            string[] monday = { "ex.crunch 4 15 0 45 SET_REP", "ex.plank 0 0 60 45 TIME" };
            // Monday is narrowed to its ExerciseValues element, since Values takes all
            // descendants.
            Assert.Equal(monday, Values(Day(program, DayOfWeek.Monday).Element("ExerciseValues")));
            Assert.Equal(monday, Values(Day(program, DayOfWeek.Wednesday)));
            // The circuit's child values read the cycle id, 2 repetitions and 30 rest, in that
            // order.
            Assert.Equal("cycle.abs 2 30", string.Join(" ", Day(program, DayOfWeek.Monday).Element("Circuits").Element("Circuit").Elements().Select(e => e.Value)));
        }

        [Fact]
        public void PasteReplacesTheTargetDayWithTheCopiedOneAndAfterAProgramIsDeletedTheWeekEditsTheOneShown()
        {
            string data = Fresh();
            Device(data);
            Launch(Editor);
            Press("Programs");
            Press("New Program");
            // A new program's Product Id field is empty and shows its placeholder.
            Shows("Product Id: InputField (Product Id)");
            Press("Week");
            AddToDay("Monday", "Abs", "Crunch");
            AddToDay("Tuesday", "Abs", "Plank", "Confirm Time");
            Press("Monday/Copy");
            // Friday is edited after the copy, and the paste still carries only the copied Monday.
            AddToDay("Friday", "Abs", "Leg Raise");
            Press("Tuesday/Paste");
            // The pasted Crunch replaces Tuesday's Plank rather than joining it.
            Assert.Equal(new[] { "Crunch" }, Shown("ProgramWeek/Tuesday/Exercises"));

            Press("Summary");
            // Deleting the program shows Classic Bodyweight Abs in the form, and the week view
            // then edits that program.
            Press("Delete Program");
            Shows("Name: InputField \"Classic Bodyweight Abs\"");
            Press("Week");
            AddToDay("Sunday", "Abs", "Crunch");
            Press("Save File");
            // A Crunch added without typing keeps the defaults: 3 sets of 15, no length and no
            // rest.
            Assert.Equal(new[] { "ex.crunch 3 15 0 0 SET_REP" }, Values(Day(Named(Saved(data), "Routines", "Classic Bodyweight Abs"), DayOfWeek.Sunday)));
        }

        [Fact]
        public void PicksMakesRenamesEditsAndDeletesACircuit()
        {
            string data = Fresh();
            Device(data);
            Launch(Editor);
            Press("Circuits");
            Press("Abs Circuit");
            Shows("Name: InputField \"Abs Circuit\"");
            Press("New Circuit");
            Engine.Type("Name", "Leg Burner");
            // The list shows the new name as soon as it is typed.
            Assert.Contains("Leg Burner", Shown("CircuitView/List"));
            Press("Add Exercise");
            Press("Body Weight");
            Press("Lunge");
            Engine.Type("Sets", "2");
            Engine.Type("Reps", "10");
            Press("Confirm");
            Press("Add Exercise");
            Press("Body Weight");
            Press("Squat");
            // Squat is confirmed untouched and keeps its 3 by 15 defaults.
            Press("Confirm");
            Press("Lunge");
            Engine.Type("Reps", "12");
            Press("Confirm");
            Press("Save Circuit");
            // Lunge keeps its 2 sets and takes the 12 reps of the later edit.
            Assert.Equal(new[] { "ex.lunge 2 12 0 0 SET_REP", "ex.squat 3 15 0 0 SET_REP" }, Values(Named(Saved(data), "Cycles", "Leg Burner")));

            // After an entry is deleted the rows left edit their own values.
            Press("Lunge");
            Press("Delete");
            Press("Squat");
            // Once Lunge is gone, the Squat row must open Squat's values and not those of the
            // deleted row.
            Shows("Exercise: \"Squat\"");
            Engine.Type("Reps", "9");
            Press("Confirm");
            Press("Save Circuit");
            Assert.Equal(new[] { "ex.squat 3 9 0 0 SET_REP" }, Values(Named(Saved(data), "Cycles", "Leg Burner")));

            // Delete Circuit followed by Save Circuit leaves the circuit out of both the list and
            // the file.
            Press("Delete Circuit");
            Press("Save Circuit");
            Assert.DoesNotContain("Leg Burner", Shown("CircuitView/List"));
            Assert.DoesNotContain(Saved(data).Element("Cycles").Elements(), c => (string)c.Attribute("name") == "Leg Burner");
        }

        [Fact]
        public void SavesToTheTypedOrBrowsedPathKeptInPlayerPrefsAndTheFileLoadsBackTheSame()
        {
            string data = Fresh();
            Device(data);
            Launch(Editor);
            string typed = Path.Combine(data, "typed.xml");
            // Save File writes to the typed path.
            Engine.Type("Path", typed);
            Press("Save File");
            Assert.True(File.Exists(typed));
            Press("Folder");
            // Choosing a folder stores that folder, with the file name Routines.xml, under the
            // Filepath key.
            Engine.Type("UniFileBrowser", "out");
            Assert.Equal(Path.Combine(data, "out", "Routines.xml"), PlayerPrefs.GetString("Filepath"));
            // The folder is created before the browser is used to pick a file name in it.
            Directory.CreateDirectory(Path.Combine(data, "out"));
            Press("Browse");
            Engine.Type("UniFileBrowser", "browsed.xml");
            string browsed = Path.Combine(data, "out", "browsed.xml");
            // A browsed file name replaces the whole stored path.
            Assert.Equal(browsed, PlayerPrefs.GetString("Filepath"));
            Press("Circuits");
            Press("New Circuit");
            Engine.Type("Name", "Leg Burner");
            Press("Back");
            Press("Save File");

            string first = File.ReadAllText(browsed);
            // The browsed file stands in for the bundled resource while the editor opens again.
            // The Path field shows the stored path, the new circuit is listed, and saving again
            // must write the same XML. On failure the file's text is the assertion message.
            InPlaceOfTheResource(browsed, () =>
            {
                Launch(Editor);
                Shows("Path: InputField \"" + browsed + "\"");
                Press("Circuits");
                Assert.Contains("Leg Burner", Shown("CircuitView/List"));
                Press("Save File");
            });
            Assert.True(XNode.DeepEquals(XDocument.Parse(first), XDocument.Load(browsed)), File.ReadAllText(browsed));
        }

        [Fact]
        public void ReloadReadsTheFileAgainAndLeavesNoFormOnAPositionOfTheDataBefore()
        {
            string data = Fresh();
            Device(data);
            Launch(Editor);
            Press("Circuits");
            Press("New Circuit");
            Engine.Type("Name", "Leg Burner");
            Press("Back");
            Press("Programs");
            Press("Week");
            AddToDay("Sunday", "Abs", "Crunch");
            // Reload drops the Sunday entry, yet the circuit named earlier is still listed
            // afterwards.
            Press("Reload");
            Assert.Empty(Shown("ProgramWeek/Sunday/Exercises"));
            Press("Back");
            Press("Circuits");
            Assert.Contains("Leg Burner", Shown("CircuitView/List"));
            Press("Back");

            // A new file (the bundled data) while the form shows the exercise moved up by a delete.
            Press("Exercises");
            Press("Push-Up");
            Press("Delete Exercise");
            string other = Path.Combine(data, "other.xml");
            Engine.Type("Path", other);
            Press("Reload");
            // The 20 reps typed after the reload must land on neither Push-Up nor Squat; both keep
            // their bundled 10 and 15.
            Engine.Type("Reps", "20");
            Press("Save File");
            XElement saved = XDocument.Load(other).Root;
            Assert.Equal("10 15", string.Join(" ", new[] { "Push-Up", "Squat" }.Select(n => (string)Named(saved, "Exercises", n).Element("Reps"))));
        }

        [Fact]
        public void TheAppReadsWhatTheEditorSavesEvenAProgramWithNoProductIdAndAnExerciseWithNoIcon()
        {
            string data = Fresh();
            Device(data);
            Launch(Editor);
            Press("Exercises");
            Press("New Exercise");
            Engine.Type("Name", "Wall Sit");
            // Wall Sit gets only a time, and Step Up nothing but a name, so it has no icon.
            Engine.Type("Time", "45");
            Press("Save Exercise");
            Press("New Exercise");
            Engine.Type("Name", "Step Up");
            Press("Save Exercise");
            Press("Back");
            Press("Programs");
            Press("New Program");
            Engine.Type("Name", "Quick Legs");
            Press("Week");
            AddToDay("Tuesday", "Gym", "Wall Sit", "Confirm Time");
            Press("Tuesday/Add Circuit");
            Press("Full Body Circuit");
            // The circuit is confirmed with its default values.
            Press("Confirm");
            Press("Close");
            Press("Save File");
            XElement saved = Saved(data);

            // The editor's output replaces the bundled resource and the app is launched on new
            // device data, so FitnessDatabase reads only that file.
            InPlaceOfTheResource(Path.Combine(data, "Routines.xml"), () =>
            {
                Device(Fresh());
                Launch();
                FitnessDatabase db = FitnessDatabase.Instance;
                // Routines and exercises come back in file order and with the same names.
                Assert.Equal(saved.Element("Routines").Elements().Select(r => (string)r.Attribute("name")), db.GetRoutines().Select(r => r.Name));
                Assert.Equal(saved.Element("Exercises").Elements().Select(e => (string)e.Element("Name")), db.GetExercises().Select(e => e.Name));
                Assert.NotNull(db.GetCycle("cycle.full-body"));
                // The new program is the last routine. Its Tuesday holds just Wall Sit, with the
                // 45 typed as Time, plus the full-body circuit.
                RoutineWeekDay tuesday = db.GetRoutines().Last().Week[DayOfWeek.Tuesday];
                Assert.Equal(45, tuesday.ExerciseValues.Single().Length);
                Assert.Equal("Wall Sit", db.GetExercise(tuesday.ExerciseValues[0].ExerciseId).Name);
                Assert.Equal("cycle.full-body", tuesday.Circuits.Single().CycleId);
            });
        }
    }
}
