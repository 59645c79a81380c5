using UnityEngine;
/// <summary>
/// Manages game mode (Race, Time, K.O.) and its associated information.
/// </summary>
public class ModeManager : MonoBehaviour
{
    [Header("Position Panel")]
    /// <summary>
    /// Player's position panel icon.
    /// </summary>
    public GameObject PositionPanel;
    /// <summary>
    /// Runs on start of object lifecycle.
    /// </summary>
    private void Start()
    {
        if (Player.gameMode == GameMode.TIME)
        {
            PositionPanel.SetActive(false);
        }
        else
        {
            PositionPanel.SetActive(true);
        }
    }
}
