/*
 * Upgrade panel for the selected car. Three sliders show the purchased levels of max speed, torque
 * and brake, each capped at the car's Upgrade value. The step buttons move a slider by Shift and
 * add ShiftPrice to the static pending cost currentUpgradeValue. Nothing is spent until Apply
 * sends the total cost and the slider levels to Player.UpgradeCar.
 * CarSelectionSceneManager.Upgrade resets the pending cost and turns this object on, and Exit
 * turns it off.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeManager : MonoBehaviour
{
    private const char CAR_NAME_SPLIT_SEPARATOR = '-';
    private const string SPACE = " ";
    private const string MINUS = "-";
    private const string PLUS = "+";
    private const int NONE = 0;

    [Header("Panels")]
    public GameObject UpgradePanel;

    [Header("Buttons")]
    public Button ApplyButton;
    public Button MaxSpeedButton_Up;
    public Button MaxSpeedButton_Down;
    public Button TorgueButton_Up;
    public Button TorgueButton_Down;
    public Button BrakeButton_Up;
    public Button BrakeButton_Down;

    [Header("Text")]
    public Text remainingPoints;

    [Header("Sliders")]
    public Slider MaxSpeedSlider;
    public Slider TorgueSlider;
    public Slider BrakeSlider;

    /// <summary>
    /// Net points the pending steps will cost; steps down subtract their price again.
    /// </summary>
    public static int currentUpgradeValue;
    private string CarName;
    private string upgradeOperator;

    private void OnEnable()
    {
        // Read each time the panel opens, so it shows the current car and its purchased levels.
        CarName = CarSelection.CarFullName.Split(CAR_NAME_SPLIT_SEPARATOR)[0];
        FillSlidersValues();
    }

    private void Update()
    {
        ButtonInteractibilityCheck();
        upgradeOperator = (currentUpgradeValue > NONE) ? MINUS : PLUS;
        if (currentUpgradeValue != NONE)
        {
            // With 1000 points and a pending cost of 150 the text reads "1000 - 150".
            remainingPoints.text = Player.Points.ToString() + SPACE + upgradeOperator + SPACE + Mathf.Abs(currentUpgradeValue).ToString();
        }
        else
        {
            remainingPoints.text = Player.Points.ToString();
        }
    }

    private void FillSlidersValues()
    {
        int carPowerUpgrade = Player.GetMaxSpeedUpgrade(CarName);
        // maxValue is set before value so the Slider does not clamp the purchased level.
        MaxSpeedSlider.maxValue = CarSelectionSceneManager.carData.MaxSpeed.Upgrade;
        MaxSpeedSlider.value = carPowerUpgrade;

        int TorgueUpgrade = Player.GetTorgueUpgrade(CarName);
        TorgueSlider.maxValue = CarSelectionSceneManager.carData.Torgue.Upgrade;
        TorgueSlider.value = TorgueUpgrade;

        int carBreakUpgrade = Player.GetBrakeUpgrade(CarName);
        BrakeSlider.maxValue = CarSelectionSceneManager.carData.Brake.Upgrade;
        BrakeSlider.value = carBreakUpgrade;
    }

    private void ButtonInteractibilityCheck()
    {
        // Step up only below the cap and while points left after the pending cost cover one more
        // step: with 300 points, 200 pending and a step price of 150, 100 < 150 keeps it disabled.
        MaxSpeedButton_Up.interactable = MaxSpeedSlider.maxValue != MaxSpeedSlider.value &&
            !(Player.Points - currentUpgradeValue < CarSelectionSceneManager.carData.MaxSpeed.ShiftPrice);

        // Step down only above the slider minimum, while the player has points and the pending
        // cost is positive.
        MaxSpeedButton_Down.interactable = MaxSpeedSlider.minValue != MaxSpeedSlider.value &&
            Player.Points > NONE && currentUpgradeValue > NONE;

        TorgueButton_Up.interactable = TorgueSlider.maxValue != TorgueSlider.value &&
            !(Player.Points - currentUpgradeValue < CarSelectionSceneManager.carData.Torgue.ShiftPrice);

        TorgueButton_Down.interactable = TorgueSlider.minValue != TorgueSlider.value &&
            Player.Points > NONE && currentUpgradeValue > NONE;

        BrakeButton_Up.interactable = BrakeSlider.maxValue != BrakeSlider.value &&
            !(Player.Points - currentUpgradeValue < CarSelectionSceneManager.carData.Brake.ShiftPrice);

        BrakeButton_Down.interactable = BrakeSlider.minValue != BrakeSlider.value &&
            Player.Points > NONE && currentUpgradeValue > NONE;

        // Apply works only when there is a pending change.
        ApplyButton.interactable = currentUpgradeValue != NONE;
    }

    public void Exit()
    {
        UpgradePanel.SetActive(false);
        gameObject.SetActive(false);
    }

    public void Apply()
    {
        // These are total upgrade levels, not the change made in this session.
        int powerValue = (int)MaxSpeedSlider.value;
        int accelerationValue = (int)TorgueSlider.value;
        int breakValue = (int)BrakeSlider.value;

        Player.UpgradeCar(CarName, currentUpgradeValue, powerValue, accelerationValue, breakValue);
        Exit();
    }

    public void MaxSpeedUpgrade(int direction)
    {
        // direction is +1 or -1 from the buttons; with Shift 10 and ShiftPrice 100, one press up
        // adds 10 to the slider and 100 to the cost.
        currentUpgradeValue += (direction * CarSelectionSceneManager.carData.MaxSpeed.ShiftPrice);
        MaxSpeedSlider.value += (direction * CarSelectionSceneManager.carData.MaxSpeed.Shift);
    }

    public void TorgueUpgrade(int direction)
    {
        currentUpgradeValue += (direction * CarSelectionSceneManager.carData.Torgue.ShiftPrice);
        TorgueSlider.value += (direction * CarSelectionSceneManager.carData.Torgue.Shift);
    }

    public void BrakeUpgrade(int direction)
    {
        currentUpgradeValue += (direction * CarSelectionSceneManager.carData.Brake.ShiftPrice);
        BrakeSlider.value += (direction * CarSelectionSceneManager.carData.Brake.Shift);
    }
}
