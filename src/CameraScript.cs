/*
 * While the left mouse button is held, orbits the camera around RotateTarget about the target's up
 * axis, turning by horizontal mouse movement times cameraRotateSpeed degrees each frame.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour
{
    public float cameraRotateSpeed = 5.0f;
    /// <summary>
    /// Set on press and cleared on release, so the orbit runs on every frame in between.
    /// </summary>
    private bool MouseClick = false;

    public Transform RotateTarget;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            MouseClick = true;
        }

        if (Input.GetMouseButtonUp(0))
        {
            MouseClick = false;
        }

        if (MouseClick)
        {
            transform.RotateAround(RotateTarget.position, RotateTarget.up, Input.GetAxis("Mouse X") * cameraRotateSpeed);
        }
    }
}
