/*
 * Each frame, places the main camera at this object's position plus FollowOffset and turns the
 * camera to face the object.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
    public Vector3 FollowOffset;

    private Camera _camera;

    private void Awake()
    {
        _camera = Camera.main;
    }

    private void Update()
    {
        _camera.transform.position = transform.position + FollowOffset;

        _camera.transform.LookAt(transform);
    }
}
