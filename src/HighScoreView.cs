using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Lists the high scores of the last game sent through GameButton.OnClick.
/// </summary>
public class HighScoreView : MonoBehaviour {
	public Text HighScoreDisplay;

	List<int> _highScores;
	bool _update;

	void Awake() {
		_update = false;
	}

	void Start () {
		GameButton.OnClick += GetHighScores;
	}

	void Update () {
		print (_update);
		if (!_update)
			return;

		for(int i = 0; i < _highScores.Count; ++i) {
			// Appends to the existing text, so earlier lists stay unless the text is cleared
			// elsewhere.
			HighScoreDisplay.text += (i+1) + ".  "+ _highScores[i] + '\n';
		}

		_update = false;
	}

	public void GetHighScores(GameInfo info) {
		_highScores = info.HighScores;
		_update = true;
	}

	void OnDisable() {
		GameButton.OnClick -= GetHighScores;
	}
}
