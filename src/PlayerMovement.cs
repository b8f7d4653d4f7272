/*
 * Update reads a force from the static GetMovementInput callback, and FixedUpdate applies it times
 * speed to the rigidbody.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    public delegate Vector2 GetMovementInputEvent();

    public static event GetMovementInputEvent GetMovementInput;

    public float speed;

    private Vector3 _force;

    private void Awake()
    {
        _force = Vector3.zero;
    }

    private void Update()
    {
        Vector2 input = GetMovementInput();
        
        // Both axes are negated and input y drives world z, so input (1, 0) becomes force (-1, 0,
        // 0).
        _force = new Vector3(-input.x, 0, -input.y);
    }

    private void FixedUpdate()
    {
        GetComponent<Rigidbody>().AddForce(_force * speed);
        _force = Vector3.zero;
    }
}
