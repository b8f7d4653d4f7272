/*
 * Reads key=text pairs from the optional "Localization" text resource in Awake. In Start it writes
 * them into the LocalizationKeyAttribute fields of every loaded MonoBehaviour, looking each one up
 * by its declaring class name plus key. After a component is filled, its parameterless instance
 * LanguageChanged method is called if it has one. The same table answers lookups of routine and
 * exercise text by GUID.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace dranevel.Localization {

	/// <summary>
	/// Marks a string field as localized under the given key.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class LocalizationKeyAttribute : Attribute {
		public readonly string Key;

		public LocalizationKeyAttribute(string key) {
			Key = key;
		}
	}

	/// <summary>
	/// Texts come from the optional Resources file "Localization", one "Class.Key=Text" a line
	/// (routines and exercises as "GUID.Name=" and "GUID.Description="); a key without text keeps the field's own value.
	/// </summary>
	public class LocalizationDictionary : MonoBehaviour {
		public static LocalizationDictionary Instance;
		public static event Action languageChanged;

		public DateTimeFormatInfo DateInfo { get; private set; }

		readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

		const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		void Awake() {
			Instance = this;
			DateInfo = CultureInfo.GetCultureInfo("en-US").DateTimeFormat;
			TextAsset asset = Resources.Load<TextAsset>("Localization");
			if (asset == null) return;
			foreach (string line in asset.text.Split('\n')) {
				int i = line.IndexOf('=');
				// Each line is split at its first '=', so the text may contain '='. Lines with no
				// '=' or starting with one are skipped, a later duplicate key replaces an earlier
				// one, and a trailing '\r' is removed.
				if (i > 0) _texts[line.Substring(0, i).Trim()] = line.Substring(i + 1).TrimEnd('\r');
			}
		}

		void Start() {
			// FindObjectsOfTypeAll also returns inactive objects, so hidden UI gets its text too.
			foreach (MonoBehaviour target in Resources.FindObjectsOfTypeAll<MonoBehaviour>()) Localize(target);
		}

		void Localize(MonoBehaviour target) {
			MethodInfo languageChanged = null;
			// Walks from the concrete type up to MonoBehaviour but not into it. DeclaredOnly makes
			// each level list only its own fields, so a field with key Title declared in class
			// Menu looks up "Menu.Title".
			for (Type type = target.GetType(); type != typeof(MonoBehaviour); type = type.BaseType) {
				foreach (FieldInfo field in type.GetFields(ALL)) {
					LocalizationKeyAttribute key = field.GetCustomAttribute<LocalizationKeyAttribute>();
					string text;
					// Static fields are set with a null target.
					if (key != null && _texts.TryGetValue(type.Name + "." + key.Key, out text)) field.SetValue(field.IsStatic ? null : target, text);
				}
				// The first match, found nearest the concrete type, is kept.
				if (languageChanged == null) languageChanged = type.GetMethod("LanguageChanged", ALL, null, Type.EmptyTypes, null);
			}
			if (languageChanged == null || languageChanged.IsStatic) return;
			// Exceptions thrown inside LanguageChanged are unwrapped and logged, so one failing
			// component does not stop the loop in Start.
			try { languageChanged.Invoke(target, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		public RoutineTextMetadata GetRoutineText(string guid) {
			string name, description;
			// With no Name entry the result is null, and a missing Description becomes an empty
			// string.
			if (!_texts.TryGetValue(guid + ".Name", out name)) return null;
			_texts.TryGetValue(guid + ".Description", out description);
			return new RoutineTextMetadata { UID = guid, Name = name, Description = description ?? string.Empty };
		}

		public ExerciseTextMetadata GetExerciseText(string guid) {
			string name, description;
			if (!_texts.TryGetValue(guid + ".Name", out name)) return null;
			_texts.TryGetValue(guid + ".Description", out description);
			return new ExerciseTextMetadata { UID = guid, Name = name, Description = description ?? string.Empty };
		}
	}
}
