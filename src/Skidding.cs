using UnityEngine;

/// <summary>
/// Tyre component of a car; CarManager switches it off on a ghost car.
/// </summary>
public class Skidding : MonoBehaviour
{
}
