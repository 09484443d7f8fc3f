/*
 * Spins its object every frame by rotationSpeed, in degrees per second on each axis, scaled by
 * frame time.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    public Vector3 rotationSpeed;

    void Update()
    {
        transform.Rotate((rotationSpeed * Time.deltaTime));
    }
}
