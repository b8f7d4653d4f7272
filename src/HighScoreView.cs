/*
 * Lists the high scores of the game button last clicked. The click handler stores the list and
 * sets a flag, and the next Update rewrites the text once.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class HighScoreView : MonoBehaviour {
	public Text HighScoreDisplay;

	List<int> _highScores;
	bool _update;

	void Awake() {
		_update = false;
	}

	void OnEnable () {
		GameButton.OnClick += GetHighScores;
	}

	void Update () {
		print (_update);
		if (!_update)
			return;

		// The text is cleared first, so only the last game's list is shown.
		HighScoreDisplay.text = "";
		for(int i = 0; i < _highScores.Count; ++i) {
			// Each line reads like "1.  4200".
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
