/*
 * Keeps the race clock in the static rawTime, shows it each frame, and lists lap times as the lap
 * line reports them. On start it clears the clock and lap panels and loads the stored best time
 * for this track and mode, plus the player's personal best for the track.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class TimeManager : MonoBehaviour
{
    private const string TIME_SPAN_REGEX = "mm':'ss'.'f";

    private const string NOT_RACED_INFO = "Not Raced Yet";
    private const string LAP_KEY = "Lap";

    private const char BLANK = ' ';
    private const char TIME_SEPARATOR = ':';
    private const char NEW_LINE = '\n';
    private const char RECORD_NAME_SEPARATOR = '-';

    [Header("Time Info Texts")]
    public Transform TimePanel;
    public Transform BestPanel;
    public Transform PersonalBestPanel;
    public Transform LapTimes;

    private TimeSpan time;

    public static double rawTime;
    private List<double> timeLaps;
    private double currentLapTime;

    private void Start()
    {
        rawTime = 0;
        timeLaps = new List<double>();
        ClearPanels();
        LoadBestAndPersonalTimes();
    }

    void Update()
    {
        rawTime += Time.deltaTime;
        time = TimeSpan.FromSeconds(rawTime);
        TimePanel.GetComponent<Text>().text = time.ToString(TIME_SPAN_REGEX);
    }

    public void SetLapTime(int lap)
    {
        // The lap-0 call is skipped and leaves the lap base at 0, so crossings at 3.0 s and 65.4 s
        // record Lap1 as 65.4 s. timeLaps gains one entry per call, so lap n sits at index n - 1.
        if (lap > 0)
        {
            timeLaps.Add(rawTime - currentLapTime);
            // Moves the lap base up to the current time.
            currentLapTime += rawTime - currentLapTime;
            var lapKey = $"{LAP_KEY}{lap}:";

            // An empty panel means this is the first line, so no newline is put before it.
            if (LapTimes.GetComponent<Text>().text == "")
            {
                LapTimes.GetComponent<Text>().text = $"{lapKey}{BLANK}{TimeSpan.FromSeconds(timeLaps[lap - 1]).ToString(TIME_SPAN_REGEX)}";
            }
            else
            {
                LapTimes.GetComponent<Text>().text = $"{LapTimes.GetComponent<Text>().text}{NEW_LINE}{lapKey}{BLANK}{TimeSpan.FromSeconds(timeLaps[lap - 1]).ToString(TIME_SPAN_REGEX)}";
            }
        }
    }

    private void ClearPanels()
    {
        TimePanel.GetComponent<Text>().text = "";
        LapTimes.GetComponent<Text>().text = "";
    }

    private void LoadBestAndPersonalTimes()
    {
        //Load Best Time Of Y mode X track
        if (PlayerPrefs.HasKey($"{Player.SelectedTrackId}{RECORD_NAME_SEPARATOR}{Player.gameMode.ConvertToString()}"))
        {
            // The stored value holds lines of seconds, and only the first line is shown as the
            // best time.
            double bestTime = double.Parse(PlayerPrefs.GetString($"{Player.SelectedTrackId}{RECORD_NAME_SEPARATOR}{Player.gameMode.ConvertToString()}")
                .Split(NEW_LINE)[0]);
            BestPanel.GetComponent<Text>().text = TimeSpan.FromSeconds(bestTime).ToString(TIME_SPAN_REGEX);
        }

        //Load Personal Best Time Of X track
        if (Player.trackList.ContainsKey(Player.SelectedTrackId))
        {
            if (Player.trackList[Player.SelectedTrackId] != NOT_RACED_INFO)
            {
                double personalBet = double.Parse(Player.trackList[Player.SelectedTrackId]);
                PersonalBestPanel.GetComponent<Text>().text = TimeSpan.FromSeconds(personalBet).ToString(TIME_SPAN_REGEX);
            }
        }
        else
        {
            // A track missing from the list is passed to UnlockTrack with 0.
            Player.UnlockTrack(Player.SelectedTrackId,0);
        }
    }
}
