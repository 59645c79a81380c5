using UnityEngine;
using UnityEngine.SceneManagement;

public class NewGameButtonHandler : MonoBehaviour
{
    //konstante za primer da treba da se izmeni sta treba da se ucita na back i create
    private const int START_PAGE_SCENE_ID = 1;
    private const int MODE_SELECTION_SCENE_ID = 4;

    [Header("New Game Manager")]
    public GameObject newGameManager;
    
    //dva metoda koja rade navigaciju kroz aplikaciju
    public void Back()
    {
        SceneManager.LoadScene(START_PAGE_SCENE_ID);
    }
    /// <summary>
    /// The account is written before the scene changes, so the mode selection scene already sees a
    /// filled Player.
    /// </summary>
    public void Create()
    {
        newGameManager.GetComponent<NewGameManager>().CreateAccount();
        SceneManager.LoadScene(MODE_SELECTION_SCENE_ID);
    }

}
