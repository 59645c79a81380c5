/*
 * Shows one car model in one colour at a time on a turning platform, and lets the buttons cycle
 * through models and colours. Start asks CarSelectionGenerator to fill the static carsColors map
 * from each model to its colour variants. It then puts unlocked models first, hides every variant
 * at this object's position and shows the first car. Each selection writes the static CarFullName
 * ("Name-Color") and calls CarSelectionSceneManager.NewCar, which reads it. Update copies the name
 * and colour into the UI each frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CarSelection : MonoBehaviour
{
    private const char CAR_NAME_SPLIT_SEPARATOR = '-';

    [Header("Car Selection")]
    [SerializeField]
    private Button nextButton;
    [SerializeField]
    private Button previousButton;
    [SerializeField]
    private Text carName;

    [Header("Color Selection")]
    [SerializeField]
    private Button nextColorButton;
    [SerializeField]
    private Button previousColorButton;
    [SerializeField]
    private Text colorName;

    public GameObject platform;
    public float rotationSpeed;
  
    /// <summary>
    /// Index into keySet; currentColor indexes the variant list of that model.
    /// </summary>
    private int currentCar;
    private int currentColor;

    public static string CarFullName;
    private string CarName;
    private string CarColor;

    /// <summary>
    /// Key is the first variant found for a model, and that same transform is element 0 of its
    /// list.
    /// </summary>
    public static Dictionary<Transform, List<Transform>> carsColors;
    private List<Transform> keySet;

    private void Start()
    {
        transform.GetComponent<CarSelectionGenerator>().SeperateCarsColors();
        keySet = new List<Transform>();
        SortCars();
        for (int i = 0; i < keySet.Count; i++)
        {
            for (int j = 0; j < carsColors[keySet[i]].Count; j++)
            {
                carsColors[keySet[i]][j].gameObject.SetActive(false);
                // Every variant is moved to the same spot, so the one shown always stands in one
                // place.
                carsColors[keySet[i]][j].position = transform.position;
            }
        }
        SelectCar(0);
    }

    private void Update()
    {
        carName.text = CarName;
        colorName.text = CarColor;
        platform.transform.Rotate(Vector3.up * rotationSpeed * Time.deltaTime);
        // Only the shown variant turns, at the same rate as the platform.
        carsColors[keySet[currentCar]][currentColor].Rotate(Vector3.up * rotationSpeed * Time.deltaTime);
    }

    private void SelectCar(int index)
    {
        carsColors[keySet[index]][currentColor].gameObject.SetActive(true);

        CarFullName = carsColors[keySet[index]][currentColor].name;
        // CarFullName must contain '-', or the [1] lookup throws.
        CarName = CarFullName.Split(CAR_NAME_SPLIT_SEPARATOR)[0];
        CarColor = CarFullName.Split(CAR_NAME_SPLIT_SEPARATOR)[1];

        CarSelectionSceneManager.NewCar();
    }
    public void ChangeCar(int change)
    {
        carsColors[keySet[currentCar]][currentColor].gameObject.SetActive(false);

        currentCar += change;
        // The wrap handles steps of one: with 3 cars, index 2 plus 1 becomes 0, and 0 minus 1
        // becomes 2.
        currentCar = (currentCar == keySet.Count)? 0: currentCar;
        currentCar = (currentCar < 0) ? keySet.Count - 1: currentCar;
        // Colour resets because models can have different numbers of variants.
        currentColor = 0;

        SelectCar(currentCar);
    }

    private void SelectColor()
    {
        carsColors[keySet[currentCar]][currentColor].gameObject.SetActive(true);
        CarFullName = carsColors[keySet[currentCar]][currentColor].name;
        // Only the colour changes here; the model name stays as set by SelectCar.
        CarColor = CarFullName.Split(CAR_NAME_SPLIT_SEPARATOR)[1];

        CarSelectionSceneManager.NewCar();
    }  

    public void ChangeColor(int change)
    {
        carsColors[keySet[currentCar]][currentColor].gameObject.SetActive(false);

        currentColor += change;
        currentColor = (currentColor == carsColors[keySet[currentCar]].Count) ? 0 : currentColor;
        currentColor = (currentColor < 0) ? carsColors[keySet[currentCar]].Count - 1 : currentColor;

        SelectColor();
    }

    private void SortCars()
    {
        foreach (Transform carModel in carsColors.Keys)
        {
            // IsCarUnlocked also overwrites CarSelectionSceneManager.carData; the NewCar call in
            // SelectCar afterwards sets it back to the shown car.
            if (CarSelectionSceneManager.IsCarUnlocked(carsColors[carModel][0].name.Split(CAR_NAME_SPLIT_SEPARATOR)[0]))
            {
                // Inserting at the front reverses the unlocked models: keys A (unlocked), B
                // (locked), C (unlocked) give C, A, B.
                keySet.Insert(0, carModel);
            }
            else
            {
                keySet.Add(carModel);
            }
        }
    }
}
