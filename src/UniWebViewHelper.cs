using UnityEngine;

/// <summary>
/// Helper tools for UniWebView.
/// </summary>
public class UniWebViewHelper {
	/// <summary>
	/// Screen height of current device
	/// </summary>
	public static int screenHeight {
		get {
			// Read from Screen on every access, in pixels.
			return Screen.height;
		}
	}

	/// <summary>
	/// Screen width of current device
	/// </summary>
	public static int screenWidth {
		get {
			return Screen.width;
		}
	}
}
