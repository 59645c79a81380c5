/*
 * Chase camera: on enable it takes PlayerCar's first child as the car and that car's
 * "CameraFollow" child as the anchor, then each physics step eases toward the anchor and looks at
 * the car.
 */
using UnityEngine;

public class CameraControler : MonoBehaviour
{
    private const int PLAYER_CAR_INDEX = 0;

    private const float SPEED = 30f;
    private const string CAMERA_FOLLOW_OBJECT = "CameraFollow";    

    public Transform PlayerCar;

    [HideInInspector] public GameObject Player;
    [HideInInspector] public GameObject CameraFollow;

    public void OnEnable()
    {
        Player = PlayerCar.GetChild(PLAYER_CAR_INDEX).gameObject;
        CameraFollow = Player.transform.Find(CAMERA_FOLLOW_OBJECT).gameObject;        
        transform.rotation = Player.transform.rotation;
    }

    private void FixedUpdate()
    {
        // Inside FixedUpdate deltaTime is the fixed step, so with 0.02 s each step closes 0.6 of
        // the remaining gap.
        transform.position = Vector3.Lerp(transform.position, CameraFollow.transform.position, Time.deltaTime * SPEED);
        transform.LookAt(Player.transform.position);        
    }
}
