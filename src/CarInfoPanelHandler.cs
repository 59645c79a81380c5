/*
 * Shows the assigned car info panel on one call and hides it again on Exit.
 */
using UnityEngine;

public class CarInfoPanelHandler : MonoBehaviour
{
    [Header("Panels")]
    public GameObject CarInfoPanel;

    public void CarInfoPanelActivated()
    {
        CarInfoPanel.SetActive(true);
    }

    public void Exit()
    {
        CarInfoPanel.SetActive(false);
    }
}
