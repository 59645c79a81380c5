/*
 * Shows the player's name once at start and refreshes the points each frame, so spending appears
 * at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class PointsAndNameHandler : MonoBehaviour
{
    [Header("Text Field")]
    public Text Name;
    public Text Points;

    private void Start()
    {
        Name.text = Player.Name;
    }

    void Update()
    {
        Points.text = Player.Points.ToString();
    }
}
