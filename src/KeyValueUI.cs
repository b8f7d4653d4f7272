/*
 * VariableInfo only holds lists and maps of strings. KeyValueUI is an input field: Initialize sets
 * its label, text and class name and adds a submit handler. On each submit it passes the class
 * name, label and value to every handler, and deactivating it drops them all.
 */
using System.Collections.Generic;
using dranevel.UI;

public class VariableInfo
{
	public List<string> ClassNames;
	public List<string> FilePaths;
	public List<string> DirectoryPaths;
	public Dictionary<string, Dictionary<string, string>> VariableMaps;
}

public class KeyValueUI : UIInputField
{
	string _className;

	public void Initialize(string className, string label, string text, System.Action<string, string, string> submitEvent)
	{
		_label.text = label;
		Text = text;
		_className = className;
		// Handlers accumulate, so calling Initialize twice before deactivation makes one submit
		// call both of them.
		onSubmitData += submitEvent;
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();
		// Clearing the event means a reused field keeps no handlers from its last Initialize.
		onSubmitData = null;
	}

	private event System.Action<string, string, string> onSubmitData;
	protected override void OnSubmitData(string value)
	{
		if (onSubmitData != null) onSubmitData(_className, _label.text,value);
	}
}
