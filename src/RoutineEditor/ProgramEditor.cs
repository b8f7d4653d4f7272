/*
 * Drives a Unity editing screen for workout programs, exercises and circuits, all held in one
 * RoutineData that is read from and written to an XML file. Start subscribes to static events
 * raised by toggles, list rows, weekday panels and alerts, resolves the file path from
 * PlayerPrefs, and calls Load, which parses the XML and builds the list rows. Each selection
 * callback records a position in RoutineData (_exerciseIndex, _routineIndex, _circuitIndex), and
 * later edit handlers write through that position. _flowState, set by the navigation methods,
 * decides whether shared callbacks act on an exercise, a program's week or a circuit. Many edits
 * end with Save, which writes the whole RoutineData back to the path shown in _filePathField.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.IO;
using dranevel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace RoutineEditor
{
	public class ProgramEditor : MonoBehaviour
	{
		/// <summary>
		/// Which section is open. Back uses it to pick the views to remove, and CategorySelected,
		/// ExerciseConfirmed, Delete and SaveChanges use it to decide what an edit applies to.
		/// </summary>
		private enum UIFlow
		{
			MAIN,
			PROGRAM,
			EXERCISE,
			CIRCUIT
		}

		/// <summary>
		/// Marks "nothing selected" for _exerciseIndex and _routineIndex, which separates creating
		/// a new item from editing a stored one.
		/// </summary>
		private const int INVALID = -1;
		private const int DEFAULT_LENGTH = 1;
		private const int DEFAULT_COST = 0;
		private const int DEFAULT_SETS = 2;
		private const int DEFAULT_REPS = 10;
		private const int DEFAULT_TIME = 30;
		private const string DEFAULT_PROGRAM_NAME = "Progam Name";
		private const string DEFAULT_EXERCISE_NAME = "";
		private const string DEFAULT_EXERCISE_DESCRIPTION = "";
		/// <summary>
		/// Appended to a folder chosen in OpenFolder and combined with Application.dataPath to form
		/// the default path in Start.
		/// </summary>
		private const string FILE_NAME = "Routines.xml";
		/// <summary>
		/// PlayerPrefs key that keeps the last file path between sessions.
		/// </summary>
		private const string FILE_KEY = "Filepath";
		private const Exercise.Category DEFAULT_CATEGORY = Exercise.Category.SPORTS;

		public string _fileName;
		public Toggle _machineToggle;
		public Toggle _weightToggle;
		public Toggle _noneTagToggle;
		public Toggle _easyToggle;
		public Toggle _moderateToggle;
		public Toggle _severeToggle;
		public Toggle _exerciseAbsToggle;
		public Toggle _exerciseBodyWeightToggle;
		public Toggle _exerciseCardioToggle;
		public Toggle _exerciseGymToggle;
		public Toggle _exerciseSportsToggle;
		public Toggle _routineAbsToggle;
		public Toggle _routineBodyWeightToggle;
		public Toggle _routineCardioToggle;
		public Toggle _routineGymToggle;
		public Toggle _routineSportsToggle;
		/// <summary>
		/// The UIInputField fields are set through their Text property; the plain InputField fields
		/// use text.
		/// </summary>
		public UIInputField _exerciseNameField;
		public UIInputField _exerciseDescriptionField;
		public UIInputField _repsField;
		public UIInputField _setsField;
		public UIInputField _lengthField;
		public InputField _routineNameField;
		public InputField _routineDescriptionField;
		public InputField _routineLengthField;
		public InputField _filePathField;
		public InputField _routineProductIdField;
		public InputField _circuitNameField;
		public UIImage _icon;
		public UIButton _newRoutineButton;
		public UIButton _deleteRoutineButton;
		public RectTransform _exerciseCategoryListItem;
		public RectTransform _highlight;
		public RectTransform _circuitExerciseListObj;
		/// <summary>
		/// Also instantiated for circuit rows in InstantiateCircuitElement.
		/// </summary>
		public ListElement _exercisePrefab;
		public ListElement _programPrefab;
		public ExerciseButton _exerciseButtonPrefab;
		public WeekdayExercise _weekdayPrefab;
		public IconElement _iconElementPrefab;
		public CircuitExercise _circuitExercisePrefab;
		
		public UIListView _exerciseView;
		public UIListView _routineView;
		public UIListView _circuitView;
		public UIView _mainView;
		public UIView _summaryView;
		public UIView _weekView;
		public UIView _monthView;
		public UIListView _iconView;
		/// <summary>
		/// Opened before an exercise is added to a day or a circuit; picking a category raises
		/// ExerciseCategoryButton.filterCategory.
		/// </summary>
		public UIAlert _exerciseCategoryAlert;
		/// <summary>
		/// Holds the pooled ExerciseButton rows that FilterExercisesByCategory fills.
		/// </summary>
		public UIAlert _exerciseListView;
		/// <summary>
		/// Indexed by (int)DayOfWeek, so entry 0 is the Sunday panel, since DayOfWeek.Sunday is 0.
		/// </summary>
		public RoutineWeekday[] _weekdays;

		/// <summary>
		/// Position of the edited exercise in _routineData.Exercises, or INVALID while the form
		/// describes an exercise that has not been saved yet.
		/// </summary>
		private int _exerciseIndex = INVALID;
		/// <summary>
		/// True between a Copy and the next Paste; Paste clears it, so each copy can be pasted
		/// once.
		/// </summary>
		private bool _copied = false;
		/// <summary>
		/// The three defaults below come from the reps, sets and time fields. A new exercise is
		/// built from them, and they are also written into the selected exercise.
		/// </summary>
		private int _defaultReps;
		private int _defaultSets;
		private int _defaultLength;
		/// <summary>
		/// Week count of the shown program, taken from the loaded program or the length field and
		/// passed to SetupWeeks.
		/// </summary>
		private int _routineLength;
		/// <summary>
		/// Position of the shown program in _routineData.Routines, or INVALID.
		/// </summary>
		private int _routineIndex = INVALID;
		private int _weekdayExerciseIndex;
		private int _routineCost;
		private int _currentDayExerciseIndex;
		/// <summary>
		/// Position, within the day's values, of the exercise last previewed; SaveChanges and
		/// Delete act on it.
		/// </summary>
		private int _orderedIndex;
		/// <summary>
		/// Position in _routineData.Cycles of the circuit being edited; it starts at 0.
		/// </summary>
		private int _circuitIndex;
		/// <summary>
		/// Position, within the circuit, of the exercise last previewed.
		/// </summary>
		private int _circuitOrderIndex;
		private string _path;
		/// <summary>
		/// GUID of the program whose fields and week are shown. ProgramChosen skips all work when
		/// the same GUID arrives again.
		/// </summary>
		private string _lastRoutineId;
		/// <summary>
		/// Icon picked while creating a new exercise; SaveExercise passes it to the Exercise
		/// constructor.
		/// </summary>
		private string _iconName = string.Empty;
		/// <summary>
		/// GUID of the exercise shown in the form. ExerciseChosen returns early when it matches.
		/// </summary>
		private string _currentExerciseId;
		/// <summary>
		/// Set by ExerciseSelected and read by ExerciseConfirmed to build the weekday row.
		/// </summary>
		private string _pickedExerciseId;
		/// <summary>
		/// Assigned in Start because Application.dataPath is only known at runtime.
		/// </summary>
		private string DEFAULT_FILE_PATH;
		/// <summary>
		/// These three hold the choices for an exercise that is not yet saved; _category also
		/// serves a program when none is selected.
		/// </summary>
		private Exercise.Tag _tag;
		private Exercise.Category _category;
		private Exercise.Difficulty _difficulty;
		/// <summary>
		/// The summary, week or month view currently shown inside the program section. Back removes
		/// it, and the view switches compare against it.
		/// </summary>
		private UIView _currentRoutineView;
		private UIFlow _flowState;
		private DayOfWeek _currentDayOfWeek;
		private DayOfWeek _copiedDay;
		/// <summary>
		/// Used in place of a stored program by the day callbacks whenever _routineIndex is
		/// INVALID.
		/// </summary>
		private Routine _tempRoutine;
		private RoutineData _routineData;
		/// <summary>
		/// Pooled exercise picker rows, grown or shrunk by FilterExercisesByCategory instead of
		/// rebuilt.
		/// </summary>
		private List<ExerciseButton> _exerciseListItems;
		/// <summary>
		/// Rows of the loaded circuit, in the same order as its ExerciseValues; each row's index is
		/// its position here.
		/// </summary>
		private List<CircuitExercise> _circuitExercises;
		/// <summary>
		/// The three row maps below are keyed by GUID or UID so that renames and deletes can find
		/// the row for a data item.
		/// </summary>
		private Dictionary<string, ListElement> _exerciseElements;
		private Dictionary<string, ListElement> _routineElements;
		private Dictionary<string, ListElement> _circuitElements;
		/// <summary>
		/// Filled by LoadIcons and searched by name in GetIcon.
		/// </summary>
		private Sprite[] _iconSprites;

		/// <summary>
		/// Order matters here. The row dictionaries must exist before Load, because Load adds a row
		/// to them for every item. LoadIcons runs after Load because it compares each sprite with
		/// the loaded exercises' icon names.
		/// </summary>
		private void Start()
		{
			// Set up Event Observers
			ExerciseTagToggle.selectedTag += TagSelected;
			ExerciseCategoryToggle.selectedCategory += CategorySelected;
			ExerciseDifficultyToggle.selectedDifficulty += DifficultySelected;
			ExerciseCategoryButton.filterCategory += FilterExercisesByCategory;
			ExerciseAlert.confirmed += ExerciseConfirmed;
			PreviewAlert.confirmed += SaveChanges;
			PreviewAlert.delete += Delete;
			WeekdayExercise.selected += PreviewExercise;
			CircuitExercise.selected += CircuitExerciseSelected;
			CircuitDataAlert.confirmed += CircuitSelectedForWeekday;
			RoutineWeekday.addingCircuit += AddCircuit;
			RoutineWeekday.copy += Copy;
			RoutineWeekday.paste += Paste;
			RoutineWeekday.addingExercise += AddingExerciseOnDay;
			ExerciseButton.selected += ExerciseSelected;
			
			// Set the filepath field
			DEFAULT_FILE_PATH = Path.Combine(Application.dataPath, FILE_NAME);
			// GetString returns the default only when the key is missing; a stored empty string
			// comes back empty, which the check below replaces.
			_path = PlayerPrefs.GetString(FILE_KEY, DEFAULT_FILE_PATH);
			if(_path == string.Empty) {
				_path = DEFAULT_FILE_PATH;
			}
			
			// From here on, loads and saves read the path from this field, not from _path.
			_filePathField.text = _path;
			
			_routineElements = new Dictionary<string, ListElement>();
			_exerciseElements = new Dictionary<string, ListElement>();
			_circuitElements = new Dictionary<string, ListElement>();
			_exerciseListItems = new List<ExerciseButton>();
			_circuitExercises = new List<CircuitExercise>();
			
			// Static highlight shared by every IconElement, set before LoadIcons creates them.
			IconElement._highlight = _highlight;
			
			// Load the file
			Load();

			// UniFileBrowser close window
			UniFileBrowser.use.SendWindowCloseMessage(WindowClosed);
			
			LoadIcons();
		}

		/// <summary>
		/// Removes each handler that Start added. The events are static, so they would otherwise
		/// keep calling into this destroyed editor.
		/// </summary>
		private void OnDestroy()
		{
			ExerciseTagToggle.selectedTag -= TagSelected;
			ExerciseCategoryToggle.selectedCategory -= CategorySelected;
			ExerciseDifficultyToggle.selectedDifficulty -= DifficultySelected;
			CircuitExercise.selected -= CircuitExerciseSelected;
			ExerciseCategoryButton.filterCategory -= FilterExercisesByCategory;
			ExerciseAlert.confirmed -= ExerciseConfirmed;
			CircuitDataAlert.confirmed -= CircuitSelectedForWeekday;
			RoutineWeekday.addingCircuit -= AddCircuit;
			RoutineWeekday.addingExercise -= AddingExerciseOnDay;
			RoutineWeekday.copy -= Copy;
			RoutineWeekday.paste -= Paste;
			ExerciseButton.selected -= ExerciseSelected;
			PreviewAlert.confirmed -= SaveChanges;
			PreviewAlert.delete -= Delete;
			WeekdayExercise.selected -= PreviewExercise;
		}
		
	    private void OnApplicationQuit()
	    {
			// Stores whatever the path field holds at quit, including text typed but never
			// confirmed.
			PlayerPrefs.SetString(FILE_KEY, _filePathField.text);
			PlayerPrefs.Save();
	    }

		#region UI Flow
		public void ManageExercises()
		{
			UIViewController.RemoveUIView(_mainView);
			UIViewController.PresentUIView(_exerciseView);
			_flowState = UIFlow.EXERCISE;

			// The toggles and the pending tag, category and difficulty are reset to NONE, GYM and
			// MODERATE only when no exercise is selected; a selected exercise keeps its form.
			if(_exerciseIndex == INVALID) {
				_noneTagToggle.isOn = true;
				_exerciseGymToggle.isOn = true;
				_moderateToggle.isOn = true;
				_tag = Exercise.Tag.NONE;
				_category = Exercise.Category.GYM;
				_difficulty = Exercise.Difficulty.MODERATE;
			}
		}
		
		/// <summary>
		/// Both the program list and the summary view are presented, and _currentRoutineView
		/// records the summary so Back and the view switches know which inner view to remove.
		/// </summary>
		public void ManagePrograms()
		{
			UIViewController.RemoveUIView(_mainView);
			UIViewController.PresentUIView(_routineView);
			UIViewController.PresentUIView(_summaryView);
			_currentRoutineView = _summaryView;
			_flowState = UIFlow.PROGRAM;

			if(_routineIndex == INVALID) {
				_routineGymToggle.isOn = true;
				_category = Exercise.Category.GYM;
			}
		}

		public void GoToCircuits()
		{
			UIViewController.RemoveUIView(_mainView);
			UIViewController.PresentUIView(_circuitView);
			_flowState = UIFlow.CIRCUIT;
		}

		/// <summary>
		/// Both CIRCUIT and MAIN fall to the last branch, which removes _circuitView.
		/// </summary>
		public void Back()
		{
			if(_flowState == UIFlow.EXERCISE) 
			{
				UIViewController.RemoveUIView(_exerciseView);
			} 
			else if(_flowState == UIFlow.PROGRAM)
			{
				UIViewController.RemoveUIView(_routineView);
				UIViewController.RemoveUIView(_currentRoutineView);
			} 
			else
			{
				UIViewController.RemoveUIView(_circuitView);
			}

			UIViewController.PresentUIView(_mainView);
			_flowState = UIFlow.MAIN;
		}

		/// <summary>
		/// Only stores the path; the data is read again only through ReloadFile, which uses the
		/// field.
		/// </summary>
		public void FilePathChanged(string path)
		{
			PlayerPrefs.SetString(FILE_KEY, path);
			PlayerPrefs.Save();
		}
		#endregion
		
		#region Exercise Editing
		public void NewExercise()
		{
			// With _exerciseIndex already INVALID, the two Edited calls below change no stored
			// exercise and do not save.
			_exerciseIndex = INVALID;
			// Clearing the id lets ExerciseChosen refill the form even for the exercise that was
			// shown before.
			_currentExerciseId = string.Empty;
			_exerciseNameField.Text = string.Empty;
			ExerciseNameEdited(string.Empty);
			_exerciseDescriptionField.Text = string.Empty;
			ExerciseDescriptionEdited(string.Empty);
		}

		/// <summary>
		/// Each keystroke writes into the selected exercise and saves the whole file. The list row
		/// label is only refreshed by SaveExercise.
		/// </summary>
		public void ExerciseNameEdited(string name)
		{
			if(_exerciseIndex != INVALID) {
				_routineData.Exercises[_exerciseIndex].Name = name;
				Save();
			}
		}

		public void ExerciseDescriptionEdited(string description)
		{
			if(_exerciseIndex != INVALID) {
				_routineData.Exercises[_exerciseIndex].Description = description;
				Save();
			}
		}

		public void DefaultRepsEdited(string reps)
		{
			// TryParse writes 0 on failure, so the fallback sets the default again. For example,
			// "abc" or "" gives 10, while "-3" parses and is kept.
			if(reps == string.Empty || reps == null || !int.TryParse(reps, out _defaultReps)) {
				_defaultReps = DEFAULT_REPS;
			}

			if(_exerciseIndex != INVALID) {
				_routineData.Exercises[_exerciseIndex].Reps = _defaultReps;
				Save();
			}
		}

		public void DefaultSetsEdited(string sets)
		{
			// Same scheme as the reps field: unparseable or empty text gives DEFAULT_SETS, which
			// is 2.
			if(sets == string.Empty || sets == null || !int.TryParse(sets, out _defaultSets)) {
				_defaultSets = DEFAULT_SETS;
			}

			if(_exerciseIndex != INVALID) {
				_routineData.Exercises[_exerciseIndex].Sets = _defaultSets;
				Save();
			}
		}

		public void DefaultTimeEdited(string length)
		{
			// Unparseable or empty text gives DEFAULT_TIME, which is 30.
			if(length == string.Empty || length == null || !int.TryParse(length, out _defaultLength)) {
				_defaultLength = DEFAULT_TIME;
			}

			if(_exerciseIndex != INVALID) {
				_routineData.Exercises[_exerciseIndex].Length = _defaultLength;
				Save();
			}
		}
		
		/// <summary>
		/// In create mode the exercise gets a new GUID and the form values. The new exercise is
		/// taken to be last in Exercises, so _exerciseIndex points at it from here on, and later
		/// edits go to it.
		/// </summary>
		public void SaveExercise()
		{
			if(_exerciseIndex == INVALID) {
				var id = Guid.NewGuid().ToString();
				var newExercise = new Exercise(_exerciseNameField.Text, _iconName, _exerciseDescriptionField.Text, id, 
				                                _difficulty, _category, _tag, _defaultSets, _defaultReps, _defaultLength);
				_routineData.AddExercise(newExercise);
				_exerciseIndex = _routineData.Exercises.Count - 1;
				CreateExerciseListElement(newExercise);
				_currentExerciseId = id;
			} else {
				// Edit Existing Values
				_routineData.Exercises[_exerciseIndex].Name = _exerciseNameField.Text;
				_routineData.Exercises[_exerciseIndex].Description = _exerciseDescriptionField.Text;
				// Relabels the existing list row with the new name; the GUID key stays the same.
				_exerciseElements[_routineData.Exercises[_exerciseIndex].GUID].Initialize(_exerciseNameField.Text, _routineData.Exercises[_exerciseIndex].GUID);
			}

			Save();
		}
		
		/// <summary>
		/// After removal the index is clamped to the last remaining exercise. With 3 exercises,
		/// deleting index 2 leaves 2, so the index becomes 1. Deleting the only one gives -1, and
		/// the form is cleared through NewExercise.
		/// </summary>
		public void DeleteExercise()
		{
			if(_exerciseIndex == INVALID) {
				return;
			}
			
			var id = _routineData.Exercises[_exerciseIndex].GUID;
			_exerciseElements[id].selected -= ProgramChosen;
			_exerciseView.RemoveElement(_exerciseElements[id]);
			_exerciseElements.Remove(id);
			_routineData.RemoveExercise(id);
			
			if(_exerciseIndex >= _routineData.Exercises.Count) {
				_exerciseIndex = _routineData.Exercises.Count - 1;
			}
			
			if(_exerciseIndex < 0) {
				NewExercise();
			} else {
				// _currentExerciseId still holds the deleted GUID, so ExerciseChosen does not
				// return early and refills the form from the exercise now at this position.
				ExerciseChosen(_routineData.Exercises[_exerciseIndex].GUID);
				Save();
			}
		}

		/// <summary>
		/// LoseFocus here is paired with GainFocus in CloseIconSelector.
		/// </summary>
		public void OpenIconSelector()
		{
			UIViewController.LoseFocus();
			UIViewController.PresentUIView(_iconView);
		}

		public void CloseIconSelector()
		{
			UIViewController.RemoveUIView(_iconView);
			UIViewController.GainFocus();

			// With no icon element selected, the current sprite and its name are kept.
			if(IconElement._selectedElement) {
				_icon.CurrentSprite = IconElement._selectedElement._button.image.sprite;
			}

			// A new exercise keeps the name in _iconName until SaveExercise; a stored exercise
			// gets it written and saved at once.
			if(_exerciseIndex == INVALID) {
				_iconName = _icon.CurrentSprite.name;
			} else {
				_routineData.Exercises[_exerciseIndex].IconName = _icon.CurrentSprite.name;
				Save();
			}
		}
		#endregion

		#region Program Editing
		/// <summary>
		/// Unlike exercise name edits, the program row label is updated on every change.
		/// </summary>
		public void RoutineNameEdited(string name)
		{
			if(_routineIndex != INVALID) {
				_routineData.Routines[_routineIndex].Name = name;
				_routineElements[_routineData.Routines[_routineIndex].GUID].Initialize(name, _routineData.Routines[_routineIndex].GUID);
				Save();
			}
		}

		public void RoutineDescriptionEdited(string description)
		{
			if(_routineIndex != INVALID) {
				_routineData.Routines[_routineIndex].Description = description;
				Save();
			}
		}

		public void RoutineLengthChanged(string length)
		{
			// Unparseable or empty text falls back to 1 week. For example, "4" rebuilds the
			// program with SetupWeeks(4), and "x" with SetupWeeks(1).
			if(length == string.Empty || length == null || !int.TryParse(length, out _routineLength)) {
				_routineLength = DEFAULT_LENGTH;
			}

			if(_routineIndex != INVALID) {
				_routineData.Routines[_routineIndex].SetupWeeks(_routineLength);
				Save();
			}
		}

		public void RoutineProductIdEdited(string id)
		{
			if(_routineIndex != INVALID) {
				_routineData.Routines[_routineIndex].ProductId = id;
				Save();
			}
		}

		/// <summary>
		/// The early return avoids removing and presenting the same view again. Returning to the
		/// summary re-enables the program list and the new and delete buttons that WeekView
		/// disables, so programs can't be switched or deleted while a week is being edited.
		/// </summary>
		public void SummaryView()
		{
			if(_currentRoutineView == _summaryView) {
				return;
			}
			
			UIViewController.RemoveUIView(_currentRoutineView);
			UIViewController.PresentUIView(_summaryView);
			_routineView.SetListItemStates(true);
			_currentRoutineView = _summaryView;
			_newRoutineButton.Activate();
			_deleteRoutineButton.Activate();
		}
		
		public void WeekView()
		{
			if(_currentRoutineView == _weekView) {
				return;
			}

			UIViewController.RemoveUIView(_currentRoutineView);
			UIViewController.PresentUIView(_weekView);
			_routineView.SetListItemStates(false);
			_currentRoutineView = _weekView;
			_newRoutineButton.Deactivate();
			_deleteRoutineButton.Deactivate();
		}
		
		/// <summary>
		/// The selected program's weeks are rebuilt from _routineLength before the month view is
		/// shown. Unlike the other two switches, this one leaves the list and the button states as
		/// they were.
		/// </summary>
		public void MonthView()
		{
			if(_currentRoutineView == _monthView) {
				return;
			}

			if(_routineIndex != INVALID) {
				_routineData.Routines[_routineIndex].SetupWeeks(_routineLength);
			}
			
			UIViewController.RemoveUIView(_currentRoutineView);
			UIViewController.PresentUIView(_monthView);
			_currentRoutineView = _monthView;
		}

		/// <summary>
		/// The name is numbered by the count before adding: with 2 programs the new one ends in 3.
		/// The GUID is set before the row is created because the row and its dictionary entry are
		/// keyed by it.
		/// </summary>
		public void NewRoutine()
		{
			var newRoutine = new Routine("Progam Name " + (_routineData.Routines.Count + 1));
			newRoutine.Category = Exercise.Category.GYM;
			newRoutine.GUID = Guid.NewGuid().ToString();
			newRoutine.Description = string.Empty;
			newRoutine.ProductId = string.Empty;
			_routineLength = DEFAULT_LENGTH;
			_routineData.AddRoutine(newRoutine);
			
			CreateRoutineListElement(newRoutine);
			// ProgramChosen fills the fields and rebuilds the week from the new program; the line
			// after sets _routineIndex to its last position.
			ProgramChosen(newRoutine.GUID);
			_routineIndex = _routineData.Routines.Count - 1;
		}
		
		public void SaveRoutine()
		{
			if(_routineIndex != INVALID) {
				_routineData.Routines[_routineIndex].SetupWeeks(_routineLength);
			}
			
			Save();
		}
		
		public void DeleteRoutine()
		{
			if(_routineIndex == INVALID) {
				return;
			}
			
			var id = _routineData.Routines[_routineIndex].GUID;
			// Unsubscribing before removal keeps the removed row from calling ProgramChosen again.
			_routineElements[id].selected -= ProgramChosen;
			_routineView.RemoveElement(_routineElements[id]);
			_routineElements.Remove(id);
			_routineData.Routines.RemoveAt(_routineIndex);
			// _lastRoutineId still holds the deleted GUID, so the ProgramChosen call below always
			// reloads.
			_routineIndex = INVALID;

			// Another program is shown (a new one when none is left), so the week never edits a deleted one.
			if(_routineData.Routines.Count > 0) {
				ProgramChosen(_routineData.Routines[0].GUID);
			} else {
				NewRoutine();
			}
			Save();
		}

		public void CloseExerciseCategories()
		{
		}
		#endregion
		
		#region Circuit Editing
		/// <summary>
		/// Expects _circuitIndex to point at an existing cycle; the rename goes both to the data
		/// and to its list row.
		/// </summary>
		public void CircuitNameChanged(string name)
		{
			_routineData.Cycles[_circuitIndex].Name = name;
			_circuitElements[_routineData.Cycles[_circuitIndex].UID].SetName(name);
			Save();
		}
		
		public void SaveCircuit()
		{
			Save();
		}
		
		/// <summary>
		/// After removal the index is clamped. Deleting index 2 of 3 leaves 2 cycles, so index 1 is
		/// loaded. Deleting index 1 of 3 keeps index 1, which now holds the former third cycle.
		/// With none left, the editor is cleared.
		/// </summary>
		public void DeleteCircuit()
		{
			var cycle = _routineData.Cycles[_circuitIndex];

			Destroy(_circuitElements[cycle.UID].gameObject);
			_circuitElements.Remove(cycle.UID);
			_routineData.Cycles.RemoveAt(_circuitIndex);
			
			if(_routineData.Cycles.Count > 0) {
				if(_circuitIndex >= _routineData.Cycles.Count) {
					_circuitIndex--;
				}
				
				LoadCircuit(_routineData.Cycles[_circuitIndex]);
			} else {
				ClearCircuit();
			}
		}
		
		public void NewCircuit()
		{
			var newCycle = new Cycle();
			// Numbered by the count before adding, so with 2 circuits the new one is "Circuit 2".
			newCycle.Name = "Circuit " + _routineData.Cycles.Count;
			_routineData.Cycles.Add(newCycle);
			InstantiateCircuitElement(newCycle);
			LoadCircuit(newCycle);
			_circuitIndex = _routineData.Cycles.Count - 1;
		}

		public void AddCircuitExercise()
		{
			_exerciseCategoryAlert.Open();
		}

		private void ClearCircuit()
		{
			_circuitNameField.text = string.Empty;

			// Rows are taken from the front until the list is empty, each removed from the view
			// and destroyed.
			while(_circuitExercises.Count > 0) {
				_circuitView.RemoveUIElement(_circuitExercises[0]);
				Destroy(_circuitExercises[0].gameObject);
				_circuitExercises.RemoveAt(0);
			}
		}
		
		/// <summary>
		/// Rebuilding every row keeps row i matched to ExerciseValues[i], which
		/// CircuitExerciseSelected relies on.
		/// </summary>
		private void LoadCircuit(Cycle circuit)
		{
			ClearCircuit();
			_circuitNameField.text = circuit.Name;
	
			for(var i = 0; i < circuit.ExerciseValues.Count; i++) {
				InstantiateCircuitExercise(circuit.ExerciseValues[i]);
			}
		}

		private void InstantiateCircuitExercise(ExerciseValue value)
		{
			var circuitExercise = Instantiate(_circuitExercisePrefab, Vector3.zero, Quaternion.identity) as CircuitExercise;
			circuitExercise.transform.SetParent(_circuitExerciseListObj, false);
			_circuitExercises.Add(circuitExercise);
			var name = _routineData.GetExercise(value.ExerciseId).Name;
			// The index given is the row's position in _circuitExercises; CircuitExercise.selected
			// reports it back to CircuitExerciseSelected.
			circuitExercise.Initialize(_circuitExercises.Count - 1, name);
			_circuitView.AddUIElement(circuitExercise, true);
		}

		/// <summary>
		/// The row is keyed by the cycle's UID, and selecting it routes to CircuitSelected.
		/// </summary>
		private void InstantiateCircuitElement(Cycle circuit)
		{
			var circuitElement = Instantiate(_exercisePrefab, Vector3.zero, Quaternion.identity) as ListElement;
			circuitElement.Initialize(circuit.Name, circuit.UID);
			circuitElement.selected += CircuitSelected;
			_circuitView.AddElement(circuitElement);
			_circuitElements.Add(circuit.UID, circuitElement);
		}
		#endregion

		#region File Functionality
		/// <summary>
		/// The browser opens in the folder of the current path, and the chosen path arrives in the
		/// OpenFile(string) overload. Closing the window calls WindowClosed, registered in Start,
		/// which gives focus back.
		/// </summary>
		public void OpenFile()
		{
			UniFileBrowser.use.allowMultiSelect = false;
			UniFileBrowser.use.SetPath(GetLocalDirectory());
			UniFileBrowser.use.OpenFileWindow(OpenFile);
			UIViewController.LoseFocus();
		}

		/// <summary>
		/// Rows and dictionaries are cleared before Load, because Load adds every item again with
		/// Dictionary.Add, which throws on a key that is already present.
		/// </summary>
		public void ReloadFile()
		{
			_exerciseView.ClearElements();
			_exerciseElements.Clear();
			_routineView.ClearElements();
			_routineElements.Clear();
			_circuitView.ClearElements();
			_circuitElements.Clear();
			// The first program is shown again and the exercise form emptied, so neither keeps a
			// position in the data read before.
			_lastRoutineId = null;
			NewExercise();
			Load();
		}

		/// <summary>
		/// Keeps everything up to and including the last separator; for example,
		/// "/a/b/Routines.xml" gives "/a/b/". The field must contain at least one separator
		/// character.
		/// </summary>
		private string GetLocalDirectory()
		{
			var directory = string.Empty;
			var index = _filePathField.text.LastIndexOf(Path.DirectorySeparatorChar);
			directory = _filePathField.text.Substring(0, index);
			directory += Path.DirectorySeparatorChar;
			return directory;
		}

		/// <summary>
		/// Only the path field and PlayerPrefs change; the file is read when ReloadFile runs.
		/// </summary>
		private void OpenFile(string path)
		{
			_filePathField.text = path;
				
			PlayerPrefs.SetString(FILE_KEY, path);
			PlayerPrefs.Save();
		}
		
		public void SetNewPath()
		{
			UniFileBrowser.use.SetPath(GetLocalDirectory());
			UniFileBrowser.use.OpenFolderWindow(false, OpenFolder);
			UIViewController.LoseFocus();
		}
		
		private void OpenFolder(string path)
		{
			_filePathField.text = path;
			// The file name is appended directly to the folder path.
			_filePathField.text += FILE_NAME;
				
			// The combined folder and file name is stored as the path to use next time.
			PlayerPrefs.SetString(FILE_KEY, _filePathField.text);
			PlayerPrefs.Save();
		}

		private void WindowClosed()
		{
			UIViewController.GainFocus();
		}
		#endregion

		#region Data Loading/Saving
		/// <summary>
		/// Reads the file at _filePathField, or the bundled "Routines" TextAsset while that file does
		/// not exist.
		/// ReadToNextSibling only moves forward, so the child elements must appear in exactly the
		/// order read here. An element that is out of order is not found.
		/// </summary>
		private void LoadPresetRoutines()
		{
			// The bundled asset is loaded even when the file exists, but it is only read as a
			// fallback.
			var xml = Resources.Load<TextAsset>("Routines");
			var reader = new StringReader(File.Exists(_filePathField.text) ? File.ReadAllText(_filePathField.text) : xml.text);
			
			using(var xmlReader = XmlReader.Create(reader)) {
				// Positions the outer reader on the Routines element; the subtree reader ends at
				// that element's close, which bounds the loop below.
				xmlReader.ReadToDescendant("Routines");
				var routinesReader = xmlReader.ReadSubtree();
				
				while (routinesReader.ReadToFollowing("Routine")) {
					// The name attribute is read, then MoveToElement returns to the element so
					// that ReadToDescendant searches its children.
					routinesReader.MoveToAttribute("name");
					var newRoutine = new Routine(routinesReader.Value);
					routinesReader.MoveToElement();

					routinesReader.ReadToDescendant("Purchaseable");
					var purchaseable = false;
					// Anything bool.TryParse does not accept, such as "yes", leaves purchaseable
					// false.
					bool.TryParse(routinesReader.ReadString(), out purchaseable);
					newRoutine.Purchaseable = purchaseable;
					routinesReader.ReadToNextSibling("Description");
					newRoutine.Description = routinesReader.ReadString();
					routinesReader.ReadToNextSibling("GUID");
					newRoutine.GUID = routinesReader.ReadString();
					routinesReader.ReadToNextSibling("ProductId");
					newRoutine.ProductId = routinesReader.ReadString();

					routinesReader.ReadToNextSibling("Length");
					// int.Parse throws FormatException for a missing or non-numeric Length, which
					// ends the load.
					newRoutine.Length = int.Parse(routinesReader.ReadString());

					routinesReader.ReadToNextSibling("Category");
					newRoutine.Category = EnumUtility.ParseEnum<Exercise.Category>(routinesReader.ReadString());

					// Days are filled in document order: the i-th RoutineWeekDay element goes into
					// Week.Days[i].
					routinesReader.ReadToNextSibling("Week");
					var weekReader = routinesReader.ReadSubtree();
					var i = 0;

					while(weekReader.ReadToFollowing("RoutineWeekDay")) {
						// Each day's Circuits element must come first; its ExerciseValues are then
						// found as the next sibling.
						weekReader.ReadToDescendant("Circuits");
						var cyclesReader = weekReader.ReadSubtree();
						
						while(cyclesReader.ReadToFollowing("Circuit")) {
							var newCycle = new Circuit();
							cyclesReader.ReadToDescendant("CycleId");
							newCycle.CycleId = cyclesReader.ReadString();
							cyclesReader.ReadToNextSibling("Repetitions");
							// TryParse writes straight into the Circuit's fields, so text that
							// fails to parse leaves 0.
							int.TryParse(cyclesReader.ReadString(), out newCycle.Repetitions);
							cyclesReader.ReadToNextSibling("RestPeriod");
							int.TryParse(cyclesReader.ReadString(), out newCycle.RestPeriod);
							newRoutine.Week.Days[i].Circuits.Add(newCycle);
						}

						// Close the Circuit Subtree
						cyclesReader.Close();
						// ReadExerciseValues moves from the closed Circuits element to its
						// ExerciseValues sibling.
						newRoutine.Week.Days[i].ExerciseValues = ReadExerciseValues(ref weekReader);
						// Go to the next day of the Week
						i++;
					}
					
					// Close the Week Subtree
					weekReader.Close();
					// Runs only after every day of the week is filled.
					newRoutine.CalculateDaysPerWeek();
					_routineData.Routines.Add(newRoutine);
				}

				// Read in circuits
				if(xmlReader.ReadToNextSibling("Cycles")) {
					routinesReader = xmlReader.ReadSubtree();

					while(routinesReader.ReadToFollowing("Circuit")) {
						var newCycle = new Cycle();
						routinesReader.MoveToAttribute("name");
						newCycle.Name = routinesReader.Value;
						routinesReader.MoveToElement();

						routinesReader.ReadToDescendant("UID");
						newCycle.UID = routinesReader.ReadString();

						// ExerciseValues is read as the next sibling after UID.
						newCycle.ExerciseValues = ReadExerciseValues(ref routinesReader);

						_routineData.Cycles.Add(newCycle);
					}

					// Close the Cycles Subtree
					routinesReader.Close();
				}

				// Read in exercisees
				if(xmlReader.ReadToNextSibling("Exercises")) {
					routinesReader = xmlReader.ReadSubtree();

					while(routinesReader.ReadToFollowing("Exercise")) {
						_routineData.AddExercise(ReadBaseExercise(ref routinesReader));
					}

					// Close the Exercises Subtree
					routinesReader.Close();
				}
			}
		}
		
		/// <summary>
		/// Reads the fields in a fixed order. Numeric fields stay 0 when they fail to parse, and
		/// empty enum texts become EASY, SPORTS and NONE. For example, an empty Toughness gives
		/// Difficulty.EASY.
		/// </summary>
		private Exercise ReadBaseExercise(ref XmlReader reader)
		{
			var exercise = new Exercise();

			reader.ReadToDescendant("GUID");
			exercise.GUID = reader.ReadString();
			
			reader.ReadToNextSibling("Name");
			exercise.Name = reader.ReadString();
			
			reader.ReadToNextSibling("IconName");
			exercise.IconName = reader.ReadString();

			reader.ReadToNextSibling("Description");
			exercise.Description = reader.ReadString();

			reader.ReadToNextSibling("Sets");
			var number = 0;
			int.TryParse(reader.ReadString(), out number);
			exercise.Sets = number;
			
			reader.ReadToNextSibling("Reps");
			number = 0;
			int.TryParse(reader.ReadString(), out number);
			exercise.Reps = number;

			reader.ReadToNextSibling("Length");
			number = 0;
			int.TryParse(reader.ReadString(), out number);
			exercise.Length = number;

			reader.ReadToNextSibling("Toughness");
			var enumName = reader.ReadString();
			
			if(enumName == string.Empty) {
				enumName = Exercise.Difficulty.EASY.ToString();
			}
			
			exercise.Toughness = EnumUtility.ParseEnum<Exercise.Difficulty>(enumName);
			
			reader.ReadToNextSibling("ExerciseCategory");
			enumName = reader.ReadString();
			
			if(enumName == string.Empty) {
				enumName = Exercise.Category.SPORTS.ToString();
			}
			
			exercise.ExerciseCategory = EnumUtility.ParseEnum<Exercise.Category>(enumName);

			reader.ReadToNextSibling("ExerciseTag");
			enumName = reader.ReadString();
			
			if(enumName == string.Empty) {
				enumName = Exercise.Tag.NONE.ToString();
			}
			
			exercise.ExerciseTag = EnumUtility.ParseEnum<Exercise.Tag>(enumName);

			return exercise;
		}

		/// <summary>
		/// Unlike the TryParse in ReadBaseExercise, Convert.ToInt32 throws FormatException on empty
		/// or non-numeric text, so every numeric field here must hold a number.
		/// </summary>
		private List<ExerciseValue> ReadExerciseValues(ref XmlReader currentReader)
		{
			var returnList = new List<ExerciseValue>();
			currentReader.ReadToNextSibling("ExerciseValues");
			var valuesReader = currentReader.ReadSubtree();

			while(valuesReader.ReadToFollowing("ExerciseValue")) {
				var newValue = new ExerciseValue();
				valuesReader.ReadToDescendant("ExerciseId");
				newValue.ExerciseId = valuesReader.ReadString();

				valuesReader.ReadToNextSibling("Sets");
				newValue.Sets = Convert.ToInt32(valuesReader.ReadString());

				// A stored Sets of 0 is raised to 1; for example "0" gives 1, and "3" stays 3.
				if(newValue.Sets == 0) {
					newValue.Sets = 1;
				}

				valuesReader.ReadToNextSibling("Reps");
				newValue.Reps = Convert.ToInt32(valuesReader.ReadString());

				valuesReader.ReadToNextSibling("Length");
				newValue.Length = Convert.ToInt32(valuesReader.ReadString());

				valuesReader.ReadToNextSibling("Weight");
				newValue.Weight = Convert.ToInt32(valuesReader.ReadString());

				valuesReader.ReadToNextSibling("RestPeriod");
				newValue.RestPeriod = Convert.ToInt32(valuesReader.ReadString());

				valuesReader.ReadToNextSibling("Type");
				newValue.Type = EnumUtility.ParseEnum<Exercise.PerformanceType>(valuesReader.ReadString());

				returnList.Add(newValue);
			}

			// Closing the subtree reader leaves the caller's reader on the end of the
			// ExerciseValues element, so its next read continues after it.
			valuesReader.Close();
			return returnList;
		}

        /// <summary>
        /// Builds a fresh RoutineData each time, so a reload drops all unsaved state. Program rows
        /// follow file order, while circuit and exercise rows are shown sorted by name.
        /// </summary>
        private void Load()
        {
            _routineData = new RoutineData();
            LoadPresetRoutines();

            for (var i = 0; i < _routineData.Routines.Count; i++)
            {
                CreateRoutineListElement(_routineData.Routines[i]);
            }

            // The stored Cycles list itself is replaced by the sorted one, so _circuitIndex
            // positions refer to name order.
            _routineData.Cycles = _routineData.Cycles.OrderBy(x => x.Name).ToList();

            for (var i = 0; i < _routineData.Cycles.Count; i++)
            {
                InstantiateCircuitElement(_routineData.Cycles[i]);
            }

			
			var exercisesByName = _routineData.Exercises;

			// OrderBy with ToList builds a new list for display only; _routineData.Exercises keeps
			// file order, which _exerciseIndex refers to.
			exercisesByName = exercisesByName.OrderBy(o => o.Name).ToList();

			for (var i = 0; i < exercisesByName.Count; i++) {
				CreateExerciseListElement(exercisesByName[i]);
			}

			// Makes sure a program is always selected. With no programs loaded, one is created.
			if (_routineData.Routines.Count > 0)
            {
                ProgramChosen(_routineData.Routines[0].GUID);
			} else {
				NewRoutine();
			}
        }

		/// <summary>
		/// Writes the whole data set to the path currently in the field, on every call.
		/// </summary>
		public void Save()
		{
			_routineData.Save(_filePathField.text);
		}

		#endregion

		#region Icon View
		/// <summary>
		/// For each sprite under Resources/ExerciseIcons, logs the names that no loaded exercise
		/// uses, then adds a selectable icon element to the icon view.
		/// </summary>
		private void LoadIcons()
		{
			_iconSprites = Resources.LoadAll<Sprite>("ExerciseIcons/");
			var found = false;
			
			for(var i = 0; i < _iconSprites.Length; i++) {
				found = false;

				for(var x = 0; x < _routineData.Exercises.Count; x++) {
					if(_routineData.Exercises[x].IconName == _iconSprites[i].name) {
						found = true;
					}
				}
				
				if(!found) {
					Debug.Log(_iconSprites[i].name);
				}
				
				var icon = Instantiate(_iconElementPrefab, Vector3.zero, Quaternion.identity) as IconElement;
				icon._button.image.sprite = _iconSprites[i];
				_iconView.AddElement(icon);
			}
		}

		/// <summary>
		/// Linear search by sprite name; it returns null when nothing matches, and ExerciseChosen
		/// assigns that result to the icon as it is.
		/// </summary>
		private Sprite GetIcon(string name)
		{
			for(var i = 0; i < _iconSprites.Length; i++) {
				if(_iconSprites[i].name == name) {
					return _iconSprites[i];
				}
			}

			return null;
		}
		#endregion

		#region UI Element Manipulation
		/// <summary>
		/// Dictionary.Add throws on a duplicate GUID, so two programs sharing one GUID in the file
		/// stop the row building.
		/// </summary>
		private void CreateRoutineListElement(Routine routine)
		{
			var routineElement = Instantiate(_programPrefab, Vector3.zero, Quaternion.identity) as ListElement;
			routineElement.Initialize(routine.Name, routine.GUID);
			_routineView.AddElement(routineElement);
			_routineElements.Add(routine.GUID, routineElement);
			routineElement.selected += ProgramChosen;
		}
		
		/// <summary>
		/// Looks the exercise up by GUID; when it is not found, the row is still added, just not
		/// initialised.
		/// </summary>
		private void CreateExerciseListElement(string guid)
		{
			var exerciseElement = Instantiate(_exercisePrefab, Vector3.zero, Quaternion.identity) as ListElement;
			var index = _routineData.GetExerciseIndex(guid);

			if(index != INVALID) {
				exerciseElement.Initialize(_routineData.Exercises[index].Name, guid);
			}

			_exerciseView.AddElement(exerciseElement);
			_exerciseElements.Add(guid, exerciseElement);
			exerciseElement.selected += ExerciseChosen;
		}

		private void CreateExerciseListElement(Exercise exercise)
		{
			var exerciseElement = Instantiate(_exercisePrefab, Vector3.zero, Quaternion.identity) as ListElement;
			exerciseElement.Initialize(exercise.Name, exercise.GUID);
			_exerciseView.AddElement(exerciseElement);
			_exerciseElements.Add(exercise.GUID, exerciseElement);
			exerciseElement.selected += ExerciseChosen;
		}

		/// <summary>
		/// The row is added to the day's panel before Initialize, so GetLastIndex gives its
		/// position. An unknown id leaves the row in place but uninitialised.
		/// </summary>
		private void CreateWeekdayExercise(string id, DayOfWeek dayOfWeek)
		{
			var weekEx = Instantiate(_weekdayPrefab, Vector3.zero, Quaternion.identity) as WeekdayExercise;
			_weekdays[(int)dayOfWeek].AddExercise(weekEx);

			var exercise = _routineData.GetExercise(id);
			
			if(exercise != null)
			{
				weekEx.Initialize(exercise, _weekdays[(int)dayOfWeek].GetLastIndex(), dayOfWeek);
			}
		}
		
		/// <summary>
		/// Clears and rebuilds every panel from the selected program's Week[i]. It needs a valid
		/// _routineIndex, and it leaves _currentDayOfWeek on the last day processed.
		/// </summary>
		private void CreateWeekElements()
		{
			for(var i = 0; i < _weekdays.Length; i++) {
				_weekdays[i].ClearAllExercises();
				_currentDayOfWeek = (DayOfWeek)i;
				var today = _routineData.Routines[_routineIndex].Week[i];
				
				for(var x = 0; x < today.ExerciseValues.Count; x++) {
					CreateWeekdayExercise(today.ExerciseValues[x].ExerciseId, _currentDayOfWeek);
				}
			}
		}
		#endregion
		
		#region Alert Handling
		/// <summary>
		/// Nothing opens when the value's exercise id does not match a stored exercise.
		/// </summary>
		private void OpenPreviewAlert(ExerciseValue value)
		{
			var exercise = _routineData.GetExercise(value.ExerciseId);
			
			if(exercise != null) {
				PreviewAlert.Instance.Open(exercise.Name, value);
			}
		}
		#endregion

		#region Object Selection Callbacks
		/// <summary>
		/// An unknown id leaves both the index and the editor unchanged.
		/// </summary>
		private void CircuitSelected(string id)
		{
			var circuit = _routineData.GetCircuit(id);
			
			if(circuit == null) {
				return;
			}

			_circuitIndex = _routineData.GetCircuitIndex(id);
			LoadCircuit(circuit);
		}

		/// <summary>
		/// Fills the form and the tag, category and difficulty toggles from the chosen exercise.
		/// _exerciseIndex is updated before the lookup check.
		/// </summary>
		private void ExerciseChosen(string id)
		{
			if(_currentExerciseId == id) {
				return;
			}

			_exerciseIndex = _routineData.GetExerciseIndex(id);

			var exercise = _routineData.GetExercise(id);
			
			if(exercise == null) {
				return;
			}
			
			_currentExerciseId = id;
			_exerciseNameField.Text = exercise.Name;
			_exerciseDescriptionField.Text = exercise.Description;
			_icon.CurrentSprite = GetIcon(exercise.IconName);
			_repsField.Text = exercise.Reps.ToString();
			_setsField.Text = exercise.Sets.ToString();
			_lengthField.Text = exercise.Length.ToString();
			
			switch(exercise.ExerciseTag) {
			case Exercise.Tag.NONE:
				_noneTagToggle.isOn = true;
				break;
			case Exercise.Tag.FREE_WEIGHT:
				_weightToggle.isOn = true;
				break;
			case Exercise.Tag.MACHINE:
				_machineToggle.isOn = true;
				break;
			default:
				break;
			}
			
			switch(exercise.ExerciseCategory) {
			case Exercise.Category.ABS:
				_exerciseAbsToggle.isOn = true;
				break;
			case Exercise.Category.BODY_WEIGHT:
				_exerciseBodyWeightToggle.isOn = true;
				break;
			case Exercise.Category.CARDIO:
				_exerciseCardioToggle.isOn = true;
				break;
			case Exercise.Category.GYM:
				_exerciseGymToggle.isOn = true;
				break;
			case Exercise.Category.SPORTS:
				_exerciseSportsToggle.isOn = true;
				break;
			}
			
			switch(exercise.Toughness) {
			case Exercise.Difficulty.EASY:
				_easyToggle.isOn = true;
				break;
			case Exercise.Difficulty.MODERATE:
				_moderateToggle.isOn = true;
				break;
			case Exercise.Difficulty.SEVERE:
				_severeToggle.isOn = true;
				break;
			}
		}

		/// <summary>
		/// GetRoutineWithId supplies both the position and the program. All fields, the category
		/// toggle and the week panels are refreshed from it, but only when the GUID differs from
		/// the last one shown.
		/// </summary>
		private void ProgramChosen(string guid)
		{
			if(_lastRoutineId != guid) {
				var routineInfo = _routineData.GetRoutineWithId(guid);
				_routineIndex = routineInfo.Index;
				_routineNameField.text = routineInfo.Routine.Name;
				_routineDescriptionField.text = routineInfo.Routine.Description;
				_routineLengthField.text = routineInfo.Routine.Length.ToString();
				_routineLength = routineInfo.Routine.Length;
				
				_routineProductIdField.text = routineInfo.Routine.ProductId;
				
				switch(routineInfo.Routine.Category) {
				case Exercise.Category.ABS:
					_routineAbsToggle.isOn = true;
					break;
				case Exercise.Category.BODY_WEIGHT:
					_routineBodyWeightToggle.isOn = true;
					break;
				case Exercise.Category.CARDIO:
					_routineCardioToggle.isOn = true;
					break;
				case Exercise.Category.GYM:
					_routineGymToggle.isOn = true;
					break;
				case Exercise.Category.SPORTS:
					_routineSportsToggle.isOn = true;
					break;
				}
				
				_lastRoutineId = guid;
				CreateWeekElements();
			}
		}

		/// <summary>
		/// Changes to a stored exercise are not saved here; they reach the file with the next Save.
		/// </summary>
		private void TagSelected(Exercise.Tag tag)
		{
			if(_exerciseIndex == INVALID) {
				_tag = tag;
			} else {
				_routineData.Exercises[_exerciseIndex].ExerciseTag = tag;
			}
		}
		
		/// <summary>
		/// In the MAIN and CIRCUIT flows the selection is ignored. In the two editing flows it goes
		/// to the pending value or to the selected item, without saving.
		/// </summary>
		private void CategorySelected(Exercise.Category category)
		{
			if(_flowState == UIFlow.EXERCISE) {
				if(_exerciseIndex == INVALID) {
					_category = category;
				} else {
					_routineData.Exercises[_exerciseIndex].ExerciseCategory = category;
				}
			} else if(_flowState == UIFlow.PROGRAM) {
				if(_routineIndex == INVALID) {
					_category = category;
				} else {
					_routineData.Routines[_routineIndex].Category = category;
				}
			}
		}
		
		private void DifficultySelected(Exercise.Difficulty difficulty)
		{
			if(_exerciseIndex == INVALID) {
				_difficulty = difficulty;
			} else {
				_routineData.Exercises[_exerciseIndex].Toughness = difficulty;
			}
		}
		
		private void Copy(DayOfWeek day)
		{
			// Copying the same day twice in a row is a no-op. The day to copy from is kept in
			// _copiedDay, which no other callback writes.
			if(_copiedDay == day && _copied) {
				return;
			}

			_copied = true;
			_copiedDay = day;
		}

		/// <summary>
		/// The target day is replaced with a RoutineWeekDay built from the source day, then all
		/// panels are rebuilt. For example, copying Monday and pasting on Wednesday builds Week[3]
		/// from Week[1].
		/// </summary>
		private void Paste(DayOfWeek day)
		{
			if(!_copied) {
				return;
			}
			
			_copied = false;
			var routineWeekday = _routineData.Routines[_routineIndex].Week[(int)_copiedDay];
			_routineData.Routines[_routineIndex].Week[(int)day] = new RoutineWeekDay(routineWeekday);
			CreateWeekElements();
		}

		/// <summary>
		/// Starts the add chain: the category alert leads to FilterExercisesByCategory, then
		/// ExerciseSelected, then ExerciseConfirmed, which uses the day recorded here.
		/// </summary>
		private void AddingExerciseOnDay(DayOfWeek day)
		{
			_currentDayOfWeek = day;
			_exerciseCategoryAlert.Open();
		}
		
		/// <summary>
		/// The circuit chosen in CircuitAlert arrives through CircuitDataAlert.confirmed in
		/// CircuitSelectedForWeekday, which adds it to the day recorded here.
		/// </summary>
		private void AddCircuit(DayOfWeek day)
		{
			_currentDayOfWeek = day;

			CircuitAlert.Instance.Open(_routineData.Cycles);
		}
		
		/// <summary>
		/// Records the index and the day so that SaveChanges and Delete from the preview alert act
		/// on the same value.
		/// </summary>
		private void PreviewExercise(int index, DayOfWeek day)
		{
			_orderedIndex = index;
			_currentDayOfWeek = day;
			ExerciseValue value = null;

			if(_routineIndex == INVALID) {
				value = _tempRoutine.Week[_currentDayOfWeek].GetValueForIndex(index);
			} else {
				value = _routineData.Routines[_routineIndex].Week[_currentDayOfWeek].GetValueForIndex(index);
			}
			
			if(value != null) {
				OpenPreviewAlert(value);
			}
		}

		/// <summary>
		/// The pool is resized to the number of matches and then reused in name order. For example,
		/// 5 pooled rows and 3 matches remove the last two; 2 pooled rows and 4 matches add two; no
		/// matches remove all of them.
		/// </summary>
		private void FilterExercisesByCategory(Exercise.Category category)
		{
			_exerciseCategoryAlert.Close();

			var exercisesByCategory = new List<Exercise>(from e in _routineData.Exercises where e.ExerciseCategory == category select e);

			exercisesByCategory = exercisesByCategory.OrderBy(x => x.Name).ToList();

			var i = 0;

			if (_exerciseListItems.Count < exercisesByCategory.Count) {
				i = _exerciseListItems.Count;

				for (; i < exercisesByCategory.Count; i++) {
					var exerciseButton = Instantiate(_exerciseButtonPrefab, Vector3.zero, Quaternion.identity) as ExerciseButton;
					exerciseButton.transform.SetParent(_exerciseCategoryListItem, false);
					_exerciseListItems.Add(exerciseButton);
					_exerciseListView.AddElement(exerciseButton);
				}
			} else if (_exerciseListItems.Count > exercisesByCategory.Count) {
				var index = _exerciseListItems.Count - 1;

				while (_exerciseListItems.Count > exercisesByCategory.Count) {
					index = _exerciseListItems.Count - 1;
					_exerciseListView.RemoveElement(_exerciseListItems[index]);
					Destroy(_exerciseListItems[index].gameObject);
					_exerciseListItems.RemoveAt(index);
				}
			}

			for (var x = 0; x < _exerciseListItems.Count; x++) {
				_exerciseListItems[x].Initialize(exercisesByCategory[x]);
			}

			_exerciseListView.Open();
		}

		/// <summary>
		/// Closing the list before the value alert leaves only the id, which ExerciseConfirmed
		/// uses.
		/// </summary>
		private void ExerciseSelected(string guid)
		{
			_exerciseListView.Close();
			_pickedExerciseId = guid;
		}

		private void ExerciseConfirmed(ExerciseValue value)
		{
			// In the circuit flow the value is appended to the loaded cycle and its row is added
			// at the end, matching its position.
			if(_flowState == UIFlow.CIRCUIT) {
				_routineData.Cycles[_circuitIndex].ExerciseValues.Add(value);
				InstantiateCircuitExercise(value);
			} else {
				if(_routineIndex == INVALID) {
					_tempRoutine.Week[_currentDayOfWeek].AddValue(value);
				} else {
					_routineData.Routines[_routineIndex].Week[_currentDayOfWeek].AddValue(value);
				}
				
				// The row is built from _pickedExerciseId, which ExerciseSelected set when the
				// exercise was picked from the list.
				CreateWeekdayExercise(_pickedExerciseId, _currentDayOfWeek);
			}
		}

		private void CircuitExerciseSelected(int index)
		{
			_circuitOrderIndex = index;
			var value = _routineData.Cycles[_circuitIndex].GetValue(index);

			if(value != null) {
				OpenPreviewAlert(value);
			}
		}

		/// <summary>
		/// Removes the value at the position recorded by the last preview, for a circuit or for the
		/// recorded day, then rebuilds the affected rows.
		/// </summary>
		private void Delete(ExerciseValue value)
		{
			if(_flowState == UIFlow.CIRCUIT) {
				_routineData.Cycles[_circuitIndex].RemoveValue(_circuitOrderIndex);
				// The rows are rebuilt, so each keeps the position of its value.
				LoadCircuit(_routineData.Cycles[_circuitIndex]);
			} else {
				if(_routineIndex == INVALID) {
					_tempRoutine.Week[_currentDayOfWeek].RemoveValue(_orderedIndex);
				} else {
					_routineData.Routines[_routineIndex].Week[_currentDayOfWeek].RemoveValue(_orderedIndex);
				}
				
				_weekdays[(int)_currentDayOfWeek].RemoveExercise(_currentDayExerciseIndex);
				CreateWeekElements();
			}
		}
		
		/// <summary>
		/// The arguments are passed as value then index for a cycle, but index then value for a
		/// day. Nothing is written to the file here.
		/// </summary>
		private void SaveChanges(ExerciseValue value)
		{
			if(_flowState == UIFlow.CIRCUIT) {
				_routineData.Cycles[_circuitIndex].SetValue(value, _circuitOrderIndex);
			} else {
				if(_routineIndex == INVALID) {
					_tempRoutine.Week[_currentDayOfWeek].SetValue(_orderedIndex, value);
				} else {
					_routineData.Routines[_routineIndex].Week[_currentDayOfWeek].SetValue(_orderedIndex, value);
				}
			}
		}

		/// <summary>
		/// Expects a selected program, and adds the circuit to the day recorded by AddCircuit
		/// without saving.
		/// </summary>
		private void CircuitSelectedForWeekday(Circuit circuit)
		{
			_routineData.Routines[_routineIndex].Week[_currentDayOfWeek].Circuits.Add(circuit);
		}
		#endregion
	}
}
