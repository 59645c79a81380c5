/*
 * Returns to the start page after 70 seconds of credits, or sooner as soon as any key is held.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EndCreditsManager : MonoBehaviour
{
    private const int START_PAGE_SCENE_ID = 1;
    private const int SECORDS_FOR_END_CREDITS_TO_ROLL = 70;

    private void Start()
    {
        StartCoroutine(EndCreditRoll());
    }

    private void Update()
    {
        // anyKey is true while any key or mouse button is held, so this can end the credits before
        // the coroutine does.
        if (Input.anyKey)
        {
            SceneManager.LoadScene(START_PAGE_SCENE_ID);
        }
    }

    private IEnumerator EndCreditRoll()
    {
        yield return new WaitForSeconds(SECORDS_FOR_END_CREDITS_TO_ROLL);
        SceneManager.LoadScene(START_PAGE_SCENE_ID);
    }
}
