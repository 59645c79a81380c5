/*
 * Handles crossings of the lap line: in KO mode, tagged cars crossing it drive eliminations, and
 * each player crossing records a lap time and can end the race. isIn pairs entry with exit, so
 * once a tagged collider is inside, further entries are ignored until a tagged exit. Both
 * race-ending paths stop the time manager, show the end screen and stop replay recording.
 */
using UnityEngine;

public class LapTrigger : MonoBehaviour
{
    private const string PLAYER_TAG = "Player";

    private const int NO_CARS_LEFT = 1;
    private const int YOU_WIN = 1;
    private const int FIRST_NOT_ACTIVE_LAP = 1;

    [Header("Managers")]
    public GameObject timeManager;
    public GameObject EndGame;

    public Transform aiCars;
    public Transform playerCar;

    private bool isIn;

    public static bool isFinished;
    public static int totalNumberOfLaps;
    /// <summary>
    /// Starts at 0, and the first player crossing only moves it to 1, so lap 1 is counted from that
    /// crossing.
    /// </summary>
    public static int currentLap;
    public static int numberOfCars;

    private void Start()
    {
        currentLap = 0;
        totalNumberOfLaps = TrackSelectionSceneManager.NumberOfLaps;
        isFinished = false;
        isIn = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (isIn == false)
        {
            if (other.tag != "Untagged")
            {
                // Before lap 1 a crossing only marks the car as inside. From then on, each
                // crossing uses up one slot of the per-lap count and adds one to the car's passed
                // count, found on the collider itself or, when its parent has a Lights child, on
                // the parent.
                if (Player.gameMode == GameMode.KO && currentLap >= FIRST_NOT_ACTIVE_LAP)
                {
                    numberOfCars--;
                    if (other.transform.GetComponent<CheckpointManager>() != null)
                    {
                        other.transform.GetComponent<CheckpointManager>().passed++;
                    }
                    else if (other.transform.parent.Find("Lights") != null)
                    {
                        other.transform.parent.GetComponent<CheckpointManager>().passed++;
                    }
                }
                isIn = true;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (isIn)
        {
            // In KO mode, for example, with numberOfCars at 4 the third counted entry brings it to
            // 1, and that car's exit runs the elimination below.
            if (other.tag != "Untagged")
            {
                //this bracket starts only when the last car of the lap has passed
                if (Player.gameMode == GameMode.KO && numberOfCars == NO_CARS_LEFT)
                {
                    // check if its the player lap or not
                    if (currentLap >= FIRST_NOT_ACTIVE_LAP)
                    {

                        // check if there is any car with less passed checkpoints than player and destroy it
                        if (!TryFindAndDestroyLastCar())
                        {
                            // otherwise the player is last, so activate finnish sequence
                            ActivateFinnishSequence();
                        }

                        // Whichever car went out, the global count drops by one, and the per-lap
                        // count is then reloaded from it for the next round.
                        CarGeneratorManager.numberOfCars--;
                    }

                    numberOfCars = CarGeneratorManager.numberOfCars;

                    //check if only one car is left
                    if (CarGeneratorManager.numberOfCars == NO_CARS_LEFT)
                    {
                        ActivateFinnishSequence();
                    }
                }

                isIn = false;
            }
        }

        if (other.tag == PLAYER_TAG && other.transform.parent.tag != "Ghost")
        {
            timeManager.GetComponent<TimeManager>().SetLapTime(currentLap);
            currentLap++;

            // On a circular track the first crossing is the start, so with 3 laps the fourth
            // crossing makes 4 > 3 and ends the race. Otherwise the race ends at the crossing that
            // makes currentLap equal the lap count.
            if (TrackSelectionSceneManager.isTrackCircular && currentLap > totalNumberOfLaps
                || !TrackSelectionSceneManager.isTrackCircular && currentLap == totalNumberOfLaps)
            {
                isFinished = true;
                timeManager.SetActive(false);
                EndGame.SetActive(true);
                EndGameManager.time = TimeManager.rawTime;
                ReplayManager.isRecording = false;
            }

        }
    }

    /// <summary>
    /// Ends the race the same way as a player finish, but records an end time of 0 instead of the
    /// elapsed time.
    /// </summary>
    private void ActivateFinnishSequence()
    {
        isFinished = true;
        timeManager.SetActive(false);
        EndGame.SetActive(true);
        EndGameManager.time = 0;
        ReplayManager.isRecording = false;
    }

    /// <summary>
    /// Picks the first active AI with the fewest passed checkpoints, keeping the earlier one on
    /// ties, and deactivates it only if the player has strictly more. For example, AI counts 5, 3,
    /// 3 against a player count of 4 remove the first car with 3, while a player count of 3 returns
    /// false.
    /// </summary>
    private bool TryFindAndDestroyLastCar()
    {
        Transform lastCar = null;
        for (int i = 0; i < aiCars.childCount; i++)
        {
            if (aiCars.GetChild(i).gameObject.activeSelf)
            {
                lastCar = aiCars.GetChild(i);
                break;
            }
        }

        for (int i = 0; i < aiCars.childCount; i++)
        {
            if (aiCars.GetChild(i).gameObject.activeSelf && lastCar.GetComponent<CheckpointManager>().passed > aiCars.GetChild(i).GetComponent<CheckpointManager>().passed)
            {
                lastCar = aiCars.GetChild(i);
            }
        }

        if (playerCar.GetChild(0).GetComponent<CheckpointManager>().passed > lastCar.GetComponent<CheckpointManager>().passed)
        {
            lastCar.gameObject.SetActive(false);
            return true;
        }

        return false;
    }

}
