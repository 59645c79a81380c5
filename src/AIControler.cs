/*
 * Drives a computer car: Start turns the component off for human drivers and loads the waypoint
 * list. Steer points the front wheels at the current waypoint with unequal wheel angles, advances
 * the waypoint index and picks a brake force. Accelarate applies that force as brake torque.
 * ObsticaleAvoidence casts rays from both front corners, sums a signed steering weight and may
 * override both steering and braking. Respawn puts a stuck car back on the path after a timed
 * wait.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIControler : AbstractAIControler
{
    private const string TERRAIN_TAG = "Terrain";
    private const string TRIGGER = "Trigger";
    private const string WAYPOINT_PATH_NAME = "Path";
    private const string TRACK_FEATURES_NAME = "TracksFeatures";
    private const string LIGHTS_NAME = "Lights";
    private const double DISTANCE = 20;

    private const float BIG_BRAKE_FORCE = 2500;
    private const float SOFT_BRAKE_FORCE = 1000;
    private const float IS_REVERSING = -1;
    private const float NONE = 0f;
    private const float MAX_RADIANS = 2 * Mathf.PI;
    private const float SENSEOR_LENGHT = 3f;
    private const float RESPAWN_WAIT = 3f;
    private const float STEER_SENSITIVITY = 0.7f;
    private const float OBSTICALE_NEAR = 1.5f;
    private const float CLOSE_OBSTICALE_DISTANCE = 2f;

    private const float SOFT_AVOIDING = 0.125f;
    private const float MIDDLE_AVOIDING = 0.25f;
    private const float BIG_AVOIDING = 0.75f;

    private const float STEER_ANGLE = 20f;
    private const float SENSOR_START_OFFSET = 2f;
    private const float SENSOR_LENGTH_OFFSET = 2f;
    private const float NONE_ZERO_SENSOR_LENGTH = 1f;

    private const float WHEEL_BASE = 2.55f;
    private const float REAR_TRACK = 1f;

    private const int FIRST = 0;
    private const int SECOND = 1;
    private const int NEXT_WAYPOINT = 2;
    private const int LEFT = -1;
    private const int RIGHT = 1;

    /// <summary>
    /// Waypoints in driving order; stays empty when no track root or "Path" child is found, and
    /// Steer and Respawn index it assuming it is not empty.
    /// </summary>
    private List<Transform> path;
    /// <summary>
    /// Index of the waypoint being driven toward; Steer moves it forward two at a time and resets
    /// it to 0 past the end.
    /// </summary>
    private int currentWaypoint;

    private float avoidSensitivity;
    private float currentSpeed;
    private float currentSteerAngle;
    private float respawnCounter;
    /// <summary>
    /// Brake torque last chosen by Steer or ObsticaleAvoidence; Accelarate writes it to every
    /// wheel, so it holds until one of them changes it.
    /// </summary>
    private float brakeForce;
    private bool isBrake;

    /// <summary>
    /// Turning radius behind the inner and outer wheel angles in Steer.
    /// </summary>
    [HideInInspector] private float radius = 6f;
    [HideInInspector] public float steerSpeed = 4f;

    [Header("Sensors info")]
    public float frontSensorPosition;
    public float frontSideSensorPositionOffset;
    public float frontSideSensorAngle;

    public void Start()
    {
        // Disabling does not end Start, so the path is still loaded for human cars.
        if (transform.GetComponent<CarManager>().typeOfDriver == TypeOfDriver.PLAYER)
        {
            enabled = false;
        }

        GetPath();
    }

    private void GetPath()
    {
        path = new List<Transform>();

        Transform parent = FindParent();
        if (parent != null)
        {
            Transform waypoints = parent.Find(WAYPOINT_PATH_NAME);

            if (waypoints != null)
            {
                // The TrackPath component supplies the ordered waypoints.
                path = waypoints.GetComponent<TrackPath>().GetPath();
            }
        }
    }

    /// <summary>
    /// Climbs to the top of the hierarchy, then returns the root's own Transform if its name
    /// contains "TracksFeatures", otherwise null; GetComponents&lt;Transform&gt; on the root yields
    /// only that root's Transform.
    /// </summary>
    private Transform FindParent()
    {
        Transform currentParent = transform;

        while (currentParent.parent != null)
        {
            currentParent = currentParent.parent;
        }

        foreach (Transform childTransform in currentParent.GetComponents<Transform>())
        {
            if (childTransform.name.Contains(TRACK_FEATURES_NAME))
            {
                return childTransform;
            }
        }

        return null;
    }

    /// <summary>
    /// Applies torque to every wheel only while under the limit for the torque's sign; reverse
    /// speed is negative, so it is negated before comparing with topReverseSpeed. The brake torque
    /// from the last Steer or avoidance call goes on at the same time.
    /// </summary>
    public override void Accelarate(int topSpeed, int topReverseSpeed, float currentSpeed, float tourge)
    {
        isBrake = false;
        this.currentSpeed = currentSpeed;

        foreach (WheelCollider wheel in GetComponent<CarManager>().wheels)
        {
            if ((tourge >= 0 && currentSpeed <= topSpeed) || (tourge < 0 && currentSpeed * IS_REVERSING <= topReverseSpeed))
            {
                wheel.motorTorque = tourge;
                wheel.brakeTorque = brakeForce;
            }
            else
            {
                // Over the limit only the motor torque is cut; brake torque keeps its previous
                // value.
                wheel.motorTorque = NONE;
            }
        }
    }

    /// <summary>
    /// Has to be called every frame while the car needs respawning: it adds up frame time, acts
    /// once 3 s have built up, then resets the counter.
    /// </summary>
    public override void Respawn()
    {        
        respawnCounter += Time.deltaTime;

        if (respawnCounter >= RESPAWN_WAIT)
        {
            Vector3 direction = new Vector3();

            // The car lands on the waypoint before the current one, or on the last waypoint when
            // the current index is 0, and faces the current one; e.g. with current index 4 it is
            // placed on waypoint 3 facing waypoint 4.
            if (currentWaypoint == NONE)
            {
                transform.position = path[path.Count - SECOND].position;
            }
            else
            {
                transform.position = path[currentWaypoint - SECOND].position;
            }

            direction = path[currentWaypoint].position - transform.position;

            Vector3.RotateTowards(transform.forward, direction, MAX_RADIANS, NONE);
            transform.rotation = Quaternion.LookRotation(direction);

            respawnCounter = NONE;
        }
    }


    /// <summary>
    /// The brake test below uses the currentSteerAngle argument, not the field; the field only
    /// feeds AvoidSteer.
    /// </summary>
    public override void Steer(float maxSteerAngle, float currentSteerAngle, out bool isAIBrake)
    {
        // Waypoint flattened to the car's height in car-local space, so the arrival check measures
        // horizontal distance only.
        Vector3 nextWaypointPosition = transform.InverseTransformPoint(new Vector3(path[currentWaypoint].position.x, transform.position.y, path[currentWaypoint].position.z));
        Vector3 nextWaypointDirection = transform.InverseTransformPoint(path[currentWaypoint].position);
        nextWaypointDirection /= nextWaypointDirection.magnitude;

        WheelCollider[] wheels = GetComponent<CarManager>().frontWheels;
        // direction is the local x of the unit vector toward the waypoint, from -1 (fully left) to
        // 1 (fully right), and scales the wheel angle.
        float direction = nextWaypointDirection.x / nextWaypointDirection.magnitude;

        // The two wheels get atan(wheel base / (radius ± half track)); with radius 6 these are
        // about 21.4° and 24.9°, so direction 0.5 gives about 10.7° and 12.4°. For positive
        // direction wheel 0 gets the smaller angle, for negative the two swap.
        if (direction > NONE)
        {
            wheels[FIRST].steerAngle = Mathf.Rad2Deg * Mathf.Atan(WHEEL_BASE / (radius + (REAR_TRACK / 2))) * direction;
            wheels[SECOND].steerAngle = Mathf.Rad2Deg * Mathf.Atan(WHEEL_BASE / (radius - (REAR_TRACK / 2))) * direction;
        }
        else if (direction < NONE)
        {
            wheels[FIRST].steerAngle = Mathf.Rad2Deg * Mathf.Atan(WHEEL_BASE / (radius - (REAR_TRACK / 2))) * direction;
            wheels[SECOND].steerAngle = Mathf.Rad2Deg * Mathf.Atan(WHEEL_BASE / (radius + (REAR_TRACK / 2))) * direction;
        }
        else
        {
            wheels[FIRST].steerAngle = NONE;
            wheels[SECOND].steerAngle = NONE;
        }

        // Within 20 units the index jumps by two, skipping one waypoint; an index past the end is
        // reset to 0 below, not carried over.
        if (nextWaypointPosition.magnitude <= DISTANCE)
        {
            currentWaypoint = currentWaypoint + NEXT_WAYPOINT;
        }

        // Brakes with 2500 when wheel 0 needs more than 70% of the given steer angle; e.g. with 30
        // passed in, any wheel angle above 21° brakes.
        if (currentSteerAngle * STEER_SENSITIVITY < Mathf.Abs(wheels[FIRST].steerAngle))
        {
            brakeForce = BIG_BRAKE_FORCE;
            isAIBrake = true;
        }
        else
        {
            brakeForce = NONE;
            isAIBrake = false;
        }

        if (currentWaypoint >= path.Count)
        {
            currentWaypoint = FIRST;
        }
    }

    /// <summary>
    /// Returns whether any sensor reacted; isAIBrake starts false and the last sensor that decides
    /// sets it, while brakeForce is left as it was when none decides.
    /// </summary>
    public override bool ObsticaleAvoidence(out bool isAIBrake)
    {
        bool avoiding = false;
        avoidSensitivity = NONE;

        RaycastHit hit;
        Vector3 sensorStartPosition = transform.position;

        sensorStartPosition += transform.forward * frontSensorPosition;
        // sensorLength = 2 / (own speed + 1), so rays shorten as speed rises: at speed 0 it is 2
        // (front rays reach 6 units), at speed 3 it is 0.5 (1.5 units). Values above 1.5, i.e.
        // speeds below 1/3, count as far.
        float sensorLength = SENSOR_LENGTH_OFFSET * (NONE_ZERO_SENSOR_LENGTH / (GetComponent<CarManager>().currentSpeed + NONE_ZERO_SENSOR_LENGTH));
        isAIBrake = false;

        // Right front corner first.
        sensorStartPosition += transform.right * frontSideSensorPositionOffset;
        if (Physics.Raycast(sensorStartPosition, transform.forward, out hit, SENSEOR_LENGHT * sensorLength))
        {
            if (!hit.transform.tag.Equals(TERRAIN_TAG) && !hit.transform.tag.Equals(TRIGGER))
            {
                float speed = NONE;
                // The hit object's speed comes from its CarManager, or from its parent's when the
                // parent has a "Lights" child; anything else counts as speed 0.
                if (hit.collider.gameObject.GetComponent<CarManager>() != null)
                {
                    speed = hit.collider.gameObject.GetComponent<CarManager>().currentSpeed;
                }
                else if (hit.collider.transform.parent != null && hit.collider.transform.parent.Find(LIGHTS_NAME) != null)
                {
                    speed = hit.collider.transform.parent.GetComponent<CarManager>().currentSpeed;
                }

                // Only something at least as fast as this car makes it steer away; a slower one
                // clears the brake instead.
                if (GetComponent<CarManager>().currentSpeed <= speed)
                {
                    avoiding = true;
                    // Right-side hits push the weight negative: -0.25 while far, -0.75 plus a 1000
                    // brake when near.
                    if (sensorLength > OBSTICALE_NEAR)
                    {
                        avoidSensitivity -= MIDDLE_AVOIDING;
                    }
                    else
                    {
                        avoidSensitivity -= BIG_AVOIDING;

                        brakeForce = SOFT_BRAKE_FORCE;
                        isAIBrake = true;
                    }
                }
                else
                {
                    brakeForce = NONE;
                    isAIBrake = false;
                }

                Debug.DrawLine(sensorStartPosition, hit.point);
            }
        }
        else if (Physics.Raycast(sensorStartPosition, Quaternion.AngleAxis(frontSideSensorAngle, transform.up) * transform.forward, out hit, OBSTICALE_NEAR))
        {
            if (!hit.transform.tag.Equals(TERRAIN_TAG) && !hit.transform.tag.Equals(TRIGGER) && hit.distance < CLOSE_OBSTICALE_DISTANCE)
            {
                avoiding = true;
                avoidSensitivity -= SOFT_AVOIDING;
                Debug.DrawLine(sensorStartPosition, hit.point);
            }
        }

        // Moves the start to the mirrored left corner, twice the offset across; left sensors add
        // the same weights with positive sign, so equal hits on both sides cancel.
        sensorStartPosition -= transform.right * frontSideSensorPositionOffset * SENSOR_START_OFFSET;
        if (Physics.Raycast(sensorStartPosition, transform.forward, out hit, SENSEOR_LENGHT * sensorLength))
        {
            if (!hit.transform.tag.Equals(TERRAIN_TAG) && !hit.transform.tag.Equals(TRIGGER))
            {
                float speed = NONE;
                if (hit.collider.gameObject.GetComponent<CarManager>() != null)
                {
                    speed = hit.collider.transform.GetComponent<CarManager>().currentSpeed;
                }
                else if (hit.collider.transform.parent != null && hit.collider.transform.parent.Find(LIGHTS_NAME) != null)
                {
                    speed = hit.collider.transform.parent.GetComponent<CarManager>().currentSpeed;
                }

                if (GetComponent<CarManager>().currentSpeed <= speed)
                {
                    avoiding = true;
                    if (sensorLength > OBSTICALE_NEAR)
                    {
                        avoidSensitivity += MIDDLE_AVOIDING;
                    }
                    else
                    {
                        avoidSensitivity += BIG_AVOIDING;
                        brakeForce = SOFT_BRAKE_FORCE;
                        isAIBrake = true;
                    }
                }
                else
                {
                    brakeForce = NONE;
                    isAIBrake = false;
                }

                Debug.DrawLine(sensorStartPosition, hit.point);
            }
        }
        else if (Physics.Raycast(sensorStartPosition, Quaternion.AngleAxis(-frontSideSensorAngle, transform.up) * transform.forward, out hit, OBSTICALE_NEAR))
        {
            if (!hit.transform.tag.Equals(TERRAIN_TAG) && !hit.transform.tag.Equals(TRIGGER) && hit.distance < CLOSE_OBSTICALE_DISTANCE)
            {
                avoiding = true;
                avoidSensitivity += SOFT_AVOIDING;
                Debug.DrawLine(sensorStartPosition, hit.point);
            }
        }

        // A zero sum means nothing reacted or both sides cancelled; then a fixed 3-unit straight
        // ray from the left corner decides, and a hit turns fully to the side, left or right of
        // the car itself, that the hit normal points to and brakes hard.
        if (avoidSensitivity == NONE)
        {
            if (Physics.Raycast(sensorStartPosition, transform.forward, out hit, SENSEOR_LENGHT))
            {
                if (!hit.transform.tag.Equals(TERRAIN_TAG) && !hit.transform.tag.Equals(TRIGGER))
                {
                    avoiding = true;
                    avoidSensitivity += (Vector3.Dot(hit.normal, transform.right) < 0) ? LEFT : RIGHT;
                    Debug.DrawLine(sensorStartPosition, hit.point);

                    brakeForce = BIG_BRAKE_FORCE;
                    isAIBrake = true;
                }
                else
                {
                    brakeForce = NONE;
                    isAIBrake = false;
                }
            }
        }

        if (avoiding)
        {
            // Target angle is weight × 20°, e.g. a single near right-front hit gives -0.75 × 20 =
            // -15°.
            currentSteerAngle = avoidSensitivity * STEER_ANGLE;
            AvoidSteer();
        }

        return avoiding;
    }

    /// <summary>
    /// Eases each front wheel toward the target instead of snapping: each call closes deltaTime ×
    /// steerSpeed of the gap, about 0.067 at 60 frames per second with steerSpeed 4.
    /// </summary>
    private void AvoidSteer()
    {
        WheelCollider[] wheels = GetComponent<CarManager>().frontWheels;

        foreach (WheelCollider wheel in wheels)
        {
            wheel.steerAngle = Mathf.Lerp(wheel.steerAngle, currentSteerAngle, Time.deltaTime * steerSpeed);
        }
    }
}
