/*
 * Records the player's car, and the AI cars outside TIME mode, once per physics step, and plays
 * the recording back on demand. Start fills CarsList and CarsRecordsList so index 0 is the player
 * and each later index pairs an AI transform with its node list, and a coroutine appends one
 * CarNode per car until isRecording is cleared. Replay restores the cars, then a playback
 * coroutine steps a shared index per physics step, moving cars, camera, brake flags, slider and
 * time text, and freezes time when it ends or is paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// One sampled car state; time holds the race time for the player and 0 for AI cars.
/// </summary>
public struct CarNode
{
    public Vector3 position;
    public Quaternion rotation;
    public bool isBraking;
    public double time;

    public CarNode(Vector3 pos, Quaternion rot, bool brake, double t)
    {
        this.position = pos;
        this.rotation = rot;
        this.isBraking = brake;
        this.time = t;
    }
}

public class ReplayManager : MonoBehaviour
{
    // CONST
    private const int DEFAULT = 0;
    private const int PLAYER_CAR_ID = 0;
    private const int FREEZE = 0;
    private const int UNFREEZE = 1;
    private const float DISTANCE = -7f;
    private const float HEIGHT = 2f;
    private const string TIME_SPEN_REGEX = "mm':'ss'.'f";

    [Header("Cars")]
    public Transform PlayerCarList;
    public Transform AICarsList;

    [Header("Camera")]
    public Transform Camera;

    [Header("Panels")]
    public GameObject ReplayPannel;

    [Header("Slider")]
    public Slider VideoSlider;

    [Header("Image")]
    public RawImage PlayImage;
    public RawImage StopImage;

    [Header("Text")]
    public Text VideoText;

    [Header("Audio")]
    public AudioSource GameMusic;
    public AudioSource ReplayMusic;

    public static List<List<CarNode>> CarsRecordsList;
    public static bool isRecording;

    private int index;
    private bool isStop;
    private bool areAICarsNeeded;
    /// <summary>
    /// Accumulated from frame time in Update and stamped on each player node.
    /// </summary>
    private double raceTime;

    private List<Transform> CarsList;
    /// <summary>
    /// The running playback, stopped before another starts so only one steps the index.
    /// </summary>
    private Coroutine playback;

    // Start is called before the first frame update
    void Start()
    {
        isRecording = true;
        isStop = false;
        areAICarsNeeded = Player.gameMode != GameMode.TIME;
        CarsRecordsList = new List<List<CarNode>>();
        index = 0;

        Record();
    }

    private void Update()
    {
        raceTime += Time.deltaTime;
    }

    private void Record()
    {
        InitializeCars();
        StartCoroutine(StartRecord());
    }

    private void InitializeCars()
    {
        CarsList = new List<Transform>();

        CarsRecordsList.Add(new List<CarNode>());
        CarsList.Add(PlayerCarList.GetChild(PLAYER_CAR_ID));

        if (areAICarsNeeded)
        {
            for (int i = 0; i < AICarsList.childCount; i++)
            {
                CarsRecordsList.Add(new List<CarNode>());
                CarsList.Add(AICarsList.GetChild(i));
            }
        }
    }

    private void RecordPlayer()
    {
        CarNode newNode;
        newNode.position = CarsList[PLAYER_CAR_ID].position;
        newNode.rotation = CarsList[PLAYER_CAR_ID].rotation;
        newNode.isBraking = CarsList[PLAYER_CAR_ID].GetComponent<InputManager>().isBrake;
        newNode.time = raceTime;

        CarsRecordsList[PLAYER_CAR_ID].Add(newNode);
    }

    private void RecordAI()
    {
        for (int i = 1; i < CarsList.Count; i++)
        {
            CarNode newNode;
            newNode.position = CarsList[i].position;
            newNode.rotation = CarsList[i].rotation;
            newNode.isBraking = CarsList[i].gameObject.GetComponent<CarManager>().isAIBrake;
            newNode.time = DEFAULT;

            CarsRecordsList[i].Add(newNode);
        }
    }

    private IEnumerator StartRecord()
    {
        // Player and AI nodes are added in the same step, so every list grows at the same rate
        // while recording runs.
        while(isRecording)
        {
            RecordPlayer();
            if (areAICarsNeeded)
            {
                RecordAI();
            }

            yield return new WaitForFixedUpdate();
        }
    }


    public void Replay()
    {
        GameMusic.Stop();
        ReplayMusic.Play();

        ReplayPannel.SetActive(true);
        StopImage.gameObject.SetActive(true);
        Camera.gameObject.SetActive(true);

        Time.timeScale = UNFREEZE;

        PrepareCarsToBePlayed();

        // The slider range is in recorded steps, matching the index that playback writes to its
        // value.
        VideoSlider.maxValue = CarsRecordsList[PLAYER_CAR_ID].Count;
        PlayRecord();
    }

    private void PlayRecord()
    {
        // Playback ends by setting timeScale to 0, and with time frozen no fixed update runs, so
        // the WaitForFixedUpdate in the loop would not resume.
        Time.timeScale = UNFREEZE;
        if (playback != null)
        {
            StopCoroutine(playback);
        }
        playback = StartCoroutine(PlayRecordedData());
    }

    private void PrepareCarsToBePlayed()
    {
        CarsList[PLAYER_CAR_ID].GetComponent<AudioSource>().enabled = false;

        for (int i = 1; i < CarsList.Count; i++)
        {
            CarsList[i].GetComponent<AudioSource>().enabled = false;

            // In KO mode eliminated cars were deactivated, so all AI cars are shown again for the
            // replay.
            if (Player.gameMode == GameMode.KO)
            {
                CarsList[i].gameObject.SetActive(true);
            }
        }

        TurnOffAllLights();
    }

    private void TurnOffAllLights()
    {
        foreach (var car in CarsList)
        {
            // Every car is expected to have a child named Lights, and all of that child's children
            // are switched off.
            var lights = car.Find("Lights");

            for (int i = 0; i < lights.childCount; i++)
            {
                lights.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    private IEnumerator PlayRecordedData()
    {
        // Runs while index is below the last node's index and playback isn't paused; with 3 nodes,
        // steps 0 and 1 are shown and the loop exits at 2.
        while (CarsRecordsList[PLAYER_CAR_ID].Count - 1 > index && !isStop)
        {
            CarsList[PLAYER_CAR_ID].position = CarsRecordsList[PLAYER_CAR_ID][index].position;
            CarsList[PLAYER_CAR_ID].rotation = CarsRecordsList[PLAYER_CAR_ID][index].rotation;

            Camera.LookAt(CarsList[PLAYER_CAR_ID]);
            // TransformDirection turns the offset into the car's axes, placing the camera 2 units
            // above and 7 units behind it.
            Camera.transform.position = CarsList[PLAYER_CAR_ID].transform.position + 
                CarsList[PLAYER_CAR_ID].transform.TransformDirection(new Vector3(DEFAULT, HEIGHT, DISTANCE));
            // This replaces the rotation from LookAt, so the camera faces the car's heading rather
            // than the car itself.
            Camera.transform.forward = CarsList[PLAYER_CAR_ID].transform.forward;

            if (CarsRecordsList[PLAYER_CAR_ID][index].isBraking)
            {
                CarsList[PLAYER_CAR_ID].GetComponent<InputManager>().isBrake = true;
            }
            else
            {
                CarsList[PLAYER_CAR_ID].GetComponent<InputManager>().isBrake = false;
            }

            CarsList[PLAYER_CAR_ID].GetComponent<CarManager>().LightsCheck();

            if (areAICarsNeeded)
            {
                for (int i = 1; i < CarsList.Count; i++)
                {
                    // An AI car whose record has no node for this step is hidden instead of moved.
                    if (CarsRecordsList[i].Count > index)
                    {
                        CarsList[i].position = CarsRecordsList[i][index].position;
                        CarsList[i].rotation = CarsRecordsList[i][index].rotation;

                        if (CarsRecordsList[i][index].isBraking)
                        {
                            CarsList[i].gameObject.GetComponent<CarManager>().isAIBrake = true;
                        }
                        else
                        {
                            CarsList[i].gameObject.GetComponent<CarManager>().isAIBrake = false;
                        }

                        CarsList[i].gameObject.GetComponent<CarManager>().LightsCheck();
                    }
                    else
                    {
                        CarsList[i].gameObject.SetActive(false);
                    }
                }
            }
            
            VideoSlider.value = index;
            // The format gives minutes, seconds and tenths, so 75.34 s shows as 01:15.3.
            VideoText.text = TimeSpan.FromSeconds(CarsRecordsList[PLAYER_CAR_ID][index].time).ToString(TIME_SPEN_REGEX);

            index++;
            yield return new WaitForFixedUpdate();
        }
        // Reached on pause as well as at the end, so pausing also freezes the game.
        Time.timeScale = FREEZE;
    }

    /// <summary>
    /// Pausing only sets isStop; the loop sees it at its next check and exits. Resuming starts a
    /// new playback from the current index.
    /// </summary>
    public void PlayOrStop()
    {
        if (isStop)
        {
            StopImage.gameObject.SetActive(true);
            PlayImage.gameObject.SetActive(false);
            isStop = false;
            PlayRecord();
        }
        else
        {
            StopImage.gameObject.SetActive(false);
            PlayImage.gameObject.SetActive(true);
            isStop = true;
        }
    }

    /// <summary>
    /// Shifts the playback position only if it stays within the recording; from index 10,
    /// Rewind(-20) is ignored and Rewind(5) moves to 15. While paused, the change shows once
    /// playback resumes.
    /// </summary>
    public void Rewind(int amount)
    {
        if (index + amount >= 0 && index + amount < CarsRecordsList[PLAYER_CAR_ID].Count)
        {
            index += amount;

        }
    }

    public void Restart()
    {
        index = 0;

        StopImage.gameObject.SetActive(true);
        PlayImage.gameObject.SetActive(false);
        isStop = false;

        PlayRecord();

    }
    
}
