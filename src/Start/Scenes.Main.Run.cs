/*
 * Fills the run view with its goal button, five figures, and state and finish buttons, and adds
 * the run's entry to the log-exercise view. It then wires the run goal alert found under alerts.
 * Each figure comes from Stat, which returns the value text and hands back the label through out.
 * The view and the alert share the hide-alert toggle: the toggle is stored on RunView, while its
 * changes go to RunGoalAlert.ToggleChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;
using static LanlevexFit.Start.SceneKit;

namespace LanlevexFit.Start
{
    // The GPS run screen (goal, figures, start/pause and finish), its goal alert, and the way in from "Log a Single Exercise".
    public static partial class Scenes
    {
        static partial void WireRun(RunView run, Transform alerts)
        {
            // The way in sits on the log-exercise view, not on the run view.
            Button("TrackRun", mvc._logExerciseView.transform, mvc.GoToRun, "Track a Run");

            Transform t = run.transform;
            run._goalHeader = Label(t, "", "GoalHeader");
            run._setGoalButton = Btn("Goal", t, run.SetGoal);
            // The goal button's own text is the goal label, and the goal's value goes in a child
            // label.
            run._goalLabelText = run._setGoalButton._text;
            run._goalValueText = Label(run._setGoalButton.transform, "", "Value");
            // Stat returns the value Text and sets the matching label field through out.
            run._distanceText = Stat(t, "Distance", out run._distanceLabelText);
            run._timeText = Stat(t, "Time", out run._timeLabelText);
            run._paceText = Stat(t, "Pace", out run._paceLabelText);
            run._caloriesText = Stat(t, "Calories", out run._calorieLabelText);
            run._coinText = Stat(t, "Coins", out run._coinLabelText);

            run._stateButton = Btn("State", t, run.ChangeActivityState);
            run._runStateIcon = Make("Icon", run._stateButton.transform).AddComponent<Image>();
            // Chained assignment: the icon starts on the play sprite, which is also kept as
            // _playSprite.
            run._runStateIcon.sprite = run._playSprite = Art("Play");
            run._pauseSprite = Art("Pause");
            run._completeButton = Btn("Complete", t, run.StopActivity);
            run._completeButton.Text = "FINISH";
            var icon = run._completeIcon = Add<UIImage>("Icon", run._completeButton.transform);
            icon._image = icon.gameObject.AddComponent<Image>();
            icon._image.sprite = Art("Finish");
            // The finish button and its icon both start with their visuals off.
            run._completeButton.PresentVisuals(false);
            icon.PresentVisuals(false);
            // Entering the view enables start and goal again (a goal set disables its button).
            run._elements.AddRange(new UIBase[] { run._stateButton, run._setGoalButton });

            // GetComponentInChildren(true) also finds an inactive alert. If none exists, goal is
            // null and the next line throws.
            var goal = alerts.GetComponentInChildren<RunGoalAlert>(true);
            Transform g = goal.transform;
            goal._headerText = Label(g, "", "Header");
            goal._distanceButton = Btn("Distance", g, goal.DistanceGoal);
            goal._timeButton = Btn("Time", g, goal.TimeGoal);
            goal._paceButton = Add<UIButton>("Pace", g, false);
            var value = goal._valueField = Add<UIInputField>("Value", g);
            // This input field is built by hand rather than with Field, so it gets no onEndEdit
            // listener.
            value._inputField = value.gameObject.AddComponent<InputField>();
            value._inputField.placeholder = Label(value.transform, "", "Placeholder");
            goal._valueClarifier = Add<UIText>("Clarifier", g);
            goal._confirmButton = Btn("Confirm", g, goal.Confirm);
            // The toggle is stored on RunView, but its onValueChanged passes the new bool to the
            // alert's ToggleChanged.
            var hide = run._hideAlertToggle = Add<UIToggle>("HideAlert", g);
            hide._toggle = hide.gameObject.AddComponent<Toggle>();
            hide._toggle.onValueChanged.AddListener(goal.ToggleChanged);
            goal._toggleText = Label(hide.transform, "", "Label");
            Button("NoGoal", g, goal.Close, "NO GOAL");
        }

        // A figure of the run: its value, then its label.
        static Text Stat(Transform parent, string name, out Text label)
        {
            // Creates a TrackingComponent with a Value child and then a Label child. For Distance,
            // run._distanceText gets the value and run._distanceLabelText gets the label.
            var figure = Add<TrackingComponent>(name, parent);
            figure._componentText = Label(figure.transform, "", "Value");
            label = figure._titleText = Label(figure.transform, "", "Label");
            return figure._componentText;
        }
    }
}
