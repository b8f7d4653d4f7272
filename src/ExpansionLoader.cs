/*
 * Waits for the splash fade to finish, then, on Android only, looks up the expansion file and its
 * main OBB path and loads the main level once that path exists. If the OBB is missing, it shows a
 * download alert, requests the download and polls every half second until the path appears.
 * `_expansionPath` is set in `SplashDone` before the polling coroutine reads it. On any other
 * platform `SplashDone` returns without loading anything.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.SocialPlatforms.GameCenter;

public class ExpansionLoader: MonoBehaviour {

	public string MainLevel;

	private bool _fetchedObb;
	private string _expansionPath;
	private string _mainPath;

	private void Awake() {
		SplashView.fadeDone += SplashDone;
	}

	private void OnDestroy() {
		SplashView.fadeDone -= SplashDone;
	}

	public void NoExpansionPathExists() {
		AlertView.Present("No Expansion File!", "Please make sure you are connected to the internet and try opening the app again.");
	}

	public void ExpansionLoaded() {
		StartCoroutine(LoadMain());
	}


	private IEnumerator FetchObbCoroutine() {
		_fetchedObb = true;
		do {
			yield return new WaitForSeconds(0.5f);
			// The loop has no limit of its own and ends only when a main OBB path comes back
			// non-null.
			_mainPath = GooglePlayDownloader.GetMainOBBPath(_expansionPath);
		} while(_mainPath == null);
		LoadAlert.Instance.Done();
		ExpansionLoaded();
	}

	private IEnumerator LoadMain() {

		LoadAlert.Instance.StartLoad("Preparing LanlevexFit", PrepareTimeout, 1f, 20f, 0.15f);

		// The async load is checked once per frame until Unity reports it done.
		AsyncOperation load = Application.LoadLevelAsync(MainLevel);
		while(!load.isDone) {
			yield return null;
		}
	}

	private void ExpansionTimeout() {
		NoExpansionPathExists();
	}

	private void PrepareTimeout() {
		AlertView.Present("Sorry!", "There was an error while preparing the app.");
	}

	private void SplashDone() {
		if(!GooglePlayDownloader.RunningOnAndroid()) {
			return;
		}

		_expansionPath = GooglePlayDownloader.GetExpansionFilePath();

		// A null expansion path means there is nowhere to look for the OBB, so the missing-file
		// alert is shown.
		if(_expansionPath != null) {
			_mainPath = GooglePlayDownloader.GetMainOBBPath(_expansionPath);

			if(_mainPath == null) {
				LoadAlert.Instance.StartLoad("Downloading Extra Files", ExpansionTimeout, 1f, 20f, 0.15f);
				// Polling starts alongside the download request and checks again every half second
				// until the file shows up.
				StartCoroutine(FetchObbCoroutine());
				GooglePlayDownloader.FetchOBB();
			}
			else {
				ExpansionLoaded();
			}
		}
		else {
			NoExpansionPathExists();
		}
	}
}
