/*
 * Builds the 3D showroom content for car selection. Awake loads every car prefab under
 * Resources/Prefabs/Cars, makes a child copy of each, then turns on the copy's gravity, hides its
 * WheelSmoke child and disables all its scripts. It then enables CarSelection, whose Start calls
 * SeperateCarsColors. That method renames each child to "Name-Color" and groups the children by model into
 * CarSelection.carsColors. The rename has to happen before grouping, because the match uses the
 * text before '-'.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarSelectionGenerator : MonoBehaviour
{
    private const string CAR_PREFABS_PATH = "Prefabs/Cars";
    private const string WHEEL_SMOKE_KEY = "WheelSmoke";
    private const char CAR_NAME_SPLIT_SEPARATOR = '-';
    private const char CAR_SPLIT_SEPARATOR = '_';
    private const char CAR_COPY_SPLIT_SEPARATOR = '(';

    private string carName;
    private string carColor;

    private bool isPresent;

    private void Awake()
    {
        GameObject[] cars = Resources.LoadAll<GameObject>(CAR_PREFABS_PATH);
        foreach (GameObject prefab in cars)
        {
            // These changes are made to the copy, so the loaded prefab stays as it was for the
            // race scenes that load it later.
            GameObject car = Instantiate(prefab, transform);
            car.GetComponent<Rigidbody>().useGravity = true;
            car.transform.Find(WHEEL_SMOKE_KEY).gameObject.SetActive(false);

            MonoBehaviour[] components = car.GetComponentsInChildren<MonoBehaviour>();
            foreach (MonoBehaviour script in components)
            {
                // Disabling every script in the car, its own included, leaves only the physics and
                // visuals for display.
                script.enabled = false;
            }
        }
        // CarSelection is enabled last, so its Start sees all the instantiated children.
        GetComponent<CarSelection>().enabled = true;
    }

    public void SeperateCarsColors()
    {
        CarSelection.carsColors = new Dictionary<Transform, List<Transform>>();

        for (int i = 0; i < transform.childCount; i++)
        {
            ChangeCarNameToCorrectFormat(transform.GetChild(i));
            isPresent = false;

            foreach (Transform carDesignName in CarSelection.carsColors.Keys)
            {
                string currentCarName = carDesignName.name.Split(CAR_NAME_SPLIT_SEPARATOR)[0];

                // The match is a substring test, so a child joins the first key whose model name
                // appears anywhere in its name.
                if (transform.GetChild(i).name.Contains(currentCarName))
                {
                    CarSelection.carsColors[carDesignName].Add(transform.GetChild(i));
                    isPresent = true;
                    break;
                }
            }

            if (!isPresent)
            {
                List<Transform> tempList = new List<Transform>();
                tempList.Add(transform.GetChild(i));

                // The child becomes its own model key and the first entry of that key's list.
                CarSelection.carsColors.Add(transform.GetChild(i), tempList);
            }
        }
    }

    /// <summary>
    /// Change the car name to correct format
    /// </summary>
    private void ChangeCarNameToCorrectFormat(Transform car)
    {
        // With an instance named "Model_Alpha-Blue(Clone)", splitting on '_' gives
        // "Alpha-Blue(Clone)", and cutting at '(' leaves "Alpha-Blue"; a name without '_' or '-'
        // throws.
        string currentCarName = car.name.Split(CAR_SPLIT_SEPARATOR)[1].Split(CAR_COPY_SPLIT_SEPARATOR)[0];
        carName = currentCarName.Split(CAR_NAME_SPLIT_SEPARATOR)[0];
        carColor = currentCarName.Split(CAR_NAME_SPLIT_SEPARATOR)[1];
        // Results in "Alpha-Blue", the form that CarSelection and the scene manager split on '-'.
        car.name = carName + CAR_NAME_SPLIT_SEPARATOR + carColor;
    }
}
