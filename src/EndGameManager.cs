using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections;

/// <summary>
/// Resposible for setting up the finnish screen and hadling player input after the finnish line was surpassed.
/// </summary>
public class EndGameManager : MonoBehaviour
{
    /// <summary>
    /// Countdown wait of ending animation.
    /// </summary>
    private const float PRE_ENDGAME_ANIMATION_WAIT = 0.5f;
    /// <summary>
    /// Countdown wait of ending animation of '1'.
    /// </summary>
    private const float ENDGAME_ANIMATION_WAIT = 1f;
    /// <summary>
    /// Flag indicating that the game should be freezed.
    /// </summary>
    private const int FREEZE = 0;
    /// <summary>
    /// Flag indicating the default state of the game; opposite of FREEZE.
    /// </summary>
    private const int UNFREEZE = 1;
    /// <summary>
    /// No points earned case.
    /// </summary>
    private const int NO_POINTS_EARNED = 0;
    /// <summary>
    /// First position flag.
    /// </summary>
    private const int FIRST_POSITION = 1;
    /// <summary>
    /// Second position flag.
    /// </summary>
    private const int SECOND_POSITION = 2;
    /// <summary>
    /// Third position flag.
    /// </summary>
    private const int THIRD_POSITION = 3;
    /// <summary>
    /// Not eliminated flag.
    /// </summary>
    private const int NOT_ELIMINATED = 3;
    /// <summary>
    /// Eliminated last flag.
    /// </summary>
    private const int ELIMINATED_LAST = 2;
    /// <summary>
    /// Eliminated were second to lat flag.
    /// </summary>
    private const int ELIMINATED_PELULTIMATE = 1;
    /// <summary>
    /// Seconds and mili-seconds part of the time-stamp.
    /// </summary>
    private const int MILISECONTS_TO_SECONDS_QUOTIENT = 10;
    /// <summary>
    /// Minutes part of the time-stamp.
    /// </summary>
    private const int MINUTES_TO_SECONDS_QUOTIENT = 60;
    /// <summary>
    /// Id of the menu of modes scene.
    /// </summary>
    private const int MODE_SELECTION_SCENE_ID = 4;
    /// <summary>
    /// Time-stamp format.
    /// </summary>
    private const string TIME_STAM_REGEX = "mm':'ss'.'f";
    /// <summary>
    /// Empty.
    /// </summary>
    private const string EMPTY = "";
    /// <summary>
    /// Time's minute-second separator.
    /// </summary>
    private const char TIME_MINUTES_AND_SECONDS_SEPARATOR = ':';
    /// <summary>
    /// New line character.
    /// </summary>
    private const char NEW_LINE_SEPARATOR = '\n';
    /// <summary>
    /// In track-record splitting sign ('-').
    /// </summary>
    private const char TRACK_RECORD_NAME_SPLIT_SEPARATOR = '-';

    [Header("ButtonInfoText")]
    /// <summary>
    /// Displays reset info.
    /// </summary>
    public GameObject ResetInfoText;

    /// <summary>
    /// Displays replay info.
    /// </summary>
    public GameObject ReplayInfoText;

    /// <summary>
    /// Displays back to menu info.
    /// </summary>
    public GameObject BackToMenuInfoText;

    [Header("Panels")]
    /// <summary>
    /// Main Game UI panel.
    /// </summary>
    public GameObject GameUIPanel;

    /// <summary>
    /// In game replay panel.
    /// </summary>
    public GameObject ReplayPanel;

    /// <summary>
    /// End game panel.
    /// </summary>
    public GameObject EndGamePanel;

    [Header("Finnish Text")]
    /// <summary>
    /// For displayier 'GOOD FINNISH'.
    /// </summary>
    public GameObject GoodFinnish;

    /// <summary>
    /// For displaying 'BAD FINNISH'.
    /// </summary>
    public GameObject BadFinnish;

    [Header("Race Mode Info")]
    /// <summary>
    /// General displayer of race mode info.
    /// </summary>
    public GameObject RaceInfo;

    /// <summary>
    /// Place displayer.
    /// </summary>
    public Text PlaceText;

    /// <summary>
    /// First place displayer.
    /// </summary>
    public Text FirstPlaceText;

    /// <summary>
    /// Second place displayer.
    /// </summary>
    public Text SecondPlaceText;

    /// <summary>
    /// Third place displayer.
    /// </summary>
    public Text ThirdPlaceText;

    /// <summary>
    /// Looser displayer.
    /// </summary>
    public Text LooserPlaceText;

    [Header("K.O. Mode Info")]
    /// <summary>
    /// General displayer of K.O. mode info.
    /// </summary>
    public GameObject KOInfo;

    /// <summary>
    /// Elimination displayer.
    /// </summary>
    public Text EliminationText;

    /// <summary>
    /// Last one to finnish.
    /// </summary>
    public Text NotEliminatedText;

    /// <summary>
    /// Elimination before the finnish displayer.
    /// </summary>
    public Text EliminatedLastText;

    /// <summary>
    /// Elimination as the second to last one.
    /// </summary>
    public Text EliminatedBeforeLastText;

    /// <summary>
    /// Elimination after few laps displayer.
    /// </summary>
    public Text EliminatedTooSoonText;

    [Header("Time Mode Info")]
    /// <summary>
    /// General displayer of time mode info.
    /// </summary>
    public GameObject TimeInfo;

    /// <summary>
    /// Time displayer.
    /// </summary>
    public Text TimeText;

    /// <summary>
    /// Finnish time displayer.
    /// </summary>
    public Text FinnishTime;

    /// <summary>
    /// Looser's (didnt reach first FINNISH_TIME stamp) time displayer.
    /// </summary>
    public Text LooserTime;

    [Header("Points")]
    /// <summary>
    /// Points left in the player's pocket.
    /// </summary>
    public Text Points;

    [Header("Managers")]
    /// <summary>
    /// Object representing CarActivatorManager.
    /// </summary>
    public GameObject CarActivator;
    /// <summary>
    /// Object representing GhostCarManager.
    /// </summary>
    public GameObject GhostCarManager;

    [Header("Image")]
    /// <summary>
    /// For the green bacground colour of the screen.
    /// </summary>
    public Image EndGameImage;

    [Header("Audio")]
    /// <summary>
    /// Game music.
    /// </summary>
    public AudioSource GameMusic;
    /// <summary>
    /// Replay music.
    /// </summary>
    public AudioSource ReplayMusic;

    [Header("Cars")]
    /// <summary>
    /// List of AI cars.
    /// </summary>
    public Transform AICars;

    /// <summary>
    /// Player's car.
    /// </summary>
    public Transform PlayerCar;
    /// <summary>
    /// Passed time tracker for the purpouses of the finnish time mode.
    /// </summary>
    public static double time = 0f;
    /// <summary>
    /// Points to be granted for the race.
    /// </summary>
    private int PointsForRace;
    /// <summary>
    /// Manager for track's data read from an XML file.
    /// </summary>
    private XmlTrackManager xmlTrackManager;
  
    /// <summary>
    /// Runs on start of object lifecycle.
    /// </summary>
    private void Start()
    {
        xmlTrackManager = new XmlTrackManager();
        StartCoroutine(EndGameSequence());
    }
    /// <summary>
    /// Coroutine responsible for the proper wait during the game end animation.
    /// </summary>
    /// <returns>IEnumerator for adding a static wait amounts in the coroutine.</returns>
    private IEnumerator EndGameSequence()
    {
        yield return new WaitForSeconds(PRE_ENDGAME_ANIMATION_WAIT);
        CarActivator.GetComponent<CarActivatorManager>().MuteCars();
        EndGameImage.gameObject.SetActive(true);
        yield return new WaitForSeconds(ENDGAME_ANIMATION_WAIT);
        Time.timeScale = FREEZE;
        GameUIPanel.SetActive(false);
        EndGamePanel.SetActive(true);
        SetEndGamePanelTexts();
    }
    /// <summary>
    /// Initializes the end game panel.
    /// </summary>
    private void SetEndGamePanelTexts()
    {
        SetTimeOrPlaceOrElimination();
        SetPoints();
        SetFinnishText();
        MuteCarAudio();
    }
    /// <summary>
    /// Mutes all cars.
    /// </summary>
    private void MuteCarAudio()
    {
        for (int i = 0; i < AICars.childCount; i++)
        {
            foreach (var item in AICars.GetChild(i).GetComponentsInChildren<AudioSource>())
            {
                item.enabled = false;
            }
        }
        foreach (var item in PlayerCar.GetChild(0).GetComponentsInChildren<AudioSource>())
        {
            item.enabled = false;
        }
    }
    /// <summary>
    /// Sets ending text to either good or bad.
    /// </summary>
    private void SetFinnishText()
    {
        if (PointsForRace != NO_POINTS_EARNED)
        {
            GoodFinnish.SetActive(true);
        }
        else
        {
            BadFinnish.SetActive(true);
        }
    }
    /// <summary>
    /// Sets 'ternary' texts.
    /// </summary>
    private void SetTimeOrPlaceOrElimination()
    {
        switch (Player.gameMode)
        {
            case GameMode.RACE:
                CheckRaceModeForFinnish();
                break;
            case GameMode.TIME:
                CheckTimeModeForFinnish();
                break;
            case GameMode.KO:
                CheckTimeKOModeForFinnish();
                break;
            default:
                break;
        }
    }
     /// <summary>
     /// Determines position in the race and sets the points accordingly.
     /// </summary>
    private void CheckRaceModeForFinnish()
    {
        XmlTrackData trackData = xmlTrackManager.TryGetTrackData(Player.SelectedTrackId);
        RaceInfo.SetActive(true);
        PlaceText.gameObject.SetActive(true);
        switch (PositionManager.position)
        {
            case FIRST_POSITION:
                FirstPlaceText.gameObject.SetActive(true);
                PointsForRace = trackData.RaceMode.First.Item2;
                break;
            case SECOND_POSITION:
                SecondPlaceText.gameObject.SetActive(true);
                PointsForRace = trackData.RaceMode.Second.Item2;
                break;
            case THIRD_POSITION:
                ThirdPlaceText.gameObject.SetActive(true);
                PointsForRace = trackData.RaceMode.Third.Item2;
                break;
            default:
                LooserPlaceText.gameObject.SetActive(true);
                PointsForRace = NO_POINTS_EARNED;
                break;
        }
    }
     /// <summary>
     /// Sets correct finnish time for time mode and sets points accordingly.
     /// </summary>
    private void CheckTimeModeForFinnish()
    {
        XmlTrackData trackData = xmlTrackManager.TryGetTrackData(Player.SelectedTrackId);
        TimeInfo.SetActive(true);
        TimeText.gameObject.SetActive(true);
        FinnishTime.gameObject.SetActive(true);
        FinnishTime.text = TimeSpan.FromSeconds(time).ToString(TIME_STAM_REGEX);
        var timeForOne = ConvertStringToMiliseconds(trackData.TimeMode.First.Item1);
        var timeForTwo = ConvertStringToMiliseconds(trackData.TimeMode.Second.Item1);
        var timeForThree = ConvertStringToMiliseconds(trackData.TimeMode.Third.Item1);
        if (time <= timeForOne)
        {
            PointsForRace = trackData.TimeMode.First.Item2;
        }
        else if (time <= timeForTwo)
        {
            PointsForRace = trackData.TimeMode.Second.Item2;
        }
        else if (time <= timeForThree)
        {
            PointsForRace = trackData.TimeMode.Third.Item2;
        }
        else
        {
            FinnishTime.text = TimeSpan.FromSeconds(time).ToString(TIME_STAM_REGEX);
            PointsForRace = NO_POINTS_EARNED;
        }
    }
     /// <summary>
     /// Determines if the player finnished the game after clearing the field in K.O. mode.
     /// </summary>
    private void CheckTimeKOModeForFinnish()
    {
        XmlTrackData trackData = xmlTrackManager.TryGetTrackData(Player.SelectedTrackId);
        KOInfo.SetActive(true);
        EliminationText.gameObject.SetActive(true);
        float passed = PlayerCar.GetChild(0).GetComponent<CheckpointManager>().passed;
        switch (passed)
        {
            case NOT_ELIMINATED:
                NotEliminatedText.gameObject.SetActive(true);
                PointsForRace = trackData.KOMode.First.Item2;
                break;
            case ELIMINATED_LAST:
                EliminatedLastText.gameObject.SetActive(true);
                PointsForRace = trackData.KOMode.Second.Item2;
                break;
            case ELIMINATED_PELULTIMATE:
                EliminatedBeforeLastText.gameObject.SetActive(true);
                PointsForRace = trackData.KOMode.Third.Item2;
                break;
            default:
                EliminatedTooSoonText.gameObject.SetActive(true);
                PointsForRace = NO_POINTS_EARNED;
                break;
        }
    }
   /// <summary>
   /// Converts time-stamp input into miliseconds.
   /// </summary>
   /// <param name="input">Parsed time (minutes:seconds:mili-seconds).</param>
   /// <returns>Miliseconds-based time depaction.</returns>
    private double ConvertStringToMiliseconds(string input)
    {
        var timeTable = input.Split(TIME_MINUTES_AND_SECONDS_SEPARATOR);
        var minutes = double.Parse(timeTable[0]);
        var seconds = double.Parse(timeTable[1]);
        var milisecondsTable = double.Parse(timeTable[2]);
        return milisecondsTable / MILISECONTS_TO_SECONDS_QUOTIENT + seconds + minutes * MINUTES_TO_SECONDS_QUOTIENT;
    }
    /// <summary>
    /// Sets points at the end of the game to show player's satysfaction.
    /// </summary>
    private void SetPoints()
    {
        Points.text = PointsForRace.ToString();
    }
    /// <summary>
    /// Displays 'Enter replay' on mouse enter of replay button.
    /// </summary>
    public void ReplayEnter()
    {
        ReplayInfoText.SetActive(true);
    }
    /// <summary>
    /// Hides 'Enter replay' on mouse's exit of replay button.
    /// </summary>
    public void ReplayExit()
    {
        ReplayInfoText.SetActive(false);
    }
    /// <summary>
    /// Displays 'Back to menu' on mouse enter of back to menu button.
    /// </summary>
    public void BackToMenuEnter()
    {
        BackToMenuInfoText.SetActive(true);
    }
    /// <summary>
    /// Hides 'Back to menu' on mouse's exit of back ot menu button.
    /// </summary>
    public void BackToMenuExit()
    {
        BackToMenuInfoText.SetActive(false);
    }
    /// <summary>
    /// Backs to the level selection menu.
    /// </summary>
    public void BackToMenu()
    {
        // A K.O. race records no time, so it stores no personal best or track record.
        if (Player.gameMode != GameMode.KO)
        {
            CheckPersonalBest();
            CheckForTrackRecord();
        }
        Player.AddPoints(PointsForRace);
        Time.timeScale = UNFREEZE;
        LapTrigger.currentLap = NO_POINTS_EARNED;
        if (Player.gameMode == GameMode.TIME)
        {
            GhostCarManager.GetComponent<GhostCarManager>().Save();
        }

        ModeSelectionButtonHandler.isBackToMainMenuUsed = true;
        SceneManager.LoadScene(MODE_SELECTION_SCENE_ID);
    }
    /// <summary>
    /// Checks if record was broken.
    /// </summary>
    private void CheckForTrackRecord()
    {
        if (PlayerPrefs.HasKey(Player.SelectedTrackId + TRACK_RECORD_NAME_SPLIT_SEPARATOR + Player.gameMode.ConvertToString()))
        {
            var previousRecord = double.Parse(PlayerPrefs.GetString(Player.SelectedTrackId + TRACK_RECORD_NAME_SPLIT_SEPARATOR + Player.gameMode.ConvertToString()).Split(NEW_LINE_SEPARATOR)[0]);
            if (time < previousRecord)
            {
                if (previousRecord > 1)
                {
                    SetNewRecord();
                }
            }
        }
        else
        {
            SetNewRecord();
        }
    }
    /// <summary>
    /// Sets new track record.
    /// </summary>
    private void SetNewRecord()
    {
        string data = time.ToString() + NEW_LINE_SEPARATOR + Player.Name + NEW_LINE_SEPARATOR + Player.SelectedCarId;
        PlayerPrefs.SetString(Player.SelectedTrackId + TRACK_RECORD_NAME_SPLIT_SEPARATOR + Player.gameMode.ConvertToString(), data);
    }
    /// <summary>
    /// Checks if player achieved personal best.
    /// </summary>
    private void CheckPersonalBest()
    {
        Player.SetNewRecord(time);
    }
    /// <summary>
    /// Displays 'Reset' info on mouse enter of replay button.
    /// </summary>
    public void ResetEnter()
    {
        ResetInfoText.SetActive(true);
    }
    /// <summary>
    /// Hides 'Reset' info on mouse's exit of replay button.
    /// </summary>
    public void ResetExit()
    {
        ResetInfoText.SetActive(false);
    }
    /// <summary>
    /// Handles input for 'back' button in the replay panel.
    /// </summary>
    public void Back()
    {
        GameMusic.Play();
        ReplayMusic.Stop();
        ReplayPanel.SetActive(false);
    }



}
