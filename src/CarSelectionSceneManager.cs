/*
 * Holds the shared state of the car selection scene: the static XmlCarManager, the selected
 * CarName and its carData, all read by the unlock, upgrade and selection components. NewCar runs
 * on every car or colour change and also records Player.SelectedCarId. Each frame Update redraws
 * the stat sliders as base value plus the player's upgrade and shows the drive type. It also
 * switches between the locked layout, where UnlockManager is on, colour controls are hidden and
 * Next is disabled, and the unlocked one. Cars whose data is not marked locked are given to the
 * player for free when viewed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarSelectionSceneManager : MonoBehaviour
{
    private const char CAR_NAME_SPLIT_SEPARATOR = '-';
    private const int MAX_VALUE_FOR_STEERING = 45;
    private const int MAX_VALUE_FOR_TOP_SPEED = 400;
    private const int MAX_VALUE_FOR_ACCELERATION = 1750;
    private const int MAX_VALUE_FOR_BRAKING = 10000;

    [Header("Managers")]
    public GameObject upgradeManager;
    public GameObject UnlockManager;
    public GameObject CarSelectionManager;
    public GameObject PlayerInfoManager;

    [Header("Main Scene Sliders")]
    public Slider MaxSpeedSlider;
    public Slider TorgueSlider;
    public Slider BrakeSlider;
    public Slider SteerSlider;


    [Header("Text")]
    public Text TypeOfDriveText;

    [Header("Panels")]
    public GameObject LockPanel;
    public GameObject UnlockPanel;
    public GameObject UpgradePanel;


    [Header("Color Change")]
    public GameObject nextColorButton;
    public GameObject previousColorButton;
    public GameObject colorName;

    [Header("Next Button")]
    public Button NextButton;

    /// <summary>
    /// Created in Awake, so it exists before CarSelection.Start reaches IsCarUnlocked through
    /// SortCars.
    /// </summary>
    public static XmlCarManager carList;
    public static string CarName;
    public static XmlCarData carData;

    private void Awake()
    {
        CarSelectionManager.SetActive(true);
        PlayerInfoManager.SetActive(true);
        upgradeManager.SetActive(false);
        carList = new XmlCarManager();
    }

    private void Update()
    {
        if (CarName.Length > 1)
        {
            // Max values are set before the values below because a Slider clamps its value to its
            // range; with the default max of 1, a speed of 230 would show as 1.
            FillMaxValueForSliders();
        }

        // Base value plus purchased upgrade, such as 200 + 30 = 230 against a max of 400.
        MaxSpeedSlider.value = carData.MaxSpeed.OriginalValue + Player.GetMaxSpeedUpgrade(CarName);
        TorgueSlider.value = carData.Torgue.OriginalValue + Player.GetTorgueUpgrade(CarName);
        BrakeSlider.value = carData.Brake.OriginalValue + Player.GetBrakeUpgrade(CarName);
        SteerSlider.value = carData.SteerAngle;
        TypeOfDriveText.text = carData.DriveType.ConvertToString();

        if (!Player.IsCarUnlocked(CarName))
        {
            if (!carData.IsLocked)
            {
                // For a car not marked locked it is granted at price 0, but EnableUnlock still
                // runs right after in this frame; the unlocked layout shows on a later frame, once
                // Player.IsCarUnlocked returns true.
                UnlockCarForPlayer();
            }
            EnableUnlock();
        }
        else
        {
            DisableUnlock();
        }
    }

    public void Upgrade()
    {
        // Clears the pending upgrade cost before the upgrade panel opens.
        UpgradeManager.currentUpgradeValue = 0;
        UpgradePanel.SetActive(true);
        upgradeManager.SetActive(true);
    }

    private void DisableUnlock()
    {
        // Setting enabled to false runs UnlockManager.OnDisable only when it was enabled, so
        // calling this every frame is harmless.
        this.UnlockManager.GetComponent<UnlockManager>().enabled = false;
        nextColorButton.SetActive(true);
        previousColorButton.SetActive(true);
        colorName.SetActive(true);
        NextButton.interactable = true;
    }

    private void EnableUnlock()
    {
        // Turning UnlockManager on runs its OnEnable, which shows the lock panel and price.
        this.UnlockManager.GetComponent<UnlockManager>().enabled = true;
        nextColorButton.SetActive(false);
        previousColorButton.SetActive(false);
        colorName.SetActive(false);
        NextButton.interactable = false;
    }

    private void UnlockCarForPlayer()
    {
        Player.UnlockCar(carData.CarName, 0);
        DisableUnlock();
    }

    public static void NewCar()
    {
        Player.SelectedCarId = CarSelection.CarFullName;
        CarName = CarSelection.CarFullName.Split(CAR_NAME_SPLIT_SEPARATOR)[0];
        // The text before '-' in CarFullName is the key for the car's XML values.
        carData = carList.TryGetCarValues(CarName, true);
    }

    public static bool IsCarUnlocked(string carName)
    {
        // Also replaces the static carData, so it must be followed by NewCar before carData is
        // read for the shown car.
        carData = carList.TryGetCarValues(carName, true);
        // A car counts as unlocked if the player owns it or its data is not marked locked.
        return Player.IsCarUnlocked(carName) || !carData.IsLocked;
    }

    private void FillMaxValueForSliders()
    {
        MaxSpeedSlider.maxValue = MAX_VALUE_FOR_TOP_SPEED;
        TorgueSlider.maxValue = MAX_VALUE_FOR_ACCELERATION;
        BrakeSlider.maxValue = MAX_VALUE_FOR_BRAKING;
        SteerSlider.maxValue = MAX_VALUE_FOR_STEERING;
    }
}
