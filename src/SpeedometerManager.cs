/*
 * Drives the dashboard each frame from the first child of playerList: rounded absolute speed, a
 * gear label, and a needle angle proportional to engine RPM.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedometerManager : MonoBehaviour
{
    private const float START_POSITION = -9.76f;
    private const float END_POSITION = -220.93f;
    public int num = 7000;

    public GameObject needle;
    public Text digiSpeed;
    public Text gearBoxText;
    public Transform playerList;

    private GameObject player;
    private float needleSweep;
    private float vehicleRPM;
    private float vehicleSpeed;

    void OnEnable()
    {
        needle.transform.eulerAngles = new Vector3(0, 0, START_POSITION);
        // The car is cached on enable, so the player list must already have its child by then.
        player = playerList.GetChild(0).gameObject;
    }

    void Update()
    {
        vehicleSpeed = player.GetComponent<CarManager>().currentSpeed;
        vehicleRPM = player.GetComponent<CarManager>().engineRPM;
        UpdateNeedle();
    }

    void UpdateNeedle()
    {
        digiSpeed.text = Mathf.RoundToInt(Mathf.Abs(vehicleSpeed)).ToString();
        // Negative speed shows R, exactly zero shows N, and otherwise the label is gearShifter
        // plus one.
        if (player.GetComponent<CarManager>().currentSpeed < 0)
        {
            gearBoxText.text = "R";
        }
        else if (player.GetComponent<CarManager>().currentSpeed == 0)
        {
            gearBoxText.text = "N";
        }
        else
        {
            gearBoxText.text = (player.GetComponent<CarManager>().gearShifter + 1).ToString();
        }
        
        needleSweep = (START_POSITION - END_POSITION);
        float rpmShare = vehicleRPM / num;
        // With num at 7000 and 3500 RPM the share is 0.5, so the needle sits at -9.76 - 0.5 *
        // 211.17 = -115.345 degrees; RPM above num turns it past the end mark.
        float needleRotation = START_POSITION - rpmShare * needleSweep;
        needle.transform.eulerAngles = new Vector3(0, 0, needleRotation);
    }
}
