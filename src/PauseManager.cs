using UnityEngine;
using UnityEngine.SceneManagement;
using System.Text;
using UnityEngine.UI;

/// <summary>
/// Manages pausing track activities.
/// </summary>
public class PauseManager : MonoBehaviour
{
    /// <summary>
    /// Id of the scene for the mode selection menu.
    /// </summary>
    private const int MODE_SELECTION_SCENE_ID = 4;
    /// <summary>
    /// Flag indicating freezing that should be freezed.
    /// </summary>
    private const int FREEZE = 0;
    /// <summary>
    /// Flag indicating unfreezing (resuming the game) state.
    /// </summary>
    private const int UNFREEZE = 1;
    /// <summary>
    /// Default flag.
    /// </summary>
    private const int DEFAULT = 0;
    /// <summary>
    /// Restart key property.
    /// </summary>
    private const string RESTART_KEY = "Restart";
    /// <summary>
    /// Blank space for StringBuilder separator.
    /// </summary>
    private const string BLANK_SEPARATOR = " ";
    /// <summary>
    /// Pause string for Input reading.
    /// </summary>
    private const string PAUSE = "Pause";
    [Header("Panels")]
    /// <summary>
    /// Pause panel.
    /// </summary>
    public GameObject PauseMenuDisplay;
    /// <summary>
    /// In game UI panel.
    /// </summary>
    public GameObject UIPanel;
    /// <summary>
    /// Countdown label.
    /// </summary>
    public GameObject CountDownPanel;
    [Header("Mode Info")]
    /// <summary>
    /// Resum info holder.
    /// </summary>
    public GameObject ResumeInfo;
    /// <summary>
    /// Restart info holder.
    /// </summary>
    public GameObject RestartInfo;
    /// <summary>
    /// Back to menu info holder.
    /// </summary>
    public GameObject BackToMenuInfo;
    [Header("Cars")]
    /// <summary>
    /// Collection of AI controlled cars.
    /// </summary>
    public Transform AICars;
    /// <summary>
    /// Player's car.
    /// </summary>
    public Transform PlayerCar;
    /// <summary>
    /// Flag indicating whether the game is paused or not.
    /// </summary>
    public static bool isPaused = false;
    /// <summary>
    /// Runs on start of object lifecycle.
    /// </summary>
    private void Start()
    {
        isPaused = false;
    }

    /// <summary>
    /// Runs each frame.
    /// </summary>
    private void Update()
    {
        if (Input.GetButtonDown(PAUSE) && !LapTrigger.isFinished)
        {
            if (isPaused)
            {
                Resume();
            } else
            {
                Pause();
            }
        }
    }
    /// <summary>
    /// Pauses the game.
    /// </summary>
    private void Pause()
    {
        UIPanel.SetActive(false);
        CountDownPanel.SetActive(false);
        PauseMenuDisplay.SetActive(true);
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

        isPaused = true;
        Time.timeScale = FREEZE;
    }
    /// <summary>
    /// Resumes the game.
    /// </summary>
    public void Resume()
    {
        UIPanel.SetActive(true);
        if (!CountDownManager.isOver)
        {
            CountDownPanel.SetActive(true);
        }
        PauseMenuDisplay.SetActive(false);

        for (int i = 0; i < AICars.childCount; i++)
        {
            foreach (var item in AICars.GetChild(i).GetComponentsInChildren<AudioSource>())
            {
                item.enabled = true;
            }
        }

        foreach (var item in PlayerCar.GetChild(0).GetComponentsInChildren<AudioSource>())
        {
            item.enabled = true;
        }

        isPaused = false;
        Time.timeScale = UNFREEZE;

    }
    /// <summary>
    /// Restarts the game and track.
    /// </summary>
    public void Restart()
    {
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < CarGeneratorManager.carsGeneratedIndexes.Count - 1; i++)
        {
            builder.Append(CarGeneratorManager.carsGeneratedIndexes[i] + BLANK_SEPARATOR);
        }
        if (CarGeneratorManager.carsGeneratedIndexes.Count > 0)
        {
            builder.Append(CarGeneratorManager.carsGeneratedIndexes[CarGeneratorManager.carsGeneratedIndexes.Count - 1]);
        }
        PauseMenuDisplay.SetActive(false);
        PlayerPrefs.SetString(RESTART_KEY, builder.ToString());
        CarGeneratorManager.numberOfCars = DEFAULT;
        LapTrigger.currentLap = DEFAULT;
        TimeManager.rawTime = DEFAULT;
        Time.timeScale = UNFREEZE;
        SceneManager.LoadScene(Player.SelectedTrackId);
    }
    /// <summary>
    /// Returns to the menu of modes.
    /// </summary>
    public void BackToMenu()
    {
        CarGeneratorManager.numberOfCars = DEFAULT;
        Time.timeScale = UNFREEZE;
        ModeSelectionButtonHandler.isBackToMainMenuUsed = true;
        SceneManager.LoadScene(MODE_SELECTION_SCENE_ID);
    }
    /// <summary>
    /// Displays 'Resume' info when mouse entered the button.
    /// </summary>
    public void ResumeDown()
    {
        ResumeInfo.SetActive(true);
    }
    /// <summary>
    /// Hedes 'Resume' info when mouse leaved the button.
    /// </summary>
    public void ResumeUp()
    {
        ResumeInfo.SetActive(false);
    }
    /// <summary>
    /// Displays 'Restart' info when mouse entered the button.
    /// </summary>
    public void RestartDown()
    {
        RestartInfo.SetActive(true);
    }
    /// <summary>
    /// Hedes 'Restart' info when mouse leaved the button.
    /// </summary>
    public void RestartUp()
    {
        RestartInfo.SetActive(false);
    }
    /// <summary>
    /// Displays 'Back to menu' info when mouse entered the button.
    /// </summary>
    public void BackToMenuDown()
    {
        BackToMenuInfo.SetActive(true);
    }
    /// <summary>
    /// Hedes 'Back to menu' info when mouse leaved the button.
    /// </summary>
    public void BackToMenuUp()
    {
        BackToMenuInfo.SetActive(false);
    }
}
