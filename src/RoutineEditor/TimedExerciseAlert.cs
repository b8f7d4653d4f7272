/*
 * Edits an exercise length as text: Open fills the field and shows the alert, and Confirm raises
 * the static confirmed event with the unparsed text before closing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RoutineEditor
{
	public class TimedExerciseAlert : dranevel.UI.UIAlert
	{
        public static event System.Action<string>   confirmed;

        public static TimedExerciseAlert       Instance = null;
        
        public InputField                       _lengthField;
        
        protected override void Init()
        {
            base.Init();

            // Init claims Instance only when it is empty, but CleanUp clears it whichever alert
            // runs it.
            if (Instance == null)
            {
                Instance = this;
            }
        }

        protected override void CleanUp()
        {
            base.CleanUp();
            Instance = null;
        }

        public void Open(string length)
        {
            _lengthField.text = length;
            Open();
        }

        public void Confirm()
        {
            if (confirmed != null)
            {
                confirmed(_lengthField.text);
            }
            
            Close();
        }
    }
}
