/*
 * A button that broadcasts its configured exercise category through the static filter event; with
 * no subscribers, a press does nothing.
 */
using UnityEngine;

public class ProgramCategoryButton : MonoBehaviour
{
	public static event System.Action<Exercise.Category> filter;

	public Exercise.Category Category;

	public void GetProgramsInCategory ()
	{
		if (filter != null)
		{
			filter (Category);
		}
	}
}
