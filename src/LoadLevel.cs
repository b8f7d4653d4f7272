/*
 * Loads the scene named LevelName when any collider enters this object's trigger.
 */
using UnityEngine;

public class LoadLevel : MonoBehaviour
{
    public string LevelName;

    private void OnTriggerEnter(Collider collider)
    {
        Application.LoadLevel(LevelName);
    }
}
