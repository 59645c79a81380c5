using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Shows the current player's name and car once, and refreshes the points every frame so that track
/// purchases show up at once.
/// </summary>
public class PlayerTableInfoManager : MonoBehaviour
{
    public Text playerName;
    public Text playerPoints;
    public Text playerCar;

    // Start is called before the first frame update
    void Start()
    {
        playerName.text = Player.Name;
        playerCar.text = Player.SelectedCarId;
    }

    // Update is called once per frame
    void Update()
    {
        playerPoints.text = Player.Points.ToString();
    }
}
