using UnityEngine;
using UnityEngine.SceneManagement;

public class WelcomeManager : MonoBehaviour
{
    //Konstanta za promenu stanja i funkcionalnost dugmeta
    private const int START_SCENE = 1;

    /// <summary>
    /// Any key held down moves on to the start menu.
    /// </summary>
    void Update()
    {
        if(Input.anyKey)
            SceneManager.LoadScene(START_SCENE);
    }
}
