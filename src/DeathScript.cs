/*
 * On hitting a collider named DeathVolume, puts the object back at the position it had in Awake
 * and zeroes its rigidbody velocity.
 */
using UnityEngine;

public class DeathScript : MonoBehaviour
{
    private Vector3 _initPos;

    private void Awake()
    {
        _initPos = transform.position;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.name != "DeathVolume") return;

        transform.position = _initPos;

        GetComponent<Rigidbody>().velocity = Vector3.zero;
    }
}
