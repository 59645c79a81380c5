using UnityEngine;

/// <summary>
/// Light switching that CarManager calls every frame with the car's Lights child.
/// </summary>
public interface ILightManager
{
    void BrakeLightsOFF(Transform Lights);
    void BrakeLightsON(Transform Lights);
    void FrontLights(Transform Lights);
    void ReverseLightsOFF(Transform Lights);
    void ReverseLightsON(Transform Lights);
}
