/*
 * Moves the object in local space by Velocity units per second, scaled by frame time.
 */
using UnityEngine;

public class MoveWithVelocity : MonoBehaviour
{
    [SerializeField]
    Vector3 Velocity;

    void Update()
    {
        transform.localPosition += Velocity * Time.deltaTime;
    }
}
