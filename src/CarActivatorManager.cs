using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts, mutes or stops the player's car and every AI car, all at once.
/// </summary>
public class CarActivatorManager : MonoBehaviour
{
    //konstanta koja je uskalb sa prefabom 
    //ovaj auto se podrazuamineva da je idiex 0 jer je to idnex
    //igraca u hierarhiji gde prefabovi igraca imaju samo jedno
    //dete, sto je car subojekat a ostali subojekat imaju vise dece.
    private const int PLAYER_CAR_INDEX = 0;

    [Header("Player Car")]
    public Transform PlayerCar;

    [Header("AI Cars")]
    public Transform AICars;

    //metoda za pokretanje auta nakon sekvence dsip-a
    public void StartCars()
    {
        //paljenje
        PlayerCar.GetChild(PLAYER_CAR_INDEX).GetComponent<CarManager>().enabled = true;
        //kao i za aiase 
        for (int i = 0; i < AICars.childCount; ++i)
        {
            AICars.GetChild(i).GetComponent<CarManager>().enabled = true;
        }
    }

    //mutiraj na dsip
    public void MuteCars()
    {
        PlayerCar.GetChild(PLAYER_CAR_INDEX).GetComponent<AudioSource>().enabled = false;
        //kao i za aiase 
        for (int i = 0; i < AICars.childCount; ++i)
        {
            AICars.GetChild(i).GetComponent<AudioSource>().enabled = false;
        }
    }

    //zaustavi
    public void BrakeAllCars()
    {
        PlayerCar.GetChild(PLAYER_CAR_INDEX).GetComponent<Rigidbody>().velocity = Vector3.zero;
        PlayerCar.GetChild(PLAYER_CAR_INDEX).GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        //kao i za aiase 
        for (int i = 0; i < AICars.childCount; ++i)
        {
            AICars.GetChild(i).GetComponent<Rigidbody>().velocity = Vector3.zero;
            AICars.GetChild(i).GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        }
    }


}
