/*
 * Ranks the player each frame by counting AI cars ahead of it and shows the result as position
 * over total cars. Cars are split in three passes: more laps counts as ahead, equal laps go on to
 * the checkpoint ID comparison, and equal checkpoints go on to distance to the nearest checkpoint.
 * Each pass also sets the max speed quotient of the AI cars it decides, smaller for cars ahead
 * than for cars behind, so every AI gets exactly one quotient per frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PositionManager : MonoBehaviour
{
    private const int CAR_ID = 0;

    private const int DEFAULT_POSSITION = 1;

    private const float BETTER_CAR_TORGUE_QUOTIENT_FOR_LAP = 0.65f;
    private const float BETTER_CAR_TORGUE_QUOTIENT_FOR_CHECKPOINT_PASS = 0.7f;
    private const float BETTER_CAR_TORGUE_QUOTIENT_FOR_CHECKPOINT_DISTANCE = 0.8f;
    private const float WORSE_CAR_TORGUE_QUOTIENT_FOR_LAP = 1.2f;
    private const float WORSE_CAR_TORGUE_QUOTIENT_FOR_CHECKPOINT_PASS = 0.95f;
    private const float WORSE_CAR_TORGUE_QUOTIENT_FOR_CHECKPOINT_DISTANCE = 0.9f;

    private const string POSITION_DISPLAY_SEPARATOR = " / ";

    [Header("CarsLists")]
    public Transform aiCarsList;
    public Transform playerCarList;

    [Header("UI")]
    public GameObject positionDisplay;
    public GameObject wrongTurnPanel;

    private Transform playerCar;
    private List<Transform> aiCars;

    public static int position = 0;

    // Start is called before the first frame update
    private void Start()
    {
        // The AI list is filled once here, so cars deactivated later stay in it and are still
        // ranked.
        aiCars = new List<Transform>();

        // Player
        if (playerCarList.childCount > 0)
        {
            playerCar = playerCarList.GetChild(CAR_ID);
        }

        // AI
        for (int i = 0; i < aiCarsList.childCount; i++)
        {
            aiCars.Add(aiCarsList.GetChild(i));
        }
    }

    // Update is called once per frame
    private void Update()
    {
        PositionOfTheCar();
        // For example, with one car a lap ahead, none ahead on checkpoints, two closer to the
        // checkpoint and numberOfCars at 6, this shows 4 / 6.
        positionDisplay.GetComponent<Text>().text = $"{position}{POSITION_DISPLAY_SEPARATOR}{CarGeneratorManager.numberOfCars}";
    }

    /// <summary>
    /// A car on the player's lap gets no quotient here; a later pass settles it.
    /// </summary>
    private void LapCheck(out List<Transform> sameLap, out List<Transform> betterLap)
    {
        sameLap = new List<Transform>();
        betterLap = new List<Transform>();
        var playerLap = playerCar.gameObject.GetComponent<CheckpointManager>().lap;

        foreach (Transform ai in aiCars)
        {
            var aiCurrLap = ai.gameObject.GetComponent<CheckpointManager>().lap;
            if (playerLap == aiCurrLap)
            {
                sameLap.Add(ai);
            }
            else if (playerLap < aiCurrLap)
            {
                betterLap.Add(ai);
                ai.GetComponent<CarManager>().SetMaxSpeedQuotient(BETTER_CAR_TORGUE_QUOTIENT_FOR_LAP);
            }
            else
            {
                ai.GetComponent<CarManager>().SetMaxSpeedQuotient(WORSE_CAR_TORGUE_QUOTIENT_FOR_LAP);
            }
        }
    }

    /// <summary>
    /// Only cars on the player's lap reach this pass, and a higher checkpointPassedID counts as
    /// ahead.
    /// </summary>
    private void CheckpointPassCheck(List<Transform> sameLap, out List<Transform> sameCheck, out List<Transform> betterCheck)
    {
        var playerCheck = playerCar.gameObject.GetComponent<CheckpointManager>().checkpointPassedID;
        sameCheck = new List<Transform>();
        betterCheck = new List<Transform>();

        foreach (Transform ai in sameLap)
        {
            var aiCurrCheck = ai.gameObject.GetComponent<CheckpointManager>().checkpointPassedID;
            if (playerCheck == aiCurrCheck)
            {
                sameCheck.Add(ai);
            }
            else if (playerCheck < aiCurrCheck)
            {
                betterCheck.Add(ai);
                ai.GetComponent<CarManager>().SetMaxSpeedQuotient(BETTER_CAR_TORGUE_QUOTIENT_FOR_CHECKPOINT_PASS);
            }
            else
            {
                ai.GetComponent<CarManager>().SetMaxSpeedQuotient(WORSE_CAR_TORGUE_QUOTIENT_FOR_CHECKPOINT_PASS);
            }
        }
    }

    private void CheckpointDistanceCheck(List<Transform> sameCheck, out List<Transform> betterDistance)
    {
        betterDistance = new List<Transform>();
        var playerCurrDist = playerCar.gameObject.GetComponent<CheckpointManager>().distanceToNearestCheckPoint;

        foreach (Transform ai in sameCheck)
        {
            var aiCurrDist = ai.gameObject.GetComponent<CheckpointManager>().distanceToNearestCheckPoint;
            // A smaller distance counts as ahead; an equal distance counts as behind the player.
            if (playerCurrDist > aiCurrDist)
            {
                betterDistance.Add(ai);
                ai.GetComponent<CarManager>().SetMaxSpeedQuotient(BETTER_CAR_TORGUE_QUOTIENT_FOR_CHECKPOINT_DISTANCE);
            }
            else
            {
                ai.GetComponent<CarManager>().SetMaxSpeedQuotient(WORSE_CAR_TORGUE_QUOTIENT_FOR_CHECKPOINT_DISTANCE);
            }
        }
    }

    private void PositionOfTheCar()
    {
        // Reset each frame so the counts from the three passes are added to a base of 1.
        position = DEFAULT_POSSITION;

        LapCheck(out List<Transform> sameLap, out List<Transform> betterLap);

        CheckpointPassCheck(sameLap, out List<Transform> sameCheck, out List<Transform> betterCheck);

        CheckpointDistanceCheck(sameCheck, out List<Transform> betterDist);

        position += (betterLap.Count + betterCheck.Count + betterDist.Count);
    }
}
