/*
 * Runs the mode selection screen: each mode button stores its GameMode in the static
 * Player.gameMode and then loads the car selection scene, Back returns to the start page, and each
 * Down/Up pair shows a mode's info panel only while its button is held. Awake turns the background
 * music object on only when the static isBackToMainMenuUsed flag is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ModeSelectionButtonHandler : MonoBehaviour
{
    private const int START_PAGE_SCENE_ID = 1;
    private const int CAR_SELECTION_SCENE_ID = 5;
    [Header("Mode Info")]
    public GameObject RaceModeInfo;
    public GameObject KOModeInfo;
    public GameObject TimeModeInfo;

    [Header("Music")]
    public GameObject BackroundMusic;

    /// <summary>
    /// Static, so its value outlives scene loads; nothing in this class sets it.
    /// </summary>
    public static bool isBackToMainMenuUsed = false;


    //sluzi za napravljanje trik-a da se kad se iz load menu-ja predje u mode menu muzika produzi a ne da krene
    //pocetak
    private void Awake()
    {
        if (isBackToMainMenuUsed)
        {
            BackroundMusic.SetActive(true);
        }
    }

    public void Back()
    {
        SceneManager.LoadScene(START_PAGE_SCENE_ID);
    }

    public void RaceMode()
    {
        Player.gameMode = GameMode.RACE;
        SceneManager.LoadScene(CAR_SELECTION_SCENE_ID);
    }
    public void KOMode()
    {
        Player.gameMode = GameMode.KO;
        SceneManager.LoadScene(CAR_SELECTION_SCENE_ID);
    }
    public void TimeMode()
    {
        Player.gameMode = GameMode.TIME;
        SceneManager.LoadScene(CAR_SELECTION_SCENE_ID);
    }

    public void RaceModeDown()
    {
        RaceModeInfo.SetActive(true);
    }
    public void RaceModeUp()
    {
        RaceModeInfo.SetActive(false);
    }

    public void KOModeDown()
    {
        KOModeInfo.SetActive(true);
    }
    public void KOModeUp()
    {
        KOModeInfo.SetActive(false);
    }

    public void TimeModeDown()
    {
        TimeModeInfo.SetActive(true);
    }
    public void TimeModeUp()
    {
        TimeModeInfo.SetActive(false);
    }
}
