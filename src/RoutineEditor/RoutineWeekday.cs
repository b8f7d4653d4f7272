/*
 * One weekday column of the routine editor: it holds the WeekdayExercise buttons for _dayOfWeek
 * and turns its button presses into static events tagged with that day. Add, AddCircuit, Copy and
 * Paste only raise addingExercise, addingCircuit, copy and paste, leaving the work to listeners.
 * Each exercise is kept both in _exercises and in _weekdayView, and indices into _exercises
 * identify entries.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using dranevel.UI;

namespace RoutineEditor
{
    public class RoutineWeekday : UIBase
    {
        public System.DayOfWeek _dayOfWeek;
        public Button _toggleButton;
        public Button _addButton;
        public Button _addCircuitButton;

        public Text _toggleButtonText;
        public Text _addButtonText;
        public Text _addCircuitText;

        public RectTransform _listObject;

        public UIView _weekdayView;

        public static event System.Action<System.DayOfWeek> copy;
        public static event System.Action<System.DayOfWeek> paste;
        public static event System.Action<System.DayOfWeek> addingExercise;
        public static event System.Action<System.DayOfWeek> addingCircuit;

        private List<WeekdayExercise> _exercises;

        protected override void OnInit()
        {
            base.OnInit();

            // AddExercise and the other list methods need OnInit to have run first.
            _exercises = new List<WeekdayExercise>();
        }

        public override void PresentVisuals(bool display)
        {
            base.PresentVisuals(display);

            if (_toggleButton)
            {
                // The toggle and add buttons only hide their image, while the circuit button below
                // also disables its Button component.
                _toggleButton.image.enabled = display;
            }

            if (_toggleButtonText)
            {
                _toggleButtonText.enabled = display;
            }

            if (_addButton)
            {
                _addButton.image.enabled = display;
            }

            if (_addButtonText)
            {
                _addButtonText.enabled = display;
            }

            if (_addCircuitButton)
            {
                if (_addCircuitButton.image)
                {
                    _addCircuitButton.image.enabled = display;
                }

                _addCircuitButton.enabled = display;
            }

            if (_addCircuitText)
            {
                _addCircuitText.enabled = display;
            }
        }

        public void Add()
        {
            if (addingExercise != null)
            {
                addingExercise(_dayOfWeek);
            }
        }

        public void AddCircuit()
        {
            if (addingCircuit != null)
            {
                addingCircuit(_dayOfWeek);
            }
        }

        public void AddExercise(WeekdayExercise button)
        {
            // With worldPositionStays false, the button takes its layout position under
            // _listObject instead of keeping its world position.
            button.transform.SetParent(_listObject, false);
            _exercises.Add(button);

            _weekdayView.AddUIElement(button, true);
        }

        /// <summary>
        /// Gives -1 for an empty day; with three exercises it is 2, the index of the last added
        /// button, the same as GetLastIndex.
        /// </summary>
        public int LastIndex
        {
            get { return _exercises.Count - 1; }
        }

        public void RemoveExercise(int index)
        {
            // The index must lie in 0..Count-1. The entry is unregistered from the view before the
            // object is destroyed.
            _weekdayView.RemoveUIElement(_exercises[index]);

            Destroy(_exercises[index].gameObject);
            _exercises.RemoveAt(index);
        }

        public void ClearAllExercises()
        {
            // Removing index 0 each time avoids the index shifts that a forward loop would trip
            // over.
            while (_exercises.Count > 0)
            {
                RemoveExercise(0);
            }
        }

        public void Copy()
        {
            if (copy != null)
            {
                copy(_dayOfWeek);
            }
        }

        public void Paste()
        {
            if (paste != null)
            {
                paste(_dayOfWeek);
            }
        }

        public int GetLastIndex()
        {
            return _exercises.Count - 1;
        }
    }
}
