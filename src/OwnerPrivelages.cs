using UnityEngine;

public class OwnerPrivelages : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Hides this object for users without owner privileges; owners leave it unchanged.
    /// </summary>
    public void OwnerCheck()
    {
        if (LanlevexFitUser.CurrentUser.HasOwnerPrivelages == true)
        {
            return;
        }
        gameObject.SetActive(false);
    }
}
