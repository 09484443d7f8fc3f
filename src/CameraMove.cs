/*
 * Moves the camera around a circle in the Y-Z plane that follows the player's angle, and eases its
 * field of view toward one of three preset values chosen by lap number.
 */
using UnityEngine;

public class CameraMove : MonoBehaviour
{
    public static CameraMove instance;

    [SerializeField] private float distance;

    [SerializeField] private Camera cam;
    [SerializeField] private float[] fovs;
    private Vector3 offset;

    private float targetFov;

    void Awake() {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // The starting position becomes the circle's centre, so the camera must be placed there in
        // the scene.
        offset = transform.position;
        targetFov = fovs[0];
    }

    // Update is called once per frame
    void Update()
    {
        if (!PlayerMove.instance) {
            return;
        }

        float angle = PlayerMove.instance.getAngle();
        float y = Mathf.Sin(angle);
        float z = Mathf.Cos(angle);

        // At angle 0 the camera sits distance units along +Z from the centre, with its up vector
        // pointing the same way.
        transform.position = new Vector3(offset.x, offset.y + y * distance, offset.z + z * distance);
        transform.up = new Vector3(0, y, z);

        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, targetFov, Time.deltaTime * 10f);
    }

    public void setFov(int index) {
        // Only the first three fovs entries are ever used, so lap 4 maps to index 1.
        index = index % 3;
        targetFov = fovs[index];
    }
}
