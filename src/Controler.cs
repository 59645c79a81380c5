/*
 * Base for car controllers, each providing the Respawn that CarManager calls.
 */
using UnityEngine;

public abstract class Controler : MonoBehaviour
{
    public abstract void Respawn();
}
