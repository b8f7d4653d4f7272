using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Struct to hold a raw message from a web view.
/// </summary>
public struct UniWebViewMessage {
	/// <summary>
	/// Contructor used to generate a struct from raw string. This is used internal.
	/// Normally you should not call this at all.
	/// </summary>
	/// <param name="rawMessage">Raw message as string.</param>
	public UniWebViewMessage(string rawMessage){
		this.rawMessage = rawMessage;
		string[] strs = rawMessage.Split(new string[]{"://"}, StringSplitOptions.None);
		if (strs.Length >= 2) {
			scheme = strs[0];
			string all = string.Empty;
			// Further "://" pieces are joined with the separator dropped.
			for (int i = 1; i < strs.Length; i++) {
				all += strs[i];
			}
			string[] more = all.Split('?');
			path = more[0].TrimEnd('/');
			args = new Dictionary<string, string>();
			if (more.Length > 1) {
				string queries = more[1];
				string[] pairs = queries.Split('&');
				foreach (string pair in pairs) {
					// Pairs without '=' are skipped, and text after a second '=' is lost. A
					// repeated key keeps its last value.
					string[] kv = pair.Split('=');
					if (kv.Length > 1) {
						args[kv[0]] = WWW.UnEscapeURL(kv[1]);
					}
				}
			}
		} else {
			// On this path scheme, path and args stay null.
			Debug.LogError("Bad url scheme. Can not be parsed to UniWebViewMessage: " + rawMessage);
		}
	}

	/// <summary>
	/// Gets the raw message.
	/// </summary>
	/// <value>The raw message.</value>
	public string rawMessage {get; private set;}

	/// <summary>
	/// Gets the scheme part of this message.
	/// </summary>
	/// <value>The scheme.</value>
	public string scheme {get; private set;}

	/// <summary>
	/// Gets the path part of this message.
	/// </summary>
	/// <value>The path.</value>
	public string path {get; private set;}

	/// <summary>
	/// Gets all args contained in this message.
	/// </summary>
	/// <value>The arguments.</value>
	public Dictionary<string, string> args {get; private set;}
}
