/*
 * Asset holding editable arrays of animation curves and gradients; TOSTRING labels it by asset
 * name and instance id.
 */
using UnityEngine;

[CreateAssetMenu]
public class CGHolder : ScriptableObject
{
    [Header("Curves", order = 1), Space(8, order = 0)]
    public AnimationCurve[] curves;

    [Header("Gradients", order = 1), Space(8, order = 0)]
    public Gradient[] gradients;

    public string TOSTRING()
    {
        return name + "; id: " + GetInstanceID();
    }

    public void Save()
    {

    }
}
