/*
 * Fills the workout views held by mvc with labels, entries, buttons and list holders, and stores
 * the resulting Text, Image and button references on RoutineManager, on the views themselves and
 * on Calendar. WireRoutines goes view by view, then calls WireCalendar, WireRoutineRows and
 * WireRoutineAlerts in that order. The helpers at the end (Category, Btn, Field, Items, Hidden,
 * Bottom) build the repeated pieces. Btn and Field attach listeners in the order given, so a
 * button with several actions runs them left to right. Many fields are filled by chained
 * assignment, so two owners hold the same object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using dranevel.UI;
using static LanlevexFit.Start.SceneKit;

namespace LanlevexFit.Start
{
    // Plans and workouts: what RoutineManager and Calendar show inside each view, their list rows, and the buttons that run them.
    public static partial class Scenes
    {
        static partial void WireRoutines(RoutineManager routines, Calendar calendar)
        {
            RoutineManager r = routines;
            // The alternating row backgrounds are stored on RoutineManager, not on the list view.
            r._listEvenSprite = Art("ListEven");
            r._listOddSprite = Art("ListOdd");
            // FindObjectOfType looks only among active loaded objects and returns null when none
            // exists, and then this assignment throws. The seven sprites go in by position, so
            // inserting or moving one shifts every later index that CategoryIconUtility sees.
            UnityEngine.Object.FindObjectOfType<CategoryIconUtility>()._categorySprites = new[]
                { Art("NoCategory"), Art("Abs"), Art("Cardio"), Art("BodyWeight"), Art("Gym"), Art("Classic"), Art("Daily") };

            // Workout menu, and the single-exercise menu it leads to.
            var menu = (RoutineView)mvc._programView;
            // The cast to RoutineView throws InvalidCastException if _programView holds another
            // type, and the same holds for every view cast below.
            menu._nowHeader = Label(menu.transform, "", "SingleHeader");
            menu._singleExerciseText = Entry(menu.transform, "LogSingle", mvc.GoToLogExercise);
            menu._planHeader = Label(menu.transform, "", "PlanHeader");
            // RoutineCategoriesOn runs before GoToCategoriesView, in the order written in the
            // lambda. LogSingle above only navigates.
            menu._prebuiltRoutineText = Entry(menu.transform, "ChoosePlan", () => { r.RoutineCategoriesOn(); mvc.GoToCategoriesView(); });
            menu._mangeRoutinesText = Entry(menu.transform, "ManagePlans", () => { r.ManageRoutines(); mvc.GoToManageRoutinesView(); });
            Transform log = mvc._logExerciseView.transform;
            // Three actions run in order: FindSingleExercise, RoutineCategoriesOff, then the
            // navigation. The same categories view is reused here in exercise mode.
            Button("FindExercise", log, () => { r.FindSingleExercise(); r.RoutineCategoriesOff(); mvc.GoToCategoriesView(); }, "Choose an Exercise");
            Button("CustomActivity", log, r.OpenCustomLog, "Log a Custom Activity");

            // Categories: plan or exercise categories, and the custom tile (new plan / custom exercises).
            var cats = (CategoriesView)mvc._categoriesView;
            // The categories title is stored on RoutineManager, not on CategoriesView.
            r._categoryName = Label(cats.transform, "", "Title");
            // Each Category call ties one tile to an Exercise.Category and returns its Text.
            // SPORTS appears under the name Classic and is stored in _sports.
            cats._absText = Category(cats.transform, "Abs", Exercise.Category.ABS);
            cats._bodyWeightText = Category(cats.transform, "BodyWeight", Exercise.Category.BODY_WEIGHT);
            cats._cardioText = Category(cats.transform, "Cardio", Exercise.Category.CARDIO);
            cats._gymText = Category(cats.transform, "Gym", Exercise.Category.GYM);
            cats._sports = Category(cats.transform, "Classic", Exercise.Category.SPORTS);
            r._customCategoryButton = Entry(cats.transform, "Custom", r.CustomCategory);

            // The list of plans or exercises.
            var list = (UIListView)mvc._listView;
            r._listViewName = Label(list.transform, "", "Title");
            // The new-exercise button is built inactive, so it shows only once something turns it
            // on.
            r._newCustomExercise = Btn("NewExercise", list.transform, r.NewCustomExercise);
            r._newCustomExercise.gameObject.SetActive(false);
            // One Items holder serves both the view and RoutineManager, so rows added through
            // either land in the same RectTransform.
            r._listTransform = list._listTransform = Items(list.transform);
            // The empty placeholder is shared the same way. Hidden leaves its GameObject active
            // but its Text disabled.
            list._emptyListItem = r._emptyListText = Hidden(list.transform, "( nothing here yet )");

            // A plan's summary.
            var summary = (RoutineSummaryView)mvc._createProgramView;
            r._presetRoutineName = Label(summary.transform, "", "Name");
            r._presetRoutineDescription = Label(summary.transform, "", "Description");
            // The labels are split between owners: _lengthLabel and _exercisesHeader belong to the
            // summary view, and the name, description and length values belong to RoutineManager.
            summary._lengthLabel = Label(summary.transform, "", "LengthLabel");
            r._presetRoutineLength = Label(summary.transform, "", "Length");
            summary._exercisesHeader = Label(summary.transform, "", "ExercisesHeader");
            summary._listTransform = Items(summary.transform);
            // One Action button serves the summary, and RoutineSummaryAction handles every click.
            r._summaryActionButton = Btn("Action", summary.transform, r.RoutineSummaryAction);

            // An exercise's details; the action (ADD, REMOVE) shows only in the flows that use it.
            Transform ex = mvc._exerciseView.transform;
            r._exerciseName = Label(ex, "", "Name");
            r._exerciseIcon = Make("Icon", ex).AddComponent<Image>();
            // Info here is a UIText, while the alternate view's Info below is a plain Text
            // returned by Label.
            r._exerciseInfo = Add<UIText>("Info", ex);
            r._exerciseDescription = Label(ex, "", "Description");
            r._exerciseActionButton = Btn("Action", ex, r.ExerciseAction);
            // PresentVisuals(false) hides the button at build time, so a flow that needs ADD or
            // REMOVE has to show it again.
            r._exerciseActionButton.PresentVisuals(false);
            // The alternate view mirrors the exercise view but has no action button.
            Transform alt = mvc._alternateExerciseView.transform;
            r._altExerciseName = Label(alt, "", "Name");
            r._altExerciseIcon = Make("Icon", alt).AddComponent<Image>();
            r._altExerciseInfo = Label(alt, "", "Info");
            r._altExerciseDescription = Label(alt, "", "Description");

            // Week editor: a column per day with its toggle, "+" and exercise icons.
            var week = (SetRoutineWeekdaysView)mvc._programWeekdayView;
            week._header = Label(week.transform, "", "Header");
            // days collects the seven toggle labels so they can be handed to the view's named
            // fields after the loop.
            var days = new Text[7];
            Sprite on = Art("DayOn"), off = Art("DayOff");
            r._weekdayViewModels = new WeekdayViewModel[7];
            // DayOfWeek counts from Sunday as 0 to Saturday as 6. For i = 3 the object is named
            // Wednesday, gets DayOfWeek.Wednesday, and its toggle label goes to days[3], which
            // later becomes _wednesdayText.
            for (int i = 0; i < 7; i++)
            {
                var day = r._weekdayViewModels[i] = Add<WeekdayViewModel>(((DayOfWeek)i).ToString(), week.transform);
                day._dayOfWeek = (DayOfWeek)i;
                day._toggledOn = on;
                day._toggledOff = off;
                // An empty array rather than null, so a loop over _lineImages does nothing instead
                // of throwing.
                day._lineImages = new Image[0];
                Button toggle = Button("Toggle", day.transform, day.ToggleDay);
                // This Button overload returns the Button. Its label is searched with inactive
                // children included.
                days[i] = toggle.GetComponentInChildren<Text>(true);
                day._dayToggle = toggle.gameObject.AddComponent<Image>();
                // Every day starts with the off sprite.
                day._dayToggle.sprite = off;
                // Btn adds the three listeners in order, so a tap runs AddExercise on this day,
                // switches the categories to exercise mode, and then opens the categories view.
                day._addButton = Btn("Add", day.transform, day.AddExercise, r.RoutineCategoriesOff, mvc.GoToCategoriesView);
                day._addButton.Text = "+";
                day._plusIcon = Make("Plus", day._addButton.transform).AddComponent<Image>();
                day._listObject = Items(day.transform);
            }
            // The labels are assigned Sunday first, matching DayOfWeek's numbering and the loop's
            // indexes.
            week._sundayText = days[0]; week._mondayText = days[1]; week._tuesdayText = days[2]; week._wednesdayText = days[3];
            week._thursdayText = days[4]; week._fridayText = days[5]; week._saturdayText = days[6];
            // The week's action button is stored on RoutineManager and is also listed in the
            // view's _elements.
            r._programWeekActionButton = Btn("Action", week.transform, r.ProgramWeekAction);
            week._elements.Add(r._programWeekActionButton);

            // A custom plan's summary: name, description, length, then the start date.
            var custom = (CustomRoutineSummaryView)mvc._customRoutineView;
            // Field returns the InputField, which RoutineManager keeps as _programName, while the
            // UIInputField wrapper goes to the view. When editing ends, ProgramNameSet receives
            // the typed string.
            r._programName = Field(custom._nameField = Add<UIInputField>("Name", custom.transform), r.ProgramNameSet);
            r._programDescription = Field(custom._descriptionField = Add<UIInputField>("Description", custom.transform), r.ProgramDescriptionSet);
            // The length is typed as text into Weeks, and any conversion to a number is left to
            // ProgramLengthSet.
            r._programLength = Field(custom._lengthField = Add<UIInputField>("Weeks", custom.transform), r.ProgramLengthSet);
            custom._exercisesHeader = Label(custom.transform, "", "ExercisesHeader");
            custom._listTransform = Items(custom.transform);
            // The picker belongs to Calendar. Scheduling then goes through the Schedule button on
            // the picker bottom built in WireCalendar.
            Button("PickDate", custom.transform, calendar.PickDate, "PICK START DATE");

            // A day's workout, and the workout itself.
            var workout = (UIListView)mvc._workoutView;
            r._workoutNameText = Label(workout.transform, "", "Name");
            r._workoutDescriptionText = Label(workout.transform, "", "Description");
            // Navigation runs before StartWorkout, in the order passed to Btn.
            r._workoutStartButton = Btn("Start", workout.transform, mvc.GoToWorkoutActionView, r.StartWorkout);
            workout._listTransform = Items(workout.transform);
            var session = (WorkoutView)mvc._workoutActionView;
            r._workoutIndexText = Label(session.transform, "", "Progress");
            // Both exercise panels are shared by RoutineManager and the session view through
            // chained assignment.
            r._firstContent = session._firstContent = Add<ExerciseContent>("FirstExercise", session.transform);
            r._secondContent = session._secondContent = Add<ExerciseContent>("SecondExercise", session.transform);
            r._previousExerciseButton = Btn("Previous", session.transform, r.PreviousExercise);
            r._nextExerciseButton = Btn("Next", session.transform, r.NextExercise);
            r._workoutActionButton = Btn("Done", session.transform, r.CompleteExercise);
            // Chained assignment sets _startsDisabled on Previous and Next, while Done keeps its
            // default.
            r._previousExerciseButton._startsDisabled = r._nextExerciseButton._startsDisabled = true;
            // The three session buttons go into the view's _elements in this order.
            session._elements.AddRange(new UIBase[] { r._previousExerciseButton, r._nextExerciseButton, r._workoutActionButton });

            // Logging one exercise.
            var single = (SingleExerciseLogView)mvc._logView;
            single._content = Add<ExerciseContent>("Exercise", single.transform);
            // Log starts with its visuals off, like the exercise action button.
            single._confirm = Btn("Log", single.transform, single.Log);
            single._confirm.PresentVisuals(false);

            // Scheduled plans.
            var manage = (ScheduledRoutinesView)mvc._manageRoutinesView;
            manage._headerText = Label(manage.transform, "", "Header");
            manage._listTransform = Items(manage.transform);
            // The placeholder is built with empty text, which is filled later through
            // _emptyItemText.
            manage._emptyListItem = Hidden(manage.transform, "");
            // The cast holds because Hidden returns a UIText. _emptyItemText is then the same Text
            // that Hidden disabled.
            manage._emptyItemText = ((UIText)manage._emptyListItem)._text;

            // Home: today's date and workouts.
            var home = (UIListView)mvc._mainView;
            // The date label sits on the home view but is Calendar's field.
            calendar._dayLabel = Label(home.transform, "", "Date");
            home._listTransform = Items(home.transform);
            // The NewWorkout button's own Text doubles as the text of the list's default item.
            home._defaultListItemText = Btn("NewWorkout", home.transform, mvc.GoToPrograms)._text;

            // WireCalendar reads the menu view's calendar entry, and WireRoutineRows assigns the
            // row prefabs for RoutineManager and Calendar. Both run after every view above is
            // wired.
            WireCalendar(r, calendar);
            WireRoutineRows(r, calendar);
            WireRoutineAlerts();
        }

        // The month grid, the selected day's workouts (normal bottom) or the start-date picker (picker bottom).
        static void WireCalendar(RoutineManager r, Calendar calendar)
        {
            var view = (UIListView)mvc._calendarView;
            // The colours are RGB, with alpha left at 1.
            calendar._inProgressColor = new Color(0.2f, 0.5f, 1f);
            calendar._completeColor = new Color(0.2f, 0.8f, 0.3f);
            calendar._failedColor = new Color(0.9f, 0.2f, 0.2f);
            calendar._workoutBG = Art("Workout");
            calendar._completeWorkoutBG = Art("WorkoutComplete");
            Button("PreviousMonth", view.transform, calendar.LoadPreviousMonth, "<");
            calendar._monthLabel = Label(view.transform, "", "Month");
            Button("NextMonth", view.transform, calendar.LoadNextMonth, ">");
            // Days is a child of the calendar view and holds the highlight image first, then the
            // day cells.
            Transform grid = Make("Days", view.transform).transform;
            calendar._highlight = Make("Today", grid).AddComponent<Image>();
            Sprite dot = Art("Dot");
            // Cells are numbered from one in their names: i = 0 becomes Day1 and i = 41 becomes
            // Day42.
            calendar._calendarButtons = new CalendarButton[42];
            for (int i = 0; i < calendar._calendarButtons.Length; i++)
            {
                var cell = calendar._calendarButtons[i] = Add<CalendarButton>("Day" + (i + 1), grid);
                Wire(cell, cell.Selected);
                // Each cell gets three dot images, built disabled, so a day shows no markers until
                // something enables them.
                cell._goalImages = new UIImage[3];
                for (int j = 0; j < 3; j++)
                {
                    var goal = cell._goalImages[j] = Add<UIImage>("Workout", cell.transform);
                    Fill(goal);
                    goal._image.sprite = dot;
                    goal._image.enabled = false;
                }
            }
            // Both bottoms are children of the same view. The normal one holds the day's header,
            // the workout list and the NewWorkout button.
            var normal = calendar._normalBottom = Bottom("DayWorkouts", view.transform);
            var header = Add<UIText>("Header", normal.transform);
            Fill(header);
            calendar._workoutHeader = header._text;
            // The calendar view's list holder lives inside the normal bottom, so the workout rows
            // belong to that panel.
            view._listTransform = Items(normal.transform);
            var more = Btn("NewWorkout", normal.transform, mvc.GoToPrograms);
            // One Text serves as Calendar's empty-day text and as the list's default item text.
            calendar._emptyItemText = view._defaultListItemText = more._text;
            // Bottom created _uiElements empty, so these AddRange calls fill fresh lists.
            normal._uiElements.AddRange(new UIBase[] { header, more });
            var picker = calendar._datePickerBottom = Bottom("StartDate", view.transform);
            // Schedule calls RoutineManager.ScheduleProgram, which links Calendar's picker to
            // RoutineManager.
            var schedule = Btn("Schedule", picker.transform, r.ScheduleProgram);
            calendar._scheduleButtonText = schedule._text;
            var info = Add<UIText>("Info", picker.transform);
            Fill(info);
            calendar._scheduleInfoText = info._text;
            picker._uiElements.AddRange(new UIBase[] { schedule, info });
            // Schedule and its info both start with their visuals off.
            schedule.PresentVisuals(false);
            info.PresentVisuals(false);
            // The menu's calendar opens the plain calendar, not the start-date picker left from scheduling.
            Button entry = ((MenuView)mvc._menuView)._calendarText.GetComponentInParent<Button>();
            // RemoveAllListeners clears the listeners added from script. The two new ones then run
            // in the order added: SetupNormalCalendar first, then GoToCalendar.
            entry.onClick.RemoveAllListeners();
            entry.onClick.AddListener(calendar.SetupNormalCalendar);
            entry.onClick.AddListener(mvc.GoToCalendar);
        }

        // The list rows (prefabs), each button wired to the row's own handler.
        static void WireRoutineRows(RoutineManager r, Calendar calendar)
        {
            // Each row prefab's button is wired to a handler on that same prefab component.
            var plan = r._routineListButtonPrefab = Prefab<RoutineListButton>("Plan");
            plan._button.onClick.AddListener(plan.Examine);
            var exercise = r._exerciseListButtonPrefab = Prefab<ExerciseListButton>("Exercise");
            exercise._button.onClick.AddListener(exercise.Select);
            // The info button is an extra child of the exercise row, labelled i.
            Button("Info", exercise.transform, exercise.Info, "i");
            var own = r._customExercisePrefab = Prefab<CustomExerciseListButton>("CustomExercise");
            own._button.onClick.AddListener(own.Select);
            Button("Delete", own.transform, own.Delete, "DELETE");
            var summary = r._summaryExercisePrefab = Prefab<RoutineSummaryExercise>("SummaryExercise");
            summary._button.onClick.AddListener(summary.Examine);
            var day = r._weekdayExerciseButtonPrefab = Prefab<WeekdayExerciseButton>("WeekdayExercise");
            day._button.onClick.AddListener(day.Examine);
            // Weekday exercise rows start with empty text.
            day.Text = "";
            r._workoutCircuitElementPrefab = Prefab<WorkoutCircuitElement>("Circuit");
            // An empty Underlines array instead of null.
            r._workoutCircuitElementPrefab.Underlines = new Image[0];
            var row = r._workoutExerciseElementPrefab = Prefab<WorkoutExerciseElement>("WorkoutExercise");
            row._button.onClick.AddListener(row.ExamineExercise);
            var scheduled = r._scheduledRoutineItemPrefab = Prefab<ScheduledRoutineItem>("ScheduledPlan");
            scheduled._button.onClick.AddListener(scheduled.Preview);
            Button("Delete", scheduled.transform, scheduled.Delete, "DELETE");
            var tile = calendar._workoutPrefab = Prefab<WorkoutButton>("Workout");
            // The workout tile gets an Image before its listener is added.
            tile.gameObject.AddComponent<Image>();
            tile._button.onClick.AddListener(tile.ExamineWorkout);
        }

        // The custom-activity entry and the reward shown after a workout.
        static void WireRoutineAlerts()
        {
            // FindObjectsOfTypeAll also returns inactive objects, so the alert is found while
            // hidden. Indexing with [0] throws IndexOutOfRangeException if none exists, and takes
            // the first one returned if there are several.
            var activity = Resources.FindObjectsOfTypeAll<CustomActivityAlert>()[0];
            activity._header = Label(activity.transform, "", "Header");
            // The InputField that Field returns is discarded here, and only the wrapper is kept as
            // _nameField. NameSumbit receives the name when editing ends.
            Field(activity._nameField = Add<UIInputField>("Name", activity.transform), activity.NameSumbit);
            Field(activity._infoField = Add<UIInputField>("Info", activity.transform), activity.InfoSubmit);
            activity._confirmText = Entry(activity.transform, "Confirm", activity.Confirm);
            Button("Cancel", activity.transform, activity.Close, "CANCEL");

            // Found the same way as the activity alert, with the same failure when none exists.
            var reward = Resources.FindObjectsOfTypeAll<GoalCompleteView>()[0];
            Transform t = reward.transform;
            reward._header = Label(t, "", "Header");
            reward._earnedText = Label(t, "", "Earned");
            reward._descriptionText = Label(t, "", "Workout");
            reward._xpText = Label(t, "", "XP");
            reward._coinText = Label(t, "", "Coins");
            // Post to Team Feed keeps no reference, while the share and Done entries keep their
            // texts.
            Button("PostToTeam", t, reward.PostFeedMessage, "Post to Team Feed");
            reward._fbShareText = Entry(t, "Facebook", reward.PostToFacebook);
            reward._twShareText = Entry(t, "Twitter", reward.PostToTwitter);
            reward._confirmText = Entry(t, "Done", reward.Close);
        }

        /// <summary>
        /// Builds one category tile named after name, records its Exercise.Category, wires
        /// GetExercisesInCategory through Wire, adds GoToListView to the tile's button, and returns
        /// the tile's Text. For example, Abs gives a tile named Abs holding Exercise.Category.ABS.
        /// </summary>
        static Text Category(Transform parent, string name, Exercise.Category category)
        {
            var tile = Add<ExerciseCategoryButton>(name, parent);
            tile._category = category;
            Wire(tile, tile.GetExercisesInCategory);
            tile._button.onClick.AddListener(mvc.GoToListView);
            return tile._text;
        }

        /// <summary>
        /// Creates a filled UIButton and adds each action in onClick to its Button in array order,
        /// so Btn(name, parent, a, b) runs a and then b on a tap. With no actions, the button gets
        /// no listeners from here.
        /// </summary>
        static UIButton Btn(string name, Transform parent, params UnityAction[] onClick)
        {
            var b = Add<UIButton>(name, parent);
            Fill(b);
            foreach (UnityAction a in onClick) b._button.onClick.AddListener(a);
            return b;
        }

        // The field is typed into by the row's own name.
        static InputField Field(UIInputField field, UnityAction<string> onEndEdit)
        {
            // Adds the InputField on the wrapper's own object and gives it a Label as placeholder.
            // onEndEdit passes the typed string to the handler when editing ends, and the
            // InputField is returned for callers to keep.
            field._inputField = field.gameObject.AddComponent<InputField>();
            field._inputField.placeholder = Label(field.transform, "", "Placeholder");
            Fill(field);
            field._inputField.onEndEdit.AddListener(onEndEdit);
            return field._inputField;
        }

        static RectTransform Items(Transform parent)
        {
            // The cast throws InvalidCastException if the made object has a plain Transform rather
            // than a RectTransform.
            return (RectTransform)Make("Items", parent).transform;
        }

        // A list's empty placeholder: shown only when the list activates it.
        static UIText Hidden(Transform parent, string text)
        {
            var empty = Add<UIText>("Empty", parent);
            Fill(empty);
            empty.Text = text;
            // Only the Text component is disabled and the GameObject stays active, so the list can
            // show the text just by enabling it.
            empty._text.enabled = false;
            return empty;
        }

        /// <summary>
        /// Adds a CanvasGroup and a fresh empty _uiElements list, replacing any list the component
        /// had. Callers then add the panel's elements to it.
        /// </summary>
        static CalendarBottom Bottom(string name, Transform parent)
        {
            var bottom = Add<CalendarBottom>(name, parent);
            bottom._canvasGroup = bottom.gameObject.AddComponent<CanvasGroup>();
            bottom._uiElements = new System.Collections.Generic.List<UIBase>();
            return bottom;
        }
    }
}
