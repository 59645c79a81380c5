/*
 * Applies driver input to a car's wheel colliders and puts the car back on the track when asked.
 * Motor torque is capped by separate forward and reverse speed limits, and brake torque can
 * override it. The front wheels get two different steer angles, computed from a fixed wheelbase,
 * rear track and turn radius. Start walks up to the hierarchy root and then reads the waypoint
 * list from the TrackPath component on its "Path" child. Respawn depends on that list, so Start
 * must have run first. The wheel arrays come from CarManager and the steer value from
 * InputManager, both on the same object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class PlayerControler : AbstractPlayerControler
{
    private const string WAYPOINT_PATH_NAME = "Path";
    private const string TRACK_FEATURES_NAME = "TracksFeatures";
    private const float MAX_RADIANS = 1;
    private const float NONE = 0;
    private const float REVERSING = -1;
    private const float WHEEL_BASE = 2.55f;
    private const float REAR_TRACK = 1.55f;
    private const float RADIUS = 6f;
    private const int FIRST = 0;
    private const int SECOND = 1;

    private Transform parent;
    /// <summary>
    /// Waypoints filled once in Start and searched by GetClosestPathPoint on every respawn.
    /// </summary>
    private List<Transform> path;

    public void Start()
    {
        FindPath();

        Transform currentPath = parent.Find(WAYPOINT_PATH_NAME);
        path = currentPath.GetComponent<TrackPath>().GetPath();

    }

    public override void Accelerate(int topSpeed, int topReverseSpeed, float currentSpeed, float tourge)
    {
        foreach (WheelCollider wheel in this.GetComponent<CarManager>().wheels)
        {
            // Reverse speed is compared after negating currentSpeed, so with torque -500, speed
            // -20 and topReverseSpeed 30 the check is 20 <= 30 and torque applies. Negative torque
            // while still rolling forward (positive speed) always passes this check.
            if ((tourge >= NONE && currentSpeed <= topSpeed) || (tourge < NONE && currentSpeed * REVERSING <= topReverseSpeed))
            {
                wheel.motorTorque = tourge;
            }
            else
            {
                // Above the limit only the drive torque is removed; brake torque is left as it is.
                wheel.motorTorque = NONE;
            }
        }
    }

    public override void Brake(float brakePower, bool isBrake)
    {
        foreach (WheelCollider wheel in this.GetComponent<CarManager>().wheels)
        {
            if (isBrake)
            {
                wheel.brakeTorque = brakePower;
                // Motor torque is zeroed while braking so drive and brake don't act against each
                // other; on release only brake torque is cleared and Accelerate restores drive.
                wheel.motorTorque = NONE;
            }
            else
            {
                 wheel.brakeTorque = NONE;
            }
        }
    }

    public override void Steer(float steerAngle)
    {
        // The angles come from InputManager's steer value; the steerAngle argument does not enter
        // the result.
        float steerInput = this.GetComponent<InputManager>().steer;
        WheelCollider[] frontWheels = this.GetComponent<CarManager>().frontWheels;

        if (steerInput > NONE)
        {
            // With full positive input: atan(2.55 / 6.775) ≈ 0.360 rad ≈ 20.7° for index 0, and
            // atan(2.55 / 5.225) ≈ 0.454 rad ≈ 26.0° for index 1.
            float innerAngle = Mathf.Atan((WHEEL_BASE / (RADIUS + (REAR_TRACK / 2)))) * steerInput;
            float outterAngle = Mathf.Atan((WHEEL_BASE / (RADIUS - (REAR_TRACK / 2)))) * steerInput;

            frontWheels[FIRST].steerAngle = Mathf.Rad2Deg * innerAngle;
            frontWheels[SECOND].steerAngle = Mathf.Rad2Deg * outterAngle;
        }
        else if (steerInput < NONE)
        {
            // For negative input the two formulas swap wheels, so index 0 gets the larger angle:
            // about -26.0° at input -1, against -20.7° for index 1.
            float innerAngle = Mathf.Atan((WHEEL_BASE / (RADIUS - (REAR_TRACK / 2)))) * steerInput;
            float outterAngle = Mathf.Atan((WHEEL_BASE / (RADIUS + (REAR_TRACK / 2)))) * steerInput;

            frontWheels[FIRST].steerAngle = Mathf.Rad2Deg * innerAngle;
            frontWheels[SECOND].steerAngle = Mathf.Rad2Deg * outterAngle;
        }
        else
        {
            foreach (WheelCollider wheel in frontWheels)
            {
                wheel.steerAngle = NONE;
            }
        }
    }
    public override void Respawn()
    {
        Transform closestPathPoint = GetClosestPathPoint();
        // Linear velocity is cleared before teleporting so the car doesn't keep its old speed at
        // the waypoint.
        transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
        transform.position = closestPathPoint.position;
        transform.rotation = closestPathPoint.rotation;
    }

    private void FindPath()
    {
        parent = this.transform;

        // Climbs to the topmost transform of the hierarchy.
        while(parent.parent != null)
        {
            parent = parent.parent;
        }
       
        // A GameObject has a single Transform, so this only tests the root's own name; when
        // nothing matches, parent stays the root.
        Transform[] transforms = parent.GetComponents<Transform>();
        for (int i = 0; i < transforms.Length; i++)
        {
            if (transforms[i].name.Contains(TRACK_FEATURES_NAME))
            {
                parent = transforms[i];
                return;
            }
        }
    }

    private Transform GetClosestPathPoint()
    {
        Transform minTransform = null;
        float minDistance = Mathf.Infinity;

        Vector3 carCurrentPosition = transform.position;

        foreach (Transform waypoint in path)
        {
            Vector3 offset = waypoint.position - carCurrentPosition;
            // Squared distances keep the same ordering as real distances and avoid a square root.
            float distanceBetweenTwo = offset.sqrMagnitude;
            // The strict comparison keeps the first waypoint on ties; with an empty path the
            // method returns null.
            if (distanceBetweenTwo < minDistance)
            {
                minDistance = distanceBetweenTwo;
                minTransform = waypoint;
            }
        }
        return minTransform;
    }
}
