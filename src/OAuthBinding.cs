/*
 * Builds and parses query-string URIs for an OAuth flow. RequestAuthCode opens a URL through
 * Application.OpenURL, UriString appends fields with '?' and then '&', and UriRedirect splits a
 * redirect back into its base URI and a field map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//Class handling OAuth authentication
public static class OAuthBinding {
	public const char FIRST_FIELD_DELIM = '?';
	public const char FIELD_DELIM = '&';
	public const char FIELD_VALUE = '=';
	
	public static void RequestAuthCode(string url) {
		Debug.Log("opening url");
		Application.OpenURL(url);
	}
}

public class UriString {
	private string uri;
	
	public UriString(string baseUri) {
		uri = baseUri;
	}
	
	public void AddFirstField(string field, string value) {
		// No escaping is done. On "base", AddFirstField("a","1") and then AddField("b",2) give
		// "base?a=1&b=2".
		uri += OAuthBinding.FIRST_FIELD_DELIM+field+OAuthBinding.FIELD_VALUE+value;
	}
	
	public void AddField(string field, object value) {
		uri += OAuthBinding.FIELD_DELIM+field+OAuthBinding.FIELD_VALUE+value;
	}
	
	public override string ToString() {
		return uri;
	}
}

public class UriRedirect {
	
	private string _redirectUri;
	private Dictionary<string, string> _fields;
	
	public UriRedirect(string response) {
		// Only the text between the first and second '?' is read as fields. Pairs without '=' are
		// dropped, a value keeps only the part before any second '=', and a duplicate key throws
		// from Dictionary.Add. For "cb?code=7&x", the map holds only code=7.
		string[] uriAndFields = response.Split(OAuthBinding.FIRST_FIELD_DELIM);
		_redirectUri = uriAndFields[0];
		_fields = new Dictionary<string, string>();
		
		if (uriAndFields.Length > 1) {
			string[] fields = uriAndFields[1].Split(OAuthBinding.FIELD_DELIM);
			for (int i = 0; i < fields.Length; i++) {
				string[] field = fields[i].Split(OAuthBinding.FIELD_VALUE);
				if(field.Length > 1) {
					_fields.Add(field[0], field[1]);
				}
			}
		}
	}
	
	public bool ContainsField(string fieldName) {
		return _fields.ContainsKey(fieldName);
	}
	
	public string RedirectUri {
		get {return _redirectUri;}
	}
	
	public string this [string key] {
		get {return _fields.ContainsKey(key) ? _fields[key] : string.Empty; }
	}
}
