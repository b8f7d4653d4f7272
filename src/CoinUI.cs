/*
 * Shows the current user's coin count, set on wake and then refreshed by the updatedCoins event
 * until destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinUI : MonoBehaviour {
	public Text _text;

	void Awake() {
		LanlevexFitUser.updatedCoins += UpdateCoins;
		_text.text = LanlevexFitUser.CurrentUser.Coins.ToString();
	}

	void OnDestroy() {
		LanlevexFitUser.updatedCoins -= UpdateCoins;
	}

	void UpdateCoins(int coins) {
		_text.text = coins.ToString();
	}
}
