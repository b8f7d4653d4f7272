/*
 * A button whose GameObject name holds an id. Initialize sets the id and the label, and Selected
 * raises the selected event with that name.
 */
using UnityEngine;

namespace RoutineEditor
{
	public class ListElement : dranevel.UI.UIButton
	{
		public event System.Action<string> selected;

		public void Selected()
		{
			if(selected != null)
			{
				selected(name);
			}
		}

		public void Initialize(string displayName, string guid)
		{
			name = guid;
			Text = displayName;
		}

		public void SetName(string name)
		{
			Text = name;
		}
	}
}
