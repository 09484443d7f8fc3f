/*
 * Moves the object around a circle in the Y-Z plane centred on its start position, and a jump
 * temporarily widens the circle's radius. Update reads input, turns it into an angle, places and
 * orients the transform, then advances any jump.
 */
using UnityEngine.UI;
using UnityEngine;

public class PlayerMove : MonoBehaviour
{

    public static PlayerMove instance;


    [SerializeField] float speed = 0.025f;
    [SerializeField] float distance;
    [SerializeField] Animator animator;

    [SerializeField] float jumpForce;
    [SerializeField] float gravity;


    [SerializeField] float angle;

    [SerializeField] float turnAcceleration;

    /// <summary>
    /// Resting radius, taken in Start. A jump can start only at or below it, and landing resets to
    /// it.
    /// </summary>
    private float ogDistance;
    /// <summary>
    /// Circle centre.
    /// </summary>
    Vector3 offset;

    private float horizontalForce;


    private float verticalSpeed = 0f;

    private bool jumping;

    private float horizontal;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        ogDistance = distance;

        offset = transform.position;
    }

    void Update()
    {

        float vertical = 0f;

        if (GlobalStats.instance.mobile)
        {
            horizontal = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Horizontal");
            vertical = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxisRaw("Vertical");
        }
        else
        {
            horizontal = Input.GetAxisRaw("Horizontal");
            vertical = Input.GetAxisRaw("Vertical");
        }

        // With turnAcceleration 5 and deltaTime 0.02 the factor is 0.1, so raw input 1 moves a
        // force of 0 to 0.1.
        horizontalForce = Mathf.Lerp(horizontalForce, horizontal, Time.deltaTime * turnAcceleration);

        animator.SetFloat("horizontal", horizontalForce);

        angle -= (horizontalForce * speed) * Time.deltaTime;

        float updown = Mathf.Sin(angle);

        float z = Mathf.Cos(angle);

        transform.position = new Vector3(offset.x, offset.y + (updown * distance), offset.z + (z * distance));

        // Points up away from the centre, so the object stands on the circle's outside.
        transform.up = new Vector3(0, updown, z);



        if (vertical > 0 && distance <= ogDistance)
        {
            jumping = true;
            verticalSpeed = jumpForce;
        }

        if (jumping)
        {
            distance += verticalSpeed * Time.deltaTime;
            verticalSpeed -= Time.deltaTime * gravity;
            // Requiring a negative speed stops the jump from ending on its takeoff frame.
            if (verticalSpeed < 0 && distance <= ogDistance)
            {
                jumping = false;
                distance = ogDistance;
                verticalSpeed = 0;
            }
        }
    }




    public float getAngle()
    {
        return angle;
    }
}
