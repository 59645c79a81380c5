/*
 * Copies named input axes and buttons each frame into properties that car components read. Once
 * LapTrigger.isFinished is set, updates stop and every value stays at its last reading.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    #region KeyWords
    private const string POWER = "Power";
    private const string STEERING = "Steering";
    private const string BRAKE = "Brake";
    private const string HAND_BRAKE = "Hand Brake";
    private const string RESPAWN = "Respawn";
    private const string QUICK_CAM = "Quick Camera";
    private const string LIGHTS = "Front Lights";
    #endregion KeyWords

    public float power { get; private set; }
    public float steer { get; private set; }
    public bool isBrake { get; set; }
    public bool isHandBrake { get; private set; }
    public bool isPower { get; private set; }
    public bool isFrontLights { get; private set; }
    public bool isQuickCam { get; private set; }
    public bool isRespawn { get; private set; }

    void Update()
    {
        if (!LapTrigger.isFinished)
        {
            power = Input.GetAxis(POWER);
            steer = Input.GetAxis(STEERING);
            isHandBrake = Input.GetButton(HAND_BRAKE);
            isBrake = Input.GetButton(BRAKE);
            // Power is read both as an axis and as a button under the same name.
            isPower = Input.GetButton(POWER);
            // True only on the frame the button goes down, so readers toggle once per press.
            isFrontLights = Input.GetButtonDown(LIGHTS);
            isRespawn = Input.GetButton(RESPAWN);
            isQuickCam = Input.GetButton(QUICK_CAM);
        }
    }
}
