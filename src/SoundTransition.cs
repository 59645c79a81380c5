/*
 * Keeps one music object alive across scene loads: the first instance persists, and later copies
 * are destroyed in Awake.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SoundTransition : MonoBehaviour
{
    private const int MENU_SCENES_WITH_THIS_MUSIC = 6;
    public static SoundTransition soundTransition;

    private void Awake()
    {
        if (soundTransition == null)
        {
            soundTransition = this;
            DontDestroyOnLoad(soundTransition);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    private void Update()
    {
        // It removes itself once a scene with build index above 6 becomes active.
        if (SceneManager.GetActiveScene().buildIndex > MENU_SCENES_WITH_THIS_MUSIC)
        {
            Destroy(gameObject);
        }
    }
}
