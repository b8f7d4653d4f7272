/*
 * Pages through a team feed as the user scrolls. When the scroll view reaches its bottom
 * threshold, `Update` disables scrolling and starts `LoadChunk`. `LoadChunk` moves the view near
 * the top, resets the team and asks for the next chunk. It then shows a loading alert for a fixed
 * three seconds before turning scrolling back on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class FlipTest : MonoBehaviour {
	
	private const float BOTTOM_FLIP_POS = 0.06f;
	private const float TOP_FLIP_POS = 0.9f;
	
	public List<TeamFeedChunk> chunks;
	public GameObject parent;
	public dranevel.UI.UIText loading;
	public Team team;
	
	private ScrollRect scroll;
	private bool flip;
	private bool _initialize;
	
	private void Awake() {
		scroll = GetComponent<ScrollRect>();
		_initialize = true;
	}
	
	private void Update() {
		// The very first `Update` is skipped, so the scroll view's starting position cannot
		// trigger a load. No checks run while the team is inactive.
		if(_initialize || !team.Active) {
			_initialize = false;
			return;
		}
		
		// `scroll.enabled` works as the busy flag, so only one load starts until the coroutine
		// enables scrolling again.
		if(scroll.normalizedPosition.y <= BOTTOM_FLIP_POS && scroll.enabled) {
			scroll.enabled = false;
			StartCoroutine(LoadChunk());
		}
	}
	
	private IEnumerator LoadChunk() {
		int iter = 0;
		LoadAlert.Instance.StartLoad("Loading", null, 1f, 10f, 0.25f);
		
		scroll.normalizedPosition = new Vector2(0, TOP_FLIP_POS);
		team.Reset();
		team.LoadNextChunk();
		
		// The wait is a fixed three seconds, whether or not the chunk has finished loading.
		while(iter < 3) {
			iter++;
			yield return new WaitForSeconds(1);
		}
		LoadAlert.Instance.Done();
		scroll.enabled = true;
	}
	
	private IEnumerator LoadPrevChunk() {
		int iter = 0;
		LoadAlert.Instance.StartLoad("Loading", null, 1f, 10f, 0.25f);
		
		scroll.normalizedPosition = new Vector2(0, BOTTOM_FLIP_POS);
		team.Reset();
		team.LoadPrevChunk();
		
		while(iter < 3) {
			iter++;
			yield return new WaitForSeconds(1);
		}
		
		LoadAlert.Instance.Done();
		scroll.enabled = true;
	}
}
