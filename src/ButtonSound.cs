/*
 * Plays the hover and click clips through the AudioSource found on the parent object.
 */
using UnityEngine;

public class ButtonSound : MonoBehaviour
{
    private AudioSource source;
    public AudioClip click;
    public AudioClip hower;

    // Start is called before the first frame update
    void Start()
    {
        // Both play methods use this source, so they rely on this lookup having run first.
        source = transform.parent.GetComponent<AudioSource>();
    }

    public void HowerSound()
    {
        source.PlayOneShot(hower);
    }

    public void ClickSound()
    {
        source.PlayOneShot(click);
    }
}
