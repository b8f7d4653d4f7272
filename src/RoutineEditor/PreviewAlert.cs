/*
 * Previews and edits one ExerciseValue that is already part of a routine, then confirms or deletes
 * it through static events. Open fills the name and either the set and rep fields or the length
 * field, depending on the performance type. The change callbacks parse edits back into _value.
 * Confirm and Delete raise their event with _value and then close. Only the first alert to
 * initialize becomes Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;

namespace RoutineEditor
{
    public class PreviewAlert : UIAlert
    {
        public static event System.Action<ExerciseValue> confirmed;
        public static event System.Action<ExerciseValue> delete;

        public static PreviewAlert Instance = null;

        public UIInputField _setField;
        public UIInputField _repField;
        public UIInputField _lengthField;
        public InputField RestField;
        public Text _exerciseName;

        private ExerciseValue _value;

        protected override void Init()
        {
            base.Init();

            if (Instance == null)
            {
                Instance = this;
            }
        }

        public void SetChanged(string set)
        {
            // Only null is skipped here, so an emptied field parses as 0 through TryParse; the
            // other callbacks behave the same way.
            if (set != null)
            {
                int.TryParse(set, out _value.Sets);
            }
        }

        public void RepChanged(string reps)
        {
            if (reps != null)
            {
                int.TryParse(reps, out _value.Reps);
            }
        }

        public void LengthChanged(string length)
        {
            if (length != null)
            {
                int.TryParse(length, out _value.Length);
            }
        }

        public void RestChanged(string rest)
        {
            if (rest != null)
            {
                int.TryParse(rest, out _value.RestPeriod);
            }
        }

        public void Open(string name, ExerciseValue value)
        {
            _exerciseName.text = name;
            _value = value;

            Open();

            // Every type other than SET_REP is treated as length-based and shows only the length
            // field.
            if (value.Type == Exercise.PerformanceType.SET_REP)
            {
                _setField.Activate();
                _repField.Activate();

                _setField.Text = value.Sets.ToString();
                _repField.Text = value.Reps.ToString();
            }
            else
            {
                _lengthField.Activate();

                _lengthField.Text = value.Length.ToString();
            }

            // The rest field is filled for both performance types.
            RestField.text = value.RestPeriod.ToString();
        }

        public void Confirm()
        {
            if (confirmed != null)
            {
                // Listeners get the same ExerciseValue the fields wrote into, not a copy.
                confirmed(_value);
            }

            Close();
        }

        /// <summary>
        /// Delete passes _value with any edits made before the press, not the value as it was
        /// opened.
        /// </summary>
        public void Delete()
        {
            if (delete != null)
            {
                delete(_value);
            }

            Close();
        }
    }
}
