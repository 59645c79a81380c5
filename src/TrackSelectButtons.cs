/*
 * Runs a carousel of track preview textures loaded from Resources and keeps the shown track in
 * step with TrackSelectionSceneManager. Start keeps textures whose names contain "Track" or
 * "track", with unlocked ones before locked ones, and shows the first. Move steps through them
 * with wraparound. Each change writes the static TrackName first, because NextTrack reads it.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class TrackSelectButtons : MonoBehaviour
{
    private const string TRACK_IMAGES_PATH = "Images/TrackImages/";
    private const string TRACK_KEY = "Track";



    [Header("Handlers")]
    public GameObject TrackManager;

    //tipovi u hirearhiji
    public Button left;
    public Button right;
    public RawImage image;
    public Text trackName;

    //indexer elemenata u listi
    int indexer;

    //slike iz resourcesa
    List<Texture2D> images;

    //prosledjuje se trek managaru
    public static string TrackName;

    // Start is called before the first frame update
    void Start()
    {
        images = new List<Texture2D>();

        Texture2D[] allImages = Resources.LoadAll<Texture2D>(TRACK_IMAGES_PATH);

        indexer = 0;

        foreach (Texture2D texture in allImages)
        {
            if (texture.name.Contains(TRACK_KEY) || texture.name.Contains(TRACK_KEY.ToLower()))
            {
                if(TrackSelectionSceneManager.isTrackUnlocked(texture.name))
                {
                    // Insert(0) puts unlocked tracks at the front, in reverse load order, so index
                    // 0 is unlocked whenever any track is.
                    images.Insert(0, texture);
                }
                else
                {
                    images.Add(texture);
                }
            }

        }

        image.texture = images[indexer];

        trackName.text = images[indexer].name;
        TrackName = images[indexer].name;

        // Each isTrackUnlocked call in the loop overwrote the static TrackData; NextTrack reloads
        // it for the shown track.
        TrackManager.GetComponent<TrackSelectionSceneManager>().NextTrack();

        image.canvasRenderer.SetAlpha(0f);
        image.CrossFadeAlpha(1, 1, true);


    }

    //metoda za postavljanje novih slika 
    public void Move(int n)
    {
        //indexer
        indexer += n;
        // The wrap assumes n is 1 or -1: with 4 images, 3 + 1 becomes 0 and 0 - 1 becomes 3.
        indexer = (indexer == images.Count) ? 0 : indexer;
        indexer = (indexer < 0) ? images.Count - 1 : indexer;

        //promena slike 
        image.texture = images[indexer];
        trackName.text = images[indexer].name;
        TrackName = images[indexer].name;

        TrackManager.GetComponent<TrackSelectionSceneManager>().NextTrack();

        //fadeovanje kod promene slike
        image.canvasRenderer.SetAlpha(0f);
        image.CrossFadeAlpha(1, 1, true);

    }
}
