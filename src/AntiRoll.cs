/*
 * Steadies the body across one axle: each wheel's suspension extension is measured, and their
 * difference becomes opposite vertical forces at the two wheel positions.
 */
using UnityEngine;

public class AntiRoll : MonoBehaviour
{
    private const float ANTIROLL = 5000f;

    [Header("Right Wheel")]
    public WheelCollider WheelR;

    [Header("Left Wheel")]
    public WheelCollider WheelL;

    private Rigidbody rb;

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        WheelHit hit = new WheelHit();
        float travelL = 1f;
        float travelR = 1f;

        bool groundedL = WheelL.GetGroundHit(out hit);
        if (groundedL)
            travelL = (-WheelL.transform.InverseTransformPoint(hit.point).y - WheelL.radius) / WheelL.suspensionDistance;

        bool groundedR = WheelR.GetGroundHit(out hit);
        if (groundedR)
            travelR = (-WheelR.transform.InverseTransformPoint(hit.point).y - WheelR.radius) / WheelR.suspensionDistance;

        // E.g. left 0.7 and right 0.3 give 2000: the more extended left side is pushed down and
        // the compressed right side up; only grounded wheels receive force.
        float antiRollForce = (travelL - travelR) * ANTIROLL;

        if (groundedL)
            rb.AddForceAtPosition(WheelL.transform.up * -antiRollForce,
                   WheelL.transform.position);
        if (groundedR)
            rb.AddForceAtPosition(WheelR.transform.up * antiRollForce,
                   WheelR.transform.position);
    }
}
