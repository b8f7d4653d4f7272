/*
 * Unity component whose Start and Update methods have empty bodies.
 */
using UnityEngine;

public class LeaderBoardAccess : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
