/*
 * Destroys its game object once two seconds of scaled frame time have built up.
 */
using UnityEngine;

public class DestroyTimer : MonoBehaviour
{
    private const float DESTROY_AFTER = 2f;
    private float timer = 0f;

    private void Update()
    {
        timer += Time.deltaTime;
        if (timer >= DESTROY_AFTER)
        {
            Destroy(gameObject);
        }
    }
}
