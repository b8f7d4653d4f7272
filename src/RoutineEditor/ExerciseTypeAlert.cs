/*
 * An alert whose only behaviour is to publish itself as Instance from Init until CleanUp.
 */
using UnityEngine;
using dranevel.UI;

namespace RoutineEditor
{
	public class ExerciseTypeAlert : UIAlert
	{
		public static ExerciseTypeAlert Instance = null;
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
	}
}
