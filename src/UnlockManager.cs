/*
 * Handles buying the shown locked car. CarSelectionSceneManager enables it while the car is not
 * owned. OnEnable shows the lock panel with the price, and OnDisable swaps in the unlock panel.
 * Unlock compares price with points and buys through Player.UnlockCar, and Continue closes the
 * result and turns the component off. After a failed purchase the scene manager turns it back on
 * next frame, which resets the panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockManager : MonoBehaviour
{
    [Header("Panels")]
    public GameObject UnlockPanel;
    public GameObject LockPanel;
    public GameObject SuccesPanel;
    public GameObject FailPanel;

    [Header("Text")]
    public Text CarPriceText;

    [Header("Images")]
    public GameObject LockImage;

    private bool isSuccessful;

    private void OnEnable()
    {
        SuccesPanel.SetActive(false);
        FailPanel.SetActive(false);
        LockImage.SetActive(true);
        CarPriceText.text = CarSelectionSceneManager.carData.Price.ToString();
        UnlockPanel.SetActive(false);
        LockPanel.SetActive(true);
    }

    private void Update()
    {
        // Kept current every frame because switching cars while locked replaces carData.
        CarPriceText.text = CarSelectionSceneManager.carData.Price.ToString();
    }

    private void OnDisable()
    {
        LockImage.SetActive(false);
        UnlockPanel.SetActive(true);
        LockPanel.SetActive(false);
    }

    public void Unlock()
    {
        SuccesPanel.SetActive(false);
        FailPanel.SetActive(false);
        // Equal amounts are enough: price 500 with 500 points succeeds.
        isSuccessful = CarSelectionSceneManager.carData.Price <= Player.Points;

        if (isSuccessful)
        {
            Success();
        }
        else
        {
            Fail();
        }
    }

    public void Continue()
    {
        if (isSuccessful)
        {
            LockPanel.SetActive(false);
            SuccesPanel.SetActive(false);
            UnlockPanel.SetActive(true);
            LockImage.SetActive(false);
        }
        else
        {
            FailPanel.SetActive(false);
        }

        // Disabling runs OnDisable, which switches the panels to the unlocked layout.
        gameObject.GetComponent<UnlockManager>().enabled = false;
    }

    private void Success()
    {
        Player.UnlockCar(CarSelectionSceneManager.CarName, CarSelectionSceneManager.carData.Price);
        SuccesPanel.SetActive(true);
    }

    private void Fail()
    {
        FailPanel.SetActive(true);
    }
}
