/*
 * Edits an exercise's sets, reps or length, plus rest, and reports the result as an ExerciseValue
 * through the static confirmed event. Open stores the id and fills three fields. Confirm builds a
 * set-and-rep value and TimeConfirm builds a length-based one. Each adds rest when the rest field
 * has text, raises confirmed, then closes. Only the first alert to initialize becomes Instance.
 */
using UnityEngine;
using UnityEngine.UI;

//
// For editing an exercise aspect
//

namespace RoutineEditor
{
    public class ExerciseAlert : dranevel.UI.UIAlert
    {
        public static event System.Action<ExerciseValue> confirmed;

        public static ExerciseAlert Instance = null;

        public InputField _setField;
        public InputField _repField;
        public InputField _lengthField;
        public InputField _restField;

        private string _exerciseId;

        protected override void Init()
        {
            base.Init();

            if (Instance == null)
            {
                Instance = this;
            }
        }

        public void Open(string id, string sets, string reps, string length)
        {
            _exerciseId = id;

            _setField.text = sets;
            _repField.text = reps;
            _lengthField.text = length;

            Open();
        }

        public void Confirm()
        {
            // int.Parse throws on empty or non-numeric set or rep text, so Confirm then neither
            // raises the event nor closes; TimeConfirm does the same with the length text.
            ExerciseValue ev = new ExerciseValue(_exerciseId, int.Parse(_setField.text), int.Parse(_repField.text));
            if (!string.IsNullOrEmpty(_restField.text))
            {
                // Rest text that fails to parse sets RestPeriod to 0.
                int.TryParse(_restField.text, out ev.RestPeriod);
            }
            if (confirmed != null)
            {
                confirmed(ev);
            }

            Close();
        }

        public void TimeConfirm()
        {
            ExerciseValue ev = new ExerciseValue(_exerciseId, int.Parse(_lengthField.text));
            if (!string.IsNullOrEmpty(_restField.text))
            {
                int.TryParse(_restField.text, out ev.RestPeriod);
            }


            if (confirmed != null)
            {
                confirmed(ev);
            }

            Close();
        }
    }
}
