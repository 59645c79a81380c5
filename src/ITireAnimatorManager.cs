using UnityEngine;

/// <summary>
/// Tyre placement that CarManager calls every frame for the front and back wheels.
/// </summary>
public interface ITireAnimatorManager
{
    void RotateTires(Transform[] tires, WheelCollider[] wheels);
    void TiresPositioning(WheelCollider[] wheels, Transform[] tires, float scaleQuotient = 1);
}
