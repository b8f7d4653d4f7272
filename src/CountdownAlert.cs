/*
 * Runs a modal countdown. StartCountdown stores the duration and callback, resets the display and
 * opens the alert. Update then lowers the remaining time each frame, shows it as minutes and as a
 * fill ratio, and at zero closes the alert and invokes the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using dranevel.UI;
using dranevel.Localization;
using dranevel.Audio;
using dranevel.iOS.Social;

public class CountdownAlert : UIAlert {
	public static CountdownAlert Instance = null;
	
	public Image FillImage;
	public Text TimeText;
	public Text TitleText;
	
	private float _originalTime, _time;
	private Action _callback;
	
	// Update is called once per frame
	void Update () {
		_time -= Time.deltaTime;
		if(_time < 0) _time = 0;
		TimeText.text = Helper.ConvertTimeToMinuteString(_time, again:false);
		FillImage.fillAmount = _time / _originalTime; 
		if(_time <= 0){
			// Disabling before Close stops Update, so the callback runs once per countdown.
			enabled = false;
			Close ();
			if(_callback != null)
				_callback ();
		}
	}
	protected override void Init () {
		base.Init();
		Instance = this;
	}
	protected override void CleanUp () {
		base.CleanUp();
		Instance = null;
	}
	protected override void OnClose () {
		base.OnClose();
		enabled = false;
	}
	public void StartCountdown (int time, string info, Action callback) {
		_originalTime = _time = time;
		FillImage.fillAmount = 1f;
		TimeText.text = Helper.ConvertTimeToMinuteString(time, again:false);
		TitleText.text = info;
		enabled = true;
		_callback = callback;
		Open ();
	}
}
