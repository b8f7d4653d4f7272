/*
 * Edits the repetition count and rest period for one circuit id and publishes the result through
 * the static confirmed event. Either Open builds a fresh Circuit, and the field callbacks write
 * parsed numbers straight into it. Confirm closes the alert first and then raises the event with
 * that Circuit.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RoutineEditor
{
	public class CircuitDataAlert : dranevel.UI.UIAlert
	{
		public static event System.Action<Circuit> confirmed;
		
		public static CircuitDataAlert Instance = null;
		
		public InputField                 _repField;
		public InputField                 _restField;
		
		private Circuit                     _circuit;
		
		public void Open(string id)
		{
			// With no values given, the circuit starts at 1 rep and 0 rest while both fields show
			// empty.
			_circuit = new Circuit(id, 1, 0);
			
			_repField.text  = string.Empty;
			_restField.text = string.Empty;
			
			base.Open();
		}
		
		public void Open(string id, int reps, int rest)
		{
			_circuit = new Circuit(id, reps, rest);
			
			_repField.text  = reps.ToString();
			_restField.text = rest.ToString();
			
			base.Open();
		}
		
		protected override void Init()
		{
			base.Init();
			Instance = this;
		}
		
		protected override void CleanUp()
		{
			base.CleanUp();
			Instance = null;
		}
		
		public void RepsChanged(string reps)
		{
			// An empty field keeps the previous value, but text that fails to parse sets the value
			// to 0 through TryParse.
			if (!string.IsNullOrEmpty(reps))
			{
				int.TryParse(reps, out _circuit.Repetitions);
			}
		}
		
		public void RestChanged(string rest)
		{
			if (!string.IsNullOrEmpty(rest))
			{
				int.TryParse(rest, out _circuit.RestPeriod);
			}
		}
		
		public void Confirm()
		{
			Close();
			
			if (confirmed != null)
			{
				confirmed(_circuit);
			}
		}
	}
}
