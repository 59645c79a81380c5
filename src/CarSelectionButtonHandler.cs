/*
 * Button callbacks that leave the car selection screen by build index, moving on to track
 * selection or back to mode selection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CarSelectionButtonHandler : MonoBehaviour
{
    private const int TRACK_SELECTION_SCENE_ID = 6;
    private const int MODE_SELECTION_SCENE_ID = 4;

    public Text PointsText;

    public void Next()
    {
        SceneManager.LoadScene(TRACK_SELECTION_SCENE_ID);
    }

    public void Back()
    {
        SceneManager.LoadScene(MODE_SELECTION_SCENE_ID);
    }
}
