/*
 * A routine entry button, labelled with the exercise name, that remembers its order index and
 * weekday. Selected raises the static selected event with both, so a listener can find the entry
 * by day and by its index in RoutineWeekday's list.
 */
using UnityEngine;

namespace RoutineEditor
{
    public class WeekdayExercise : dranevel.UI.UIButton
    {
        public delegate void OnSelection(int index, System.DayOfWeek day);
        public static event OnSelection selected;

        private int             OrderIndex;
        private System.DayOfWeek  DayIndex;

        public void Initialize(Exercise exercise, int index, System.DayOfWeek day)
        {
            _text.text = exercise.Name;
            DayIndex = day;
            OrderIndex = index;
        }

        public void Selected()
        {
            if (selected != null)
            {
                selected(OrderIndex, DayIndex);
            }
        }
    }
}
