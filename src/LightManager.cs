/*
 * Switches a car's lights by name. Each method scans the direct children of the given Lights
 * transform and turns on or off those whose name contains a prefix; CarManager calls these every
 * frame with its Lights child.
 */
using UnityEngine;

public class LightManager : MonoBehaviour, ILightManager
{
    #region KeyWords

    private const string BRAKE_LIGHTS_PREFIX = "Brake";
    private const string REVESRE_LIGHTS_PREFIX = "Reverse";
    private const string FRONT_LIGHTS_PREFIX = "Front";
    #endregion KeyWords

    public void BrakeLightsOFF(Transform Lights)
    {
        for (int i = 0; i < Lights.childCount; i++)
        {
            // Contains matches the prefix anywhere in the name and is case-sensitive, so a child
            // whose name holds two prefixes is switched by both.
            if (Lights.GetChild(i).name.Contains(BRAKE_LIGHTS_PREFIX))
            {
                Lights.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
    public void BrakeLightsON(Transform Lights)
    {
        for (int i = 0; i < Lights.childCount; i++)
        {
            if (Lights.GetChild(i).name.Contains(BRAKE_LIGHTS_PREFIX))
            {
                Lights.GetChild(i).gameObject.SetActive(true);
            }
        }
    }

    public void FrontLights(Transform Lights)
    {
        for (int i = 0; i < Lights.childCount; i++)
        {
            if (Lights.GetChild(i).name.Contains(FRONT_LIGHTS_PREFIX))
            {
                // Each front light flips on its own, so lights that start out of step stay out of
                // step.
                if (Lights.GetChild(i).gameObject.active)
                {
                    Lights.GetChild(i).gameObject.SetActive(false);
                }
                else
                {
                    Lights.GetChild(i).gameObject.SetActive(true);
                }

            }
        }
    }

    public void ReverseLightsOFF(Transform Lights)
    {
        for (int i = 0; i < Lights.childCount; i++)
        {
            if (Lights.GetChild(i).name.Contains(REVESRE_LIGHTS_PREFIX))
            {
                Lights.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    public void ReverseLightsON(Transform Lights)
    {
        for (int i = 0; i < Lights.childCount; i++)
        {
            if (Lights.GetChild(i).name.Contains(REVESRE_LIGHTS_PREFIX))
            {
                Lights.GetChild(i).gameObject.SetActive(true);
            }
        }
    }
}
