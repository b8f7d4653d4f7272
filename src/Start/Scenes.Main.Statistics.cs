/*
 * Fills in the statistics view and the separate stats-history view after BuildMain has created
 * both. The statistics half holds four stat cards, a completion wheel and profile fields whose
 * end-of-edit events go to the view's change handlers. Each card has a History button that loads
 * that card's daily data before switching to the history screen. The history half parents its
 * header, interval buttons, bar graph and data list to mvc._statsHistoryView, so it needs the
 * shared mvc and that view to exist first. Bars and list rows are built in pairs, one of each per
 * StatisticsSet index.
 */
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;
using static LanlevexFit.Start.SceneKit;

namespace LanlevexFit.Start
{
    // The statistics screen (cards, completion wheel, profile) and its history view (graph, interval buttons, list).
    public static partial class Scenes
    {
        static partial void WireStatistics(StatisticsView s)
        {
            Transform t = s.transform;
            s._usernameText = Label(t, "", "Username");

            string[] cards = { "Steps", "Calories", "Exercises", "Workouts" };
            s._statsComponents = new StatsComponent[cards.Length];
            for (int i = 0; i < cards.Length; i++)
            {
                // A for loop's i is one variable shared by every pass, so the lambda captures this
                // copy; capturing i instead would make every History button call LoadDailyData(4),
                // the value i has once the loop ends.
                int index = i;
                var card = Add<StatsComponent>(cards[i], t);
                card._titleText = Label(card.transform, cards[i], "Title");
                card._componentValue = Label(card.transform, "0", "Value");
                card._historyButton = Button("History", card.transform, () => { s.LoadDailyData(index); mvc.GoToStatsHistory(); });
                card._historyButton.gameObject.AddComponent<Image>();
                // Passing true also searches inactive children, so the label is found even if the
                // button's text object starts hidden.
                card._buttonText = card._historyButton.GetComponentInChildren<Text>(true);
                card._dividerImages = new Image[0];
                s._statsComponents[i] = card;
                s._elements.Add(card);
            }
            // The headers are taken by position in cards, so reordering that array changes which
            // header each field holds; as it stands, the Workouts card becomes _routinesHeader.
            s._stepsHeader = s._statsComponents[0]._titleText;
            s._caloriesHeader = s._statsComponents[1]._titleText;
            s._exercisesHeader = s._statsComponents[2]._titleText;
            s._routinesHeader = s._statsComponents[3]._titleText;

            var wheel = s._percentWheel = Add<PercentWheel>("CompletionRate", t);
            wheel._backgroundImage = Make("Background", wheel.transform).AddComponent<Image>();
            wheel._backgroundImage.sprite = Art("WheelBackground");
            wheel._fillImage = Make("Fill", wheel.transform).AddComponent<Image>();
            wheel._fillImage.sprite = Art("WheelFill");
            // Starts the wheel empty, matching the 0% text set just below.
            wheel._fillImage.fillAmount = 0;
            s._completionRateText = Label(wheel.transform, "0%", "Rate");
            s._completionRateLabel = Label(wheel.transform, "", "Label");
            wheel._labelComponents = new[] { s._completionRateText, s._completionRateLabel };
            s._elements.Add(wheel);

            Transform profile = Make("Profile", t).transform;
            Label(profile, "Age", "AgeLabel");
            s._ageField = Field(profile, "Age", s.AgeChanged);
            Label(profile, "Weight", "WeightLabel");
            s._weightField = Field(profile, "Weight", s.WeightChanged);
            Label(profile, "Height", "HeightLabel");
            s._feetField = Field(profile, "Feet", s.FeetChanged);
            s._inchesField = Field(profile, "Inches", s.InchesChanged);

            UIView history = mvc._statsHistoryView;
            Transform h = history.transform;
            s._historyHeader = Label(h, "", "Header");
            s._lifetimeTotalLabel = Label(h, "", "LifetimeLabel");
            s._lifeTimeTotalText = Label(h, "0", "Lifetime");
            s._dailyToggle = Interval(history, "Daily", s.LoadDailyData);
            s._weeklyToggle = Interval(history, "Weekly", s.LoadWeeklyData);
            s._monthlyToggle = Interval(history, "Monthly", s.LoadMonthlyData);

            s._barGraph = Add<BarGraph>("Graph", h);
            // Sized LAST_ITEM + 1 so that every index from 0 through LAST_ITEM inclusive gets a
            // bar and a row; both arrays share that length and are filled together in the loop
            // below.
            s._barGraph._sections = new BarGraphSection[StatisticsSet.LAST_ITEM + 1];
            s._dataElements = new StatisticsDataElement[StatisticsSet.LAST_ITEM + 1];
            Transform list = Make("List", h).transform;
            for (int i = 0; i < s._barGraph._sections.Length; i++)
            {
                // Names are one-based: index 0 becomes Bar1 and Row1.
                var bar = s._barGraph._sections[i] = Add<BarGraphSection>("Bar" + (i + 1), s._barGraph.transform);
                bar._fill = Make("Fill", bar.transform).AddComponent<Image>();
                bar._fill.sprite = Art("Bar");
                bar._fill.fillAmount = 0;
                bar._label = Label(bar.transform, "", "Label");

                var row = s._dataElements[i] = Add<StatisticsDataElement>("Row" + (i + 1), list);
                row._background = row.gameObject.AddComponent<Image>();
                row._text = Label(row.transform, "", "Date");
                row._dataText = Label(row.transform, "", "Value");
                // Only the rows join the history view's element list; the bars stay under the
                // graph alone.
                history._elements.Add(row);
            }

        }

        static InputField Field(Transform parent, string name, UnityEngine.Events.UnityAction<string> onEndEdit)
        {
            var field = Add<InputField>(name, parent);
            field.placeholder = Label(field.transform, name, "Placeholder");
            // onEndEdit fires when editing finishes, not on each keystroke, so the view's handler
            // receives the whole typed value.
            field.onEndEdit.AddListener(onEndEdit);
            return field;
        }

        static UIButton Interval(UIView view, string name, UnityEngine.Events.UnityAction onClick)
        {
            var b = Add<UIButton>(name, view.transform);
            b.gameObject.AddComponent<Image>();
            Wire(b, onClick);
            view._elements.Add(b);
            return b;
        }
    }
}
