/*
 * Places the visible tyre meshes to match their wheel colliders. It can copy a collider's full
 * world pose, set only the steer yaw, or rest each tyre on the ground found by a raycast. The tire
 * and wheel arrays are paired by index, so tires must be at least as long as wheels.
 */
using UnityEngine;

public class TireAnimatorManager : MonoBehaviour, ITireAnimatorManager
{    
    public void RotateTires(Transform[] tires, WheelCollider[] wheels)
    {
        Vector3 position = Vector3.zero;
        Quaternion quaternion = Quaternion.identity;
        for (int i = 0; i < wheels.Length; i++)
        {
            // The world pose includes suspension travel and wheel spin, so the mesh rolls and
            // bounces with the collider.
            wheels[i].GetWorldPose(out position,out quaternion);
            tires[i].transform.position = position;
            tires[i].transform.rotation = quaternion;
        }
    }

    public void SteerTires(Transform[] tires, float steerAngle)
    {
        foreach (Transform tire in tires)
        {
            // Only the local Y angle is replaced; the X (rolling) and Z angles are kept.
            tire.localEulerAngles = new Vector3(tire.localEulerAngles.x, steerAngle, tire.localEulerAngles.z);
        }
    }

    public void TiresPositioning(WheelCollider[] wheels, Transform[] tires, float scaleQuotient = 1)
    {
        RaycastHit hit;
        Vector3 wheelPosition = new Vector3();

        for (int i = 0; i < wheels.Length; i++)
        {
            // The ray reaches only radius plus suspension travel below the wheel, the furthest the
            // tyre can hang.
            if (Physics.Raycast(wheels[i].transform.position, -wheels[i].transform.up, out hit, wheels[i].radius + wheels[i].suspensionDistance))
            {
                // Sets the tyre centre one scaled radius above the contact point: with radius 0.4,
                // scale 1 and a hit at y = 0, the tyre ends up at y = 0.4.
                wheelPosition = hit.point + wheels[i].transform.up * wheels[i].radius * scaleQuotient;
            }
            else
            {
                // With no ground in reach, the tyre hangs at full suspension drop below the
                // collider.
                wheelPosition = wheels[i].transform.position - (wheels[i].transform.up * wheels[i].suspensionDistance * scaleQuotient);
            }
            tires[i].position = wheelPosition;
        }
    }  
}
