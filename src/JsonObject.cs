/*
 * Wraps a MiniJSON object as a string-keyed field map, with typed and untyped reads and an
 * insert-or-replace write. Null, empty, unparsable or non-object JSON, such as an array, all yield
 * an empty map, so _fields is never null.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using MiniJSON;

public class JsonObject {	
	public const string INVALID = "invalid";
	
	private Dictionary<string, object> _fields;
	
	public JsonObject(string json) {
		if (json != null && json != String.Empty) {
			_fields = Json.Deserialize(json) as Dictionary<string, object>;
			if (_fields != null) return;
		}			
		_fields = new Dictionary<string, object>();
	}
	
	public bool HasField(string key) {
		return _fields.ContainsKey(key);
	}
	
	public T GetField<T>(string key) {
		if (_fields.ContainsKey(key)) {
			// This is a plain cast with no conversion, so asking for a type other than the stored
			// one throws.
			return (T)_fields[key];
		} else {
			return default(T);
		}
	}
	
	public object GetField(string key) {
		if (_fields.ContainsKey(key)) {
			return _fields[key];
		} else {
			// Missing keys return the INVALID string rather than null.
			return INVALID;
		}
	}
	
	public void SetField(string key, object field) {
		if (_fields.ContainsKey(key)) {
			_fields[key] = field;
		} else {
			_fields.Add(key, field);
		}
	}
	
	public Dictionary<string, object> Fields {
		get{ return _fields; }
	}
}
