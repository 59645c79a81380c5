/*
 * Stand-in for the Unity engine's physics, not Unity's code and with no dynamics: bodies hold their
 * values and forces change velocity; wheels report rpm from the body's speed and find the ground by
 * raycast; raycasts and trigger enter/exit work on axis-aligned boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public Vector3 centerOfMass;
        public float drag;
        public float mass = 1f;
        public bool useGravity = true;

        /// <summary>
        /// Changes velocity by force / mass over one fixed step.
        /// </summary>
        public void AddForce(Vector3 force)
        {
            // Velocity changes at once here. In Unity, a force with the default ForceMode.Force is
            // applied during the next physics step, so velocity read right after the call is
            // unchanged.
            velocity += force / mass * Time.fixedDeltaTime;
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            // The position is ignored, so no torque or angularVelocity change results, unlike
            // Unity.
            AddForce(force);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// Axis-aligned box from the transform's position and scale.
        /// </summary>
        internal void GetBox(out Vector3 min, out Vector3 max)
        {
            // The box ignores the transform's rotation, whereas Unity's BoxCollider turns with its
            // transform.
            Vector3 middle = transform.TransformPoint(center);
            Vector3 half = Vector3.Scale(size, transform.lossyScale) / 2f;
            half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
            min = middle - half;
            max = middle + half;
        }

        internal bool Usable => enabled && !owner.isAsset && !destroyed && owner.activeInHierarchy;
    }

    public struct WheelFrictionCurve
    {
        public float extremumSlip;
        public float extremumValue;
        public float asymptoteSlip;
        public float asymptoteValue;
        public float stiffness;
    }

    public struct WheelHit
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider collider;
        public float forwardSlip;
        public float sidewaysSlip;
    }

    public class WheelCollider : Collider
    {
        public float motorTorque;
        public float brakeTorque;
        public float steerAngle;
        public float radius = 0.5f;
        public float suspensionDistance = 0.3f;
        public WheelFrictionCurve forwardFriction;
        public WheelFrictionCurve sidewaysFriction;

        private Vector3 WheelForward => Quaternion.AngleAxis(steerAngle, transform.up) * transform.forward;

        /// <summary>
        /// Revolutions per minute from the attached body's speed along the wheel's forward axis.
        /// </summary>
        public float rpm
        {
            get
            {
                Rigidbody body = GetComponentInParent<Rigidbody>();
                float speed = body == null ? 0f : Vector3.Dot(body.velocity, WheelForward);
                // For example, radius 0.5 and 10 m/s along the wheel gives 10 / π × 60 ≈ 191 rpm.
                // motorTorque and brakeTorque have no effect here, unlike Unity, where rpm comes
                // from the simulated wheel spin.
                return speed / (2f * Mathf.PI * radius) * 60f;
            }
        }

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            // Only steering is applied, whereas Unity's pose also includes suspension travel and
            // the wheel's spin.
            quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
        }

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = new WheelHit();
            if (!Physics.Raycast(transform.position, -transform.up, out RaycastHit ground, radius + suspensionDistance))
            {
                return false;
            }
            hit.point = ground.point;
            hit.normal = ground.normal;
            // forwardSlip and sidewaysSlip stay 0, whereas Unity fills them from its tire
            // simulation.
            hit.collider = ground.collider;
            return true;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        /// <summary>
        /// The hit body's transform, else the collider's.
        /// </summary>
        public Transform transform => (collider.GetComponentInParent<Rigidbody>()?.transform) ?? collider.transform;
    }

    public static class Physics
    {
        private static readonly HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

        /// <summary>
        /// The nearest enabled box along the ray within maxDistance; a box holding the origin is
        /// not hit.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (BoxCollider box in Engine.boxes.Where(b => b.Usable))
            {
                box.GetBox(out Vector3 min, out Vector3 max);
                if (Inside(origin, min, max) || !Enter(origin, dir, min, max, out float distance, out Vector3 normal))
                {
                    continue;
                }
                if (distance <= maxDistance && distance < best)
                {
                    best = distance;
                    hitInfo = new RaycastHit { point = origin + dir * distance, normal = normal, distance = distance, collider = box };
                }
            }
            return best < float.PositiveInfinity;
        }

        private static bool Inside(Vector3 p, Vector3 min, Vector3 max)
        {
            return p.x > min.x && p.x < max.x && p.y > min.y && p.y < max.y && p.z > min.z && p.z < max.z;
        }

        private static bool Enter(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, out float distance, out Vector3 normal)
        {
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            normal = Vector3.zero;
            float[] o = { origin.x, origin.y, origin.z };
            float[] d = { dir.x, dir.y, dir.z };
            float[] lo = { min.x, min.y, min.z };
            float[] hi = { max.x, max.y, max.z };
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Abs(d[axis]) < 1e-8f)
                {
                    if (o[axis] < lo[axis] || o[axis] > hi[axis])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[axis] - o[axis]) / d[axis];
                float t2 = (hi[axis] - o[axis]) / d[axis];
                float sign = -1f;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                    sign = 1f;
                }
                if (t1 > near)
                {
                    near = t1;
                    normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
                }
                far = MathF.Min(far, t2);
            }
            distance = near;
            return near <= far && near >= 0f;
        }

        /// <summary>
        /// After each fixed step: OnTriggerEnter when a trigger box begins to overlap another box,
        /// OnTriggerExit when they part, sent to the trigger's object.
        /// </summary>
        internal static void CheckTriggers()
        {
            BoxCollider[] live = Engine.boxes.Where(b => b.Usable).ToArray();
            touching.RemoveWhere(pair => !pair.Item1.Usable || !pair.Item2.Usable || !pair.Item1.isTrigger);
            foreach (BoxCollider trigger in live.Where(b => b.isTrigger))
            {
                trigger.GetBox(out Vector3 min, out Vector3 max);
                foreach (BoxCollider other in live.Where(b => b.gameObject != trigger.gameObject))
                {
                    other.GetBox(out Vector3 otherMin, out Vector3 otherMax);
                    bool overlap = min.x <= otherMax.x && max.x >= otherMin.x && min.y <= otherMax.y
                        && max.y >= otherMin.y && min.z <= otherMax.z && max.z >= otherMin.z;
                    if (overlap && touching.Add((trigger, other)))
                    {
                        // Unlike Unity, no Rigidbody is needed on either object, only the
                        // trigger's object receives the message, and OnTriggerStay is never sent.
                        SendAll(trigger.gameObject, "OnTriggerEnter", other);
                    }
                    else if (!overlap && touching.Remove((trigger, other)))
                    {
                        SendAll(trigger.gameObject, "OnTriggerExit", other);
                    }
                }
            }
        }

        private static void SendAll(GameObject target, string message, Collider other)
        {
            foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
            {
                Engine.Send(behaviour, message, other);
            }
        }

        internal static void Reset()
        {
            touching.Clear();
        }
    }
}
