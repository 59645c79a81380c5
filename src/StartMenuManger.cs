using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Start menu buttons. Each one loads a scene by its build index.
/// </summary>
public class StartMenuManger : MonoBehaviour
{

    //kostante za dugmad ovog programa
    private const int NEW_GAME_SCENE_ID = 2;
    private const int LOAD_GAME_SCENE_ID = 3;
    /// <summary>
    /// Build indexes 2, 3 and 7 must match the scene order in the build settings.
    /// </summary>
    private const int END_CREDITS_SCENE_ID = 7; 


    //metod za new game
    public void NewGame()
    {
        SceneManager.LoadScene(NEW_GAME_SCENE_ID);
    }
    //metod za load game
    public void LoadGame()
    {
        SceneManager.LoadScene(LOAD_GAME_SCENE_ID);

    }

    public void EndCredits()
    {
        SceneManager.LoadScene(END_CREDITS_SCENE_ID);

    }
    //metod za izlaz iz igrice 
    public void ExitGame()
    {
        Application.Quit();

    }
}
