/*
 * Lets the user edit a distance as text. On Confirm, it raises the static confirmed event with the
 * unparsed field text, then closes. Instance is claimed by the first alert to initialize and is
 * never cleared here.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;

namespace RoutineEditor
{
	public class RunAlert : UIAlert
	{
        public static event Action<string>  confirmed;

        public static RunAlert      Instance = null;
        
        public InputField           _distanceField;

        protected override void Init()
        {
            base.Init();

            if (Instance == null)
            {
                Instance = this;
            }
        }

        public void Open(string distance)
        {
            _distanceField.text = distance;
            Open();
        }

        public void Confirm()
        {
            if (confirmed != null)
            {
                confirmed(_distanceField.text);
            }

            Close();
        }
    }
}
