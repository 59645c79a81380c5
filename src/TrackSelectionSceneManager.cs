using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Shows the selected track's lock state, rewards, lap count and record, and handles buying a track
/// with points.
/// </summary>
public class TrackSelectionSceneManager : MonoBehaviour
{
    private const string EMPTY = "";
    private const string ARROW = " ->";
    private const string PLACE_INFO_PREFIX = "Place";
    private const string CAR_NAME_SEPARATOR = "-";
    private const string EMPTY_TIME = "--:--:--";
    private const string EMPTY_NAME = "--------";
    private const string TIME_SPAN_REGEX = "mm':'ss'.'f";

    private const char BACKSLASH_KEY = '/';
    private const char NEW_LINE_KEY = '\n';

    private const int CAR_SELECTION_SCENE_ID = 5;

    private const int CIRCULAR_TRACK_NUMBER_OF_LAPS = 3;
    private const int NON_CIRCULAR_TRACK_NUMBER_OF_LAPS = 1;

    //pomocna promerljiva da se inkrementira number of laps za ko mod
    private const int KO_MODE_LAP_BONUS = 1;
    private const int NO_BONUS = 0;

    private const int LENGHT_OF_RECORD_INFORMATION = 3;

    [Header("Panels")]
    public GameObject LockPanel;
    public GameObject UnlockPanel;
    public GameObject SuccessPanel;
    public GameObject FailPanel;
    public GameObject KOModeWarningPanel;

    [Header("Track Info Text")]
    public Text ModeText;
    public Text firstPlaceText;
    public Text secondPlaceText;
    public Text thirdPlaceText;
    public Text firstPlacePointsText;
    public Text secondPlacePointsText;
    public Text thirdPlacePointsText;

    [Header("Track Lap Text")]
    public Text LapText;

    [Header("Track Record Text")]
    public Text PlayerNameText;
    public Text PlayerTimeText;
    public Text PlayerCarText;

    [Header("Handlers")]
    public GameObject TrackSelectionHandler;

    [Header("Lock Image")]
    public GameObject LockImage;

    [Header("Lock Text")]
    public Text LockPriceText;

    [Header("Buttons")]
    public Button RaceButton;
    
    

    //podaci o trenutnoj stazi php najbolji igrac
    public static XmlTrackData TrackData;
    //number of laps se postavlja po izabranoj stazi u slucaju da se izabere ko mode
    public static int NumberOfLaps;

    //provera da li je track janski zog od number oflaps
    public static bool isTrackCircular;

    //manager za staze(pristuo XML fajlu sa informacijama)
    private static XmlTrackManager XmlTrackManager;

    private void Awake()
    {
        XmlTrackManager = new XmlTrackManager();
    }

    //update button-a u sladu sa prihodima i rashodima
    private void Update()
    {
        // Only an unlocked track can be raced, and in KO mode only a circular one.
        RaceButton.interactable = Player.IsTrackUnlocked(TrackData.Name) && ( TrackData.isTrackCircular || Player.gameMode != GameMode.KO);   
    }

    //metoda se poziva da se sve fili-e u skladum sa izmenama iz slider-a. ema skladu sa promenom stazu
    public void NextTrack()
    {
        //alocisrajbu hendlera
        Player.SelectedTrackId = TrackSelectButtons.TrackName;

        TrackData = XmlTrackManager.TryGetTrackData(TrackSelectButtons.TrackName);

        //fill info
        isTrackCircular = TrackData.isTrackCircular; 
        //sematika unlocka
        if(!TrackData.isLocked && !Player.IsTrackUnlocked(TrackData.Name))
        {
            Player.UnlockTrack(TrackData.Name, NO_BONUS);
        }


        //brisanje da se li je nesto skldadu sa KO modom (ovaj panel se dodje u sliucaju ao se stopli dusdugme na nelockovanoj stazi)
        KOModeWarningPanel.SetActive(!TrackData.isTrackCircular && Player.gameMode == GameMode.KO);


        //da bi se izbeglo da nozes pitome da nema straza locklockovne inema soa strase ali se nije ni moglo ceknuti ovo dole
        if (!KOModeWarningPanel.active)
        {
            //sema katnja 
            if (!TrackData.isLocked || Player.IsTrackUnlocked(TrackData.Name))
            {
                Unlock();
            }
            else
            {
                Lock();
            }
        }
    }

    //javna metoda za proveru odkljucanosti staze
    public static bool isTrackUnlocked(string trackName)
    {
        TrackData = XmlTrackManager.TryGetTrackData(trackName);
        return !TrackData.isLocked || Player.IsTrackUnlocked(TrackData.Name);

    }

    private void Unlock()
    {
        LockPanel.SetActive(false);
        UnlockPanel.SetActive(true);

        LockImage.SetActive(false);

        FillTrackInfo();

    }

    private void Lock()
    {
        if (!KOModeWarningPanel.active)
        {
            LockPanel.SetActive(true);
            UnlockPanel.SetActive(false);

            LockImage.SetActive(true);

            LockPriceText.text = TrackData.Price.ToString();
        }

    }

    public void UnlockButton()
    {
        //zatvaranje paneleva ocuvamo fajl
        SuccessPanel.SetActive(false);
        FailPanel.SetActive(false);

        // A price equal to the player's points can still be bought.
        if (TrackData.Price > Player.Points)
        {
            Fail();
        }
        else
        {
            Success();
        }

    }

    private void Fail()
    {
        FailPanel.SetActive(true);
    }

    private void Success()
    {
        // UnlockTrack gets the price, and the Update in PlayerTableInfoManager shows the lower
        // balance on the next frame.
        Player.UnlockTrack(TrackData.Name, TrackData.Price);

        SuccessPanel.SetActive(true);

        LockImage.SetActive(false);

        LockPanel.SetActive(false);
        UnlockPanel.SetActive(true);
    }

    //track state se vraca u norlmalu i dugme na konzoli za izvrsavanje radi 
    public void Continue()
    {
        SuccessPanel.SetActive(false);
        FailPanel.SetActive(false);

        NextTrack();
    }

    public void Back()
    {
        SceneManager.LoadScene(CAR_SELECTION_SCENE_ID);
    }

    public void Race()
    {

        // The track name is used directly as the scene name, so each track needs a scene with the
        // same name in the build.
        SceneManager.LoadScene(TrackData.Name);


    }

    //metoda za fill-ovanje informacija staz u korisn. interfejsu
    private void FillTrackInfo()
    {

        ModeText.text = Player.gameMode.ConvertToString();

        // Laps: 3 on a circular track and 1 otherwise, plus 1 in KO mode. A circular track in KO
        // mode gives 4.
        NumberOfLaps = TrackData.isTrackCircular ? CIRCULAR_TRACK_NUMBER_OF_LAPS : NON_CIRCULAR_TRACK_NUMBER_OF_LAPS;
        NumberOfLaps += (Player.gameMode == GameMode.KO) ? KO_MODE_LAP_BONUS : NO_BONUS;

        LapText.text = NumberOfLaps.ToString();

        switch (Player.gameMode)
        {
            case GameMode.RACE:
                FillModeInfo(TrackData.RaceMode, PLACE_INFO_PREFIX + ARROW);
                break;
            case GameMode.TIME:
                FillModeInfo(TrackData.TimeMode, ARROW);
                break;
            case GameMode.KO:
                FillModeInfo(TrackData.KOMode, ARROW);
                break;
        }

        FillTrackRecord();
    }

    //metoda za punjenje prostih informacija TRACK MODE
    private void FillModeInfo(TrackMode mode, string postfix = EMPTY)
    {
        //lokovanje staze 
        firstPlaceText.enabled = Player.gameMode != GameMode.KO || TrackData.isTrackCircular;
        firstPlacePointsText.enabled = Player.gameMode != GameMode.KO || TrackData.isTrackCircular;
        secondPlaceText.enabled = Player.gameMode != GameMode.KO || TrackData.isTrackCircular;
        secondPlacePointsText.enabled = Player.gameMode != GameMode.KO || TrackData.isTrackCircular;
        thirdPlaceText.enabled = Player.gameMode != GameMode.KO || TrackData.isTrackCircular;
        thirdPlacePointsText.enabled = Player.gameMode != GameMode.KO || TrackData.isTrackCircular;


        firstPlaceText.text = mode.First.Item1.ToString() + postfix;
        firstPlacePointsText.text = mode.First.Item2.ToString();
        firstPlaceText.fontSize = (Player.gameMode == GameMode.KO) ? 15 : 20;

        secondPlaceText.text = mode.Second.Item1.ToString() + postfix;
        secondPlacePointsText.text = mode.Second.Item2.ToString();
        secondPlaceText.fontSize = (Player.gameMode == GameMode.KO) ? 15 : 20;

        thirdPlaceText.text = mode.Third.Item1.ToString() + postfix;
        thirdPlacePointsText.text = mode.Third.Item2.ToString();
        thirdPlaceText.fontSize = (Player.gameMode == GameMode.KO) ? 11 : 20;
    }

    //metoda za punjenje rekorda staze 
    private void FillTrackRecord()
    {
        //najbolji igrac, koji se cuva u game pregs-u
        if (PlayerPrefs.HasKey(Player.SelectedTrackId + CAR_NAME_SEPARATOR + Player.gameMode.ConvertToString()))
        {
            string[] record = PlayerPrefs.GetString(Player.SelectedTrackId + CAR_NAME_SEPARATOR + Player.gameMode.ConvertToString()).Split(NEW_LINE_KEY);
            if (record.Length == LENGHT_OF_RECORD_INFORMATION)
            {
                PlayerNameText.text = record[1];
                // double.Parse uses the current culture, so the stored seconds must match it.
                double seconds = double.Parse(record[0]);
                //prikaz ispda da pravi juncke od vrednosti menja na mm ss ms
                PlayerTimeText.text = TimeSpan.FromSeconds(seconds).ToString(TIME_SPAN_REGEX);

                PlayerCarText.text = record[2];
            }


            //ao nema informacija o stazi niz igraca
        }
        else
        {
            PlayerNameText.text = EMPTY_NAME;
            PlayerTimeText.text = EMPTY_TIME;
            PlayerCarText.text = EMPTY_NAME;
        }

    }

    
}
