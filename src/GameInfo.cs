/*
 * Serializable record of a game's title, scene, price and high scores.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GameInfo {
	public string Title;
	public string SceneToLoad;
	public int Price;
	public List<int> HighScores;
}
