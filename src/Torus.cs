/*
 * Spins the object around its up axis, easing its spin speed toward targetRotation, or toward zero
 * after Stop. Continue makes it ease back toward the target.
 */
using UnityEngine;

public class Torus : MonoBehaviour
{
    public static Torus instance;

    void Awake()
    {
        instance = this;
    }

    [HideInInspector]
    public float targetRotation = -40;
    float actualRotation;

    bool stopped = false;

    void Update()
    {
        // A lerp factor of deltaTime*2 closes a fixed fraction of the gap each frame. For example,
        // at 60 fps the first frame moves the speed from 0 to about -1.33 of the target -40.
        if (stopped)
            actualRotation = Mathf.Lerp(actualRotation, 0, (Time.deltaTime * 2));
        else
            actualRotation = Mathf.Lerp(actualRotation, targetRotation, (Time.deltaTime * 2));

        transform.Rotate(Vector3.up * actualRotation * Time.deltaTime);
    }

    public void Stop ()
    {
        stopped = true;
    }

    public void Continue()
    {
        stopped = false;
    }
}
