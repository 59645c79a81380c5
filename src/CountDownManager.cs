using UnityEngine;
using UnityEngine.UI;
using System.Collections;
/// <summary>
/// Countdown manager, resposible for the game's logic incicating the game whether the countdown has yet completed.
/// </summary>
public class CountDownManager : MonoBehaviour
{
    /// <summary>
    /// Three.
    /// </summary>
    private const string THREE_COUNTDOWN = "3";
    /// <summary>
    /// Two.
    /// </summary>
    private const string TWO_COUNTDOWN = "2";
    /// <summary>
    /// One.
    /// </summary>
    private const string ONE_COUNTDOWN = "1";
    /// <summary>
    /// Action duration of '1'.
    /// </summary>
    private const int COUNTDOWN_WAIT = 1;
    /// <summary>
    /// Half a second.
    /// </summary>
    private const float PRE_COUNTDOWN_WAIT = 0.5f;
    [Header("CountDown Text")]
    /// <summary>
    /// Text field containing the curretn countdown value.
    /// </summary>
    public Text CountDownText;
    [Header("GameUI")]
    /// <summary>
    /// Object representing GameUI.
    /// </summary>
    public GameObject GameUI;
    [Header("Managers")]
    /// <summary>
    /// Object representing ReplayManager.
    /// </summary>
    public GameObject ReplayManager;
    /// <summary>
    /// Object representing GhostCarManager.
    /// </summary>
    public GameObject GhostCarManager;
    /// <summary>
    /// Object representing TimeManager.
    /// </summary>
    public GameObject TimeManager;
    /// <summary>
    /// Object representing CarActivatorManager.
    /// </summary>
    public GameObject CarActivatorManager;
    /// <summary>
    /// Object representing SpeedometerManager.
    /// </summary>
    public GameObject SpeedometerManager;
    /// <summary>
    /// Object representing PositionManager.
    /// </summary>
    public GameObject PositionManager;
    [Header("Audio")]
    /// <summary>
    /// Get ready sound clip.
    /// </summary>
    public AudioSource GetReady;
    /// <summary>
    /// Go sound clip.
    /// </summary>
    public AudioSource Go;
    /// <summary>
    /// Level music.
    /// </summary>
    public AudioSource LevelMusic;
    /// <summary>
    /// Indicates wheter the current countdown is complated or not.
    /// </summary>
    public static bool isOver;

    /// <summary>
    /// Runs on start of object lifecycle.
    /// </summary>
    private void Start()
    {
        isOver = false;
        GameUI.SetActive(false);
        StartCoroutine(StartCountDown());
    }
    /// <summary>
    /// Runs each frame.
    /// </summary>
    private void Update()
    {
        if (CountDownText.IsActive())
        {
            CarActivatorManager.GetComponent<CarActivatorManager>().BrakeAllCars();
        }
    }
    /// <summary>
    /// Coroutine imitating 3... 2... 1... GO!
    /// </summary>
    /// <returns>IEnumerator waiting between the countdown steps.</returns>
    IEnumerator StartCountDown()
    {
        yield return new WaitForSeconds(PRE_COUNTDOWN_WAIT);
        CountDownText.text = THREE_COUNTDOWN;
        CountDownText.gameObject.SetActive(true);
        GetReady.Play();
        yield return new WaitForSeconds(COUNTDOWN_WAIT);
        CountDownText.gameObject.SetActive(false);
        CountDownText.text = TWO_COUNTDOWN;
        CountDownText.gameObject.SetActive(true);
        GetReady.Play();
        yield return new WaitForSeconds(COUNTDOWN_WAIT);
        CountDownText.gameObject.SetActive(false);
        CountDownText.text = ONE_COUNTDOWN;
        CountDownText.gameObject.SetActive(true);
        GetReady.Play();
        ReplayManager.SetActive(true);
        yield return new WaitForSeconds(COUNTDOWN_WAIT);
        CountDownText.gameObject.SetActive(false);
        Go.Play();
        LevelMusic.Play();
        CarActivatorManager.GetComponent<CarActivatorManager>().StartCars();
        TimeManager.SetActive(true);
        PositionManager.SetActive(true);
        SpeedometerManager.GetComponent<SpeedometerManager>().enabled = true;
        GameUI.SetActive(true);
        if (Player.gameMode == GameMode.TIME)
        {
            GhostCarManager.SetActive(true);
        }
        isOver = true;
    }
}
