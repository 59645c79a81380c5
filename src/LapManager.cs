using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Manages lap counter.
/// </summary>
public class LapManager : MonoBehaviour
{
    /// <summary>
    /// Lap displayer.
    /// </summary>
    public Transform LapPanel;
    private const string LAP_SEPARATOR = "/";
    /// <summary>
    /// Runs each frame.
    /// </summary>
    private void Update()
    {
        LapPanel.GetComponent<Text>().text = LapTrigger.currentLap + LAP_SEPARATOR + LapTrigger.totalNumberOfLaps;
    }
}
