/*
 * Builds the routine editor scene around a canvas whose Framework call returns the alerts layer, a
 * UIViewController that holds every view registered through EdView, and one ProgramEditor.
 * ProgramEditor's fields receive the inputs, lists, toggles, prefabs and views made here, and its
 * methods become the button and field callbacks. Menu is the only view created active; the others
 * start inactive. Exercise tags, categories and difficulties are each a separate ToggleGroup, with
 * a second category group on the program summary. The Ed helpers at the end make inputs, toggles,
 * category buttons and list rows, each registering its listener before returning.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using dranevel.UI;
using RoutineEditor;
using static LanlevexFit.Start.SceneKit;

namespace LanlevexFit.Start
{
    // The routine editor, a desktop tool: ProgramEditor with its menu, exercise, program (list, summary, week, month)
    // and circuit views, the icon picker, the file bar that picks where Save writes, its alerts and its prefabs.
    public static partial class Scenes
    {
        static partial void RegisterRoutineEditor() { Engine.RegisterScene("RoutineEditor", BuildRoutineEditor); }

        static void BuildRoutineEditor()
        {
            Transform root = Make("Canvas").transform;
            Transform alerts = Framework(root);
            // Views made by EdView are registered here, not with ProgramEditor, which only keeps
            // references to them.
            var vc = Add<UIViewController>("UIViewController", root);
            var ed = Add<ProgramEditor>("ProgramEditor");

            // The file bar: where Save writes (typed or browsed), reload and save.
            Transform file = Make("File", root).transform;
            // FilePathChanged runs once typing in the path ends, not on each keystroke.
            ed._filePathField = EdInput("Path", file, ed.FilePathChanged);
            Button("Browse", file, ed.OpenFile);
            Button("Folder", file, ed.SetNewPath);
            Button("Reload", file, ed.ReloadFile);
            Button("Save File", file, ed.Save);

            var menu = ed._mainView = EdView<UIView>(vc, "Menu", root, true);
            Button("Exercises", menu.transform, ed.ManageExercises);
            Button("Programs", menu.transform, ed.ManagePrograms);
            Button("Circuits", menu.transform, ed.GoToCircuits);

            // Exercises: the list and the form of the chosen (or new) exercise.
            var exercises = ed._exerciseView = EdView<UIListView>(vc, "ExerciseView", root);
            // The form fields sit directly under the exercise view beside its list, so the list
            // and the form share one view.
            Transform form = exercises.transform;
            exercises._listTransform = EdList(form, "List");
            ed._exerciseNameField = EdUIInput("Name", form, ed.ExerciseNameEdited);
            ed._exerciseDescriptionField = EdUIInput("Description", form, ed.ExerciseDescriptionEdited);
            ed._setsField = EdUIInput("Sets", form, ed.DefaultSetsEdited);
            ed._repsField = EdUIInput("Reps", form, ed.DefaultRepsEdited);
            ed._lengthField = EdUIInput("Time", form, ed.DefaultTimeEdited);
            // UIImage holds the Image added here in its _image field.
            ed._icon = Add<UIImage>("Icon", form);
            ed._icon._image = ed._icon.gameObject.AddComponent<Image>();
            Button("Choose Icon", form, ed.OpenIconSelector);
            // A ToggleGroup lets at most one of its toggles be on, so an exercise takes one tag,
            // one category and one difficulty; the groups are separate, so a choice in one doesn't
            // clear another.
            var tags = Make("Tag", form).AddComponent<ToggleGroup>();
            ed._noneTagToggle = EdTag(tags, "None", Exercise.Tag.NONE);
            ed._weightToggle = EdTag(tags, "Free Weight", Exercise.Tag.FREE_WEIGHT);
            ed._machineToggle = EdTag(tags, "Machine", Exercise.Tag.MACHINE);
            var exerciseCategory = Make("Category", form).AddComponent<ToggleGroup>();
            ed._exerciseAbsToggle = EdCategory(exerciseCategory, "Abs", Exercise.Category.ABS);
            ed._exerciseBodyWeightToggle = EdCategory(exerciseCategory, "Body Weight", Exercise.Category.BODY_WEIGHT);
            ed._exerciseCardioToggle = EdCategory(exerciseCategory, "Cardio", Exercise.Category.CARDIO);
            ed._exerciseGymToggle = EdCategory(exerciseCategory, "Gym", Exercise.Category.GYM);
            ed._exerciseSportsToggle = EdCategory(exerciseCategory, "Sports", Exercise.Category.SPORTS);
            var difficulty = Make("Difficulty", form).AddComponent<ToggleGroup>();
            ed._easyToggle = EdDifficulty(difficulty, "Easy", Exercise.Difficulty.EASY);
            ed._moderateToggle = EdDifficulty(difficulty, "Moderate", Exercise.Difficulty.MODERATE);
            ed._severeToggle = EdDifficulty(difficulty, "Severe", Exercise.Difficulty.SEVERE);
            Button("New Exercise", form, ed.NewExercise);
            Button("Save Exercise", form, ed.SaveExercise);
            Button("Delete Exercise", form, ed.DeleteExercise);
            Button("Back", form, ed.Back);

            // The icon picker, shown over the exercise form.
            var icons = ed._iconView = EdView<UIListView>(vc, "IconPicker", root);
            icons._listTransform = EdList(icons.transform, "Icons");
            // A plain child of the picker with the Highlight sprite; it is created inactive.
            ed._highlight = EdList(icons.transform, "Highlight");
            ed._highlight.gameObject.AddComponent<Image>().sprite = Art("Highlight");
            ed._highlight.gameObject.SetActive(false);
            Button("Done", icons.transform, ed.CloseIconSelector);

            // Programs: the list with New/Delete and the tabs, then the summary, week and month views.
            var programs = ed._routineView = EdView<UIListView>(vc, "ProgramList", root);
            programs._listTransform = EdList(programs.transform, "List");
            // New and Delete are UIButtons listed in the view's elements; the tab and Back buttons
            // are plain Buttons left out of that list.
            ed._newRoutineButton = Add<UIButton>("New Program", programs.transform);
            Wire(ed._newRoutineButton, ed.NewRoutine);
            ed._deleteRoutineButton = Add<UIButton>("Delete Program", programs.transform);
            Wire(ed._deleteRoutineButton, ed.DeleteRoutine);
            programs._elements.AddRange(new UIBase[] { ed._newRoutineButton, ed._deleteRoutineButton });
            Button("Summary", programs.transform, ed.SummaryView);
            Button("Week", programs.transform, ed.WeekView);
            Button("Month", programs.transform, ed.MonthView);
            Button("Back", programs.transform, ed.Back);

            var summary = ed._summaryView = EdView<UIView>(vc, "ProgramSummary", root);
            ed._routineNameField = EdInput("Name", summary.transform, ed.RoutineNameEdited);
            ed._routineDescriptionField = EdInput("Description", summary.transform, ed.RoutineDescriptionEdited);
            ed._routineLengthField = EdInput("Weeks", summary.transform, ed.RoutineLengthChanged);
            ed._routineProductIdField = EdInput("Product Id", summary.transform, ed.RoutineProductIdEdited);
            // The same category values as the exercise form, but a separate group and separate
            // fields, so a program's category and an exercise's category are chosen independently.
            var routineCategory = Make("Category", summary.transform).AddComponent<ToggleGroup>();
            ed._routineAbsToggle = EdCategory(routineCategory, "Abs", Exercise.Category.ABS);
            ed._routineBodyWeightToggle = EdCategory(routineCategory, "Body Weight", Exercise.Category.BODY_WEIGHT);
            ed._routineCardioToggle = EdCategory(routineCategory, "Cardio", Exercise.Category.CARDIO);
            ed._routineGymToggle = EdCategory(routineCategory, "Gym", Exercise.Category.GYM);
            ed._routineSportsToggle = EdCategory(routineCategory, "Sports", Exercise.Category.SPORTS);
            Button("Save Program", summary.transform, ed.SaveRoutine);

            // The week: a column a day (Sunday first, as _weekdays is indexed) with its rows, add, circuit, copy and paste.
            var week = ed._weekView = EdView<UIView>(vc, "ProgramWeek", root);
            // Seven days indexed by System.DayOfWeek, where Sunday is 0: i = 0 makes Sunday and i
            // = 6 makes Saturday, and the day's object name, label and _dayOfWeek all come from
            // that cast.
            ed._weekdays = new RoutineWeekday[7];
            for (int i = 0; i < 7; i++)
            {
                var day = ed._weekdays[i] = Add<RoutineWeekday>(((DayOfWeek)i).ToString(), week.transform);
                day._dayOfWeek = (DayOfWeek)i;
                day._weekdayView = week;
                // A raw Unity Button made with Make rather than the Button helper, so it gets no
                // listener here; its label is the day's name, such as Monday.
                day._toggleButton = Make("Day", day.transform).AddComponent<Button>();
                day._toggleButton.gameObject.AddComponent<Image>();
                day._toggleButtonText = Label(day._toggleButton.transform, day.name);
                day._addButton = Button("Add", day.transform, day.Add, "+ Exercise");
                day._addButton.gameObject.AddComponent<Image>();
                day._addButtonText = day._addButton.GetComponentInChildren<Text>();
                day._addCircuitButton = Button("Add Circuit", day.transform, day.AddCircuit, "+ Circuit");
                day._addCircuitText = day._addCircuitButton.GetComponentInChildren<Text>();
                Button("Copy", day.transform, day.Copy);
                Button("Paste", day.transform, day.Paste);
                // Each day's exercise rows go under that day's own Exercises object.
                day._listObject = EdList(day.transform, "Exercises");
                week._elements.Add(day);
            }
            // The month view is created and registered but gets no children in this method.
            ed._monthView = EdView<UIView>(vc, "ProgramMonth", root);

            // Circuits: the list, and the chosen circuit's name and exercises.
            var circuits = ed._circuitView = EdView<UIListView>(vc, "CircuitView", root);
            circuits._listTransform = EdList(circuits.transform, "List");
            ed._circuitNameField = EdInput("Name", circuits.transform, ed.CircuitNameChanged);
            ed._circuitExerciseListObj = EdList(circuits.transform, "Exercises");
            Button("Add Exercise", circuits.transform, ed.AddCircuitExercise);
            Button("New Circuit", circuits.transform, ed.NewCircuit);
            Button("Save Circuit", circuits.transform, ed.SaveCircuit);
            Button("Delete Circuit", circuits.transform, ed.DeleteCircuit);
            Button("Back", circuits.transform, ed.Back);

            // Prefabs: list rows (programs; exercises and circuits), the exercise picker's rows, week rows, icon cells, circuit rows.
            ed._programPrefab = EdListElement("Program");
            ed._exercisePrefab = EdListElement("Item");
            var pick = ed._exerciseButtonPrefab = Prefab<ExerciseButton>("Pick");
            pick._button.onClick.AddListener(pick.SelectExercise);
            var row = ed._weekdayPrefab = Prefab<WeekdayExercise>("Row");
            row._button.onClick.AddListener(row.Selected);
            var icon = ed._iconElementPrefab = Prefab<IconElement>("Icon");
            icon.gameObject.AddComponent<Image>();
            icon._text.text = "";
            icon._button.onClick.AddListener(icon.Selected);
            // Built by hand rather than through Prefab: MarkAsset is called on the bare object,
            // then the Button is added and assigned to _button before Select is hooked to it,
            // since AddListener needs _button set.
            GameObject entry = Make("Entry");
            Engine.MarkAsset(entry);
            var circuitExercise = ed._circuitExercisePrefab = entry.AddComponent<CircuitExercise>();
            circuitExercise._button = entry.AddComponent<Button>();
            circuitExercise._nameText = Label(entry.transform, "");
            circuitExercise._button.onClick.AddListener(circuitExercise.Select);

            // Alerts: pick a category, then an exercise, then its sets/reps or time and rest; preview a row; pick a circuit for a day.
            var categories = ed._exerciseCategoryAlert = Add<UIAlert>("ExerciseCategories", alerts, false);
            EdPick(categories.transform, "Abs", Exercise.Category.ABS);
            EdPick(categories.transform, "Body Weight", Exercise.Category.BODY_WEIGHT);
            EdPick(categories.transform, "Cardio", Exercise.Category.CARDIO);
            EdPick(categories.transform, "Gym", Exercise.Category.GYM);
            EdPick(categories.transform, "Sports", Exercise.Category.SPORTS);
            // One Cancel click runs both the alert's Close and ed.CloseExerciseCategories; the
            // second is added to the Button that the helper returns.
            Button("Cancel", categories.transform, categories.Close).onClick.AddListener(ed.CloseExerciseCategories);
            var list = ed._exerciseListView = Add<UIAlert>("ExerciseList", alerts, false);
            ed._exerciseCategoryListItem = EdList(list.transform, "Exercises");
            Button("Cancel", list.transform, list.Close);

            // Namespace-qualified to name the editor's ExerciseAlert; the main scene adds a
            // different type under the bare name.
            var value = Add<RoutineEditor.ExerciseAlert>("ExerciseAlert", alerts, false);
            // EdInput skips a null onEndEdit, so these four fields get no listeners.
            value._setField = EdInput("Sets", value.transform, null);
            value._repField = EdInput("Reps", value.transform, null);
            value._lengthField = EdInput("Time", value.transform, null);
            value._restField = EdInput("Rest", value.transform, null);
            // Confirm and TimeConfirm are separate buttons over the same four fields.
            Button("Confirm", value.transform, value.Confirm, "Add Sets/Reps");
            Button("Confirm Time", value.transform, value.TimeConfirm, "Add Time");
            Button("Cancel", value.transform, value.Close);

            var preview = Add<PreviewAlert>("PreviewAlert", alerts, false);
            preview._exerciseName = Label(preview.transform, "", "Exercise");
            // Here the callbacks go in as onChange, so they run on every edit through
            // onValueChanged rather than at the end of editing; RestField stays a plain
            // InputField.
            preview._setField = EdUIInput("Sets", preview.transform, null, preview.SetChanged);
            preview._repField = EdUIInput("Reps", preview.transform, null, preview.RepChanged);
            preview._lengthField = EdUIInput("Time", preview.transform, null, preview.LengthChanged);
            preview.RestField = EdInput("Rest", preview.transform, null, preview.RestChanged);
            Button("Confirm", preview.transform, preview.Confirm);
            Button("Delete", preview.transform, preview.Delete);

            var pickCircuit = Add<CircuitAlert>("CircuitAlert", alerts, false);
            pickCircuit.ListObj = EdList(pickCircuit.transform, "Circuits");
            // Its rows come from a separate Circuit list element, wired to Selected like the
            // others.
            pickCircuit.ItemPrefab = EdListElement("Circuit");
            Button("Close", pickCircuit.transform, pickCircuit.Close);
            var circuitData = Add<CircuitDataAlert>("CircuitDataAlert", alerts, false);
            // These two fields report on end of edit, unlike the ExerciseAlert fields.
            circuitData._repField = EdInput("Repetitions", circuitData.transform, circuitData.RepsChanged);
            circuitData._restField = EdInput("Rest", circuitData.transform, circuitData.RestChanged);
            Button("Confirm", circuitData.transform, circuitData.Confirm, "Add Circuit");
            Button("Cancel", circuitData.transform, circuitData.Close);

            // Moved after every view so the alerts draw on top of them.
            alerts.SetAsLastSibling();
            FillAll();
        }

        /// <summary>
        /// Works like View in the main scene but registers with the given controller, so the
        /// editor's views don't depend on the static mvc.
        /// </summary>
        static T EdView<T>(UIViewController vc, string name, Transform root, bool active = false) where T : UIView
        {
            T view = Add<T>(name, root, active);
            vc._views.Add(view);
            return view;
        }

        /// <summary>
        /// The cast needs Make's object to have a RectTransform; a plain Transform would throw
        /// InvalidCastException.
        /// </summary>
        static RectTransform EdList(Transform parent, string name)
        {
            return (RectTransform)Make(name, parent).transform;
        }

        // A field typed into by its own name.
        static InputField EdInput(string name, Transform parent, UnityAction<string> onEndEdit, UnityAction<string> onChange = null)
        {
            // The placeholder shows the field's name; onEndEdit fires when typing ends and
            // onChange fires on each change, and either may be null to skip it.
            var field = Make(name, parent).AddComponent<InputField>();
            field.placeholder = Label(field.transform, name, "Placeholder");
            if (onEndEdit != null) field.onEndEdit.AddListener(onEndEdit);
            if (onChange != null) field.onValueChanged.AddListener(onChange);
            return field;
        }

        /// <summary>
        /// Wraps EdInput's field in a UIInputField on the same object and points _inputField at it;
        /// both listeners stay on the InputField.
        /// </summary>
        static UIInputField EdUIInput(string name, Transform parent, UnityAction<string> onEndEdit, UnityAction<string> onChange = null)
        {
            InputField field = EdInput(name, parent, onEndEdit, onChange);
            var ui = field.gameObject.AddComponent<UIInputField>();
            ui._inputField = field;
            return ui;
        }

        /// <summary>
        /// Adds a Toggle to the owner, stores it in _toggle and labels it with the owner's object
        /// name. It then joins the group, so turning it on turns its group siblings off; changed
        /// receives each new on or off value.
        /// </summary>
        static Toggle EdToggle(UIToggle owner, ToggleGroup group, UnityAction<bool> changed)
        {
            Toggle toggle = owner._toggle = owner.gameObject.AddComponent<Toggle>();
            Label(owner.transform, owner.name);
            toggle.group = group;
            toggle.onValueChanged.AddListener(changed);
            return toggle;
        }

        /// <summary>
        /// The tag, category and difficulty helpers share one shape: store the enum value on the
        /// component, then let EdToggle add and group the Toggle with that component's
        /// ToggleChanged.
        /// </summary>
        static Toggle EdTag(ToggleGroup group, string name, Exercise.Tag tag)
        {
            var t = Add<ExerciseTagToggle>(name, group.transform);
            t._tag = tag;
            return EdToggle(t, group, t.ToggleChanged);
        }

        static Toggle EdCategory(ToggleGroup group, string name, Exercise.Category category)
        {
            var t = Add<ExerciseCategoryToggle>(name, group.transform);
            t._category = category;
            return EdToggle(t, group, t.ToggleChanged);
        }

        static Toggle EdDifficulty(ToggleGroup group, string name, Exercise.Difficulty difficulty)
        {
            var t = Add<ExerciseDifficultyToggle>(name, group.transform);
            t._difficulty = difficulty;
            return EdToggle(t, group, t.ToggleChanged);
        }

        /// <summary>
        /// Used by the category alert: clicking the button calls GetExercisesInCategory for the
        /// stored category.
        /// </summary>
        static void EdPick(Transform parent, string name, Exercise.Category category)
        {
            var b = Add<ExerciseCategoryButton>(name, parent);
            b._category = category;
            Wire(b, b.GetExercisesInCategory);
        }

        /// <summary>
        /// Hooks the element's _button click to Selected, so _button must already be set on what
        /// Prefab returns.
        /// </summary>
        static ListElement EdListElement(string name)
        {
            var element = Prefab<ListElement>(name);
            element._button.onClick.AddListener(element.Selected);
            return element;
        }
    }
}
