/*
 * Button callbacks for the load-game screen: back to the start page, delete through
 * LoadGameManager, or load through it and, once it accepts the name and password, open mode
 * selection.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadGameButtonHandler : MonoBehaviour
{
    private const int START_PAGE_SCENE_ID = 1;
    private const int MODE_SELECTION_SCENE_ID = 4;


    [Header("New Game Manager")]
    public GameObject loadGameManager;

    public void Back()
    {
        SceneManager.LoadScene(START_PAGE_SCENE_ID);
    }

    public void Load()
    {
        // Load is called first, and the scene switches to mode selection only when it accepted
        // the name and password.
        if (loadGameManager.GetComponent<LoadGameManager>().Load())
        {
            SceneManager.LoadScene(MODE_SELECTION_SCENE_ID);
        }
    }

    public void Delete()
    {
        loadGameManager.GetComponent<LoadGameManager>().Delete();
    }

}
