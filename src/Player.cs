/*
 * Keeps the signed-in player's profile as an XmlDocument alongside in-memory caches of owned cars,
 * unlocked tracks and points, and saves every change to PlayerPrefs under Name. Set player and
 * Name first; FillInfo then builds the caches from the document. After that, the unlock, upgrade,
 * record and points methods change both the XML and the matching cache, then save the whole
 * document's OuterXml. Many reads use attribute position, so attribute order matters: the root
 * holds password then points, a car holds id, maxSpeed, torgue, brake, and a track holds id,
 * bestTime.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public static class Player
{
    #region
    private const string CAR_TAG = "car";
    private const string TRACK_TAG = "track";
    private const string POINTS_KEY = "points";
    private const string ID_KEY = "id";
    private const string BEST_TIME_KEY = "bestTime";
    private const string NOT_RACED_INFO = "Not Raced Yet";
    private const string TORGUE_KEY = "torgue";
    private const string MAX_SPEED_KEY = "maxSpeed";
    private const string BRAKE_KEY = "brake";
    private const string DEFAULT_XML = "0";

    private const int DEFAULT = 0;
    private const int EMPTY = 0;

    /// <summary>
    /// Positions on the root element: the password must come first and the points second, because
    /// GetPassword, UnlockCar, UpgradeCar and AddPoints index them this way.
    /// </summary>
    private const int PLAYER_PASSWORD_ATTRIBUTE = 0;
    private const int PLAYER_POINTS_ATTRIBUTE = 1;

    /// <summary>
    /// Positions on a car element, in the same order UnlockCar writes them with SetAttribute.
    /// </summary>
    private const int CAR_NAME_ATTRIBUTE = 0;
    private const int MAX_SPEED_ATTRIBUTE = 1;
    private const int TORGUE_ATTRIBUTE = 2;
    private const int BRAKE_ATTRIBUTE = 3;

    /// <summary>
    /// Positions on a track element, in the same order UnlockTrack writes them.
    /// </summary>
    private const int TRACK_ID_ATTRIBUTE = 0;
    private const int TRACK_PERSONAL_RECORD_ATTRIBUTE = 1;
    #endregion
    /// <summary>
    /// Must be loaded before any other member is used; every read and write goes through its
    /// DocumentElement.
    /// </summary>
    public static XmlDocument player;

    public static string Name;
    public static int Points;

    public static GameMode gameMode;
    public static string SelectedCarId;

    public static string SelectedTrackId;

    /// <summary>
    /// Keyed by car id; each inner dictionary maps maxSpeed, torgue and brake to their upgrade
    /// levels.
    /// </summary>
    public static Dictionary<string, Dictionary<string, int>> carList;
    /// <summary>
    /// Maps a track id to its best time as text, or to NOT_RACED_INFO.
    /// </summary>
    public static Dictionary<string, string> trackList;

    /// <summary>
    /// Each step replaces its cache with a new one, so calling this again after the document
    /// changes rebuilds all three from scratch.
    /// </summary>
    public static void FillInfo()
    {
        FillCarList();
        FillTrackList();
        FillPoints();
    }

    /// <summary>
    /// The inner keys are the attribute names as they appear in the XML, while the getters look
    /// them up with MAX_SPEED_KEY, TORGUE_KEY and BRAKE_KEY, so stored names must match those
    /// constants. A duplicate car id throws at Add, and a non-integer level throws at int.Parse.
    /// </summary>
    private static void FillCarList()
    {
        XmlNodeList carNodeList = player.DocumentElement.GetElementsByTagName(CAR_TAG);
        carList = new Dictionary<string, Dictionary<string, int>>();
        if (carNodeList.Count > 0)
        {
            foreach (XmlElement node in carNodeList)
            {
                Dictionary<string, int> carUpgrades = new Dictionary<string, int>();
                string carName = node.Attributes[CAR_NAME_ATTRIBUTE].Value;
                carUpgrades.Add(
                    node.Attributes[MAX_SPEED_ATTRIBUTE].Name, 
                    int.Parse(node.Attributes[MAX_SPEED_ATTRIBUTE].Value));
                carUpgrades.Add(
                    node.Attributes[TORGUE_ATTRIBUTE].Name, 
                    int.Parse(node.Attributes[TORGUE_ATTRIBUTE].Value));
                carUpgrades.Add(
                    node.Attributes[BRAKE_ATTRIBUTE].Name, 
                    int.Parse(node.Attributes[BRAKE_ATTRIBUTE].Value));
                carList.Add(carName, carUpgrades);
            }
        }
    }

    /// <summary>
    /// The second attribute is kept as the stored text, except that an unraced track's "0" reads
    /// NOT_RACED_INFO, as UnlockTrack puts it in the dictionary.
    /// </summary>
    private static void FillTrackList()
    {
        trackList = new Dictionary<string, string>();
        XmlNodeList trackNodeList = player.DocumentElement.GetElementsByTagName(TRACK_TAG);
        if (trackNodeList.Count > 0)
        {
            foreach (XmlElement node in trackNodeList)
            {
                string bestTime = node.Attributes[TRACK_PERSONAL_RECORD_ATTRIBUTE].Value;
                trackList.Add(node.Attributes[TRACK_ID_ATTRIBUTE].Value, bestTime == DEFAULT_XML ? NOT_RACED_INFO : bestTime);
            }
        }
    }

    private static void FillPoints()
    {
        // Reads the attribute by name; a missing or non-integer value makes int.Parse throw.
        Points = int.Parse(player.DocumentElement.GetAttribute(POINTS_KEY));
    }

    /// <summary>
    /// The new car starts at level 0 for all three upgrades in both the XML and carList. The
    /// element is added under the root's first child, and GetElementsByTagName still finds it
    /// there. carList.Add throws on an id already present.
    /// </summary>
    public static void UnlockCar(string carID, int price)
    {
        Points -= price;
        player.DocumentElement.Attributes[PLAYER_POINTS_ATTRIBUTE].Value = Points.ToString();

        XmlElement newCar = player.CreateElement(CAR_TAG);
        newCar.SetAttribute(ID_KEY, carID);
        newCar.SetAttribute(MAX_SPEED_KEY, DEFAULT_XML);
        newCar.SetAttribute(TORGUE_KEY, DEFAULT_XML);
        newCar.SetAttribute(BRAKE_KEY, DEFAULT_XML);
        player.DocumentElement.FirstChild.AppendChild(newCar);

        Dictionary<string, int> carUpgradesList = new Dictionary<string, int>();
        carUpgradesList.Add(MAX_SPEED_KEY, DEFAULT);
        carUpgradesList.Add(TORGUE_KEY, DEFAULT);
        carUpgradesList.Add(BRAKE_KEY, DEFAULT);

        carList.Add(carID, carUpgradesList);

        PlayerPrefs.SetString(Name, player.OuterXml);
    }

    /// <summary>
    /// For a car not yet owned, it is first unlocked with price EMPTY (0), so its element and cache
    /// entry exist before being overwritten. The three arguments replace the stored levels as
    /// absolute values rather than being added. For example, Points 500 and price 100 leave 400.
    /// </summary>
    public static void UpgradeCar(string carID, int price, int speed, int torgue, int brake)
    {
        if (!carList.ContainsKey(carID))
        {
            UnlockCar(carID, EMPTY);
        }

        Points -= price;
        player.DocumentElement.Attributes[PLAYER_POINTS_ATTRIBUTE].Value = Points.ToString();

        XmlNodeList carNodeList = player.DocumentElement.GetElementsByTagName(CAR_TAG);

        foreach (XmlElement node in carNodeList)
        {
            if (node.Attributes[CAR_NAME_ATTRIBUTE].Value == carID)
            {
                node.Attributes[MAX_SPEED_ATTRIBUTE].Value = speed.ToString();
                node.Attributes[TORGUE_ATTRIBUTE].Value = torgue.ToString();
                node.Attributes[BRAKE_ATTRIBUTE].Value = brake.ToString();
                carList[carID][MAX_SPEED_KEY] = speed;
                carList[carID][TORGUE_KEY] = torgue;
                carList[carID][BRAKE_KEY] = brake;
                // The save happens only when a matching element is found, so an id with no element
                // changes Points in memory without saving it.
                PlayerPrefs.SetString(Name, player.OuterXml);
                break;
            }
        }
    }

    public static string GetPassword()
    {
        return player.DocumentElement.Attributes[PLAYER_PASSWORD_ATTRIBUTE].Value;
    }

    /// <summary>
    /// A car that is not owned reports 0, the same as a car with no upgrades; the same holds for
    /// the two getters below.
    /// </summary>
    public static int GetMaxSpeedUpgrade(string id)
    {
        if (!carList.ContainsKey(id))
        {
            return DEFAULT;
        }

        return carList[id][MAX_SPEED_KEY];
    }

    public static int GetTorgueUpgrade(string id)
    {
        if (!carList.ContainsKey(id))
        {
            return DEFAULT;
        }

        return carList[id][TORGUE_KEY];
    }

    public static int GetBrakeUpgrade(string id)
    {
        if (!carList.ContainsKey(id))
        {
            return DEFAULT;
        }

        return carList[id][BRAKE_KEY];
    }

    public static bool IsCarUnlocked(string id)
    {
        return carList.ContainsKey(id);
    }

    /// <summary>
    /// The track goes under the root's last child, with bestTime "0" as the not-raced marker that
    /// FillTrackList and SetNewRecord recognize. Points is written here by attribute name rather
    /// than by position.
    /// </summary>
    public static void UnlockTrack(string trackID, int price)
    {
        Points -= price;
        player.DocumentElement.Attributes[POINTS_KEY].Value = Points.ToString();

        XmlElement newTrack = player.CreateElement(TRACK_TAG);
        newTrack.SetAttribute(ID_KEY, trackID);
        newTrack.SetAttribute(BEST_TIME_KEY, DEFAULT_XML);
        player.DocumentElement.LastChild.AppendChild(newTrack);

        trackList.Add(trackID, NOT_RACED_INFO);

        PlayerPrefs.SetString(Name, player.OuterXml);
    }

    public static bool IsTrackUnlocked(string id)
    {
        return trackList.ContainsKey(id);
    }

    /// <summary>
    /// Applies to SelectedTrackId. A stored 0, or text that TryParse cannot read (which leaves 0),
    /// counts as no record. Otherwise only a lower time replaces it: stored 65.2 and time 63.0 give
    /// 63.0, while time 70 keeps 65.2. The document is saved even when nothing changed.
    /// </summary>
    public static void SetNewRecord(double time)
    {
        XmlNodeList trackNodeList = player.DocumentElement.GetElementsByTagName(TRACK_TAG);

        foreach (XmlElement node in trackNodeList)
        {
            if (node.Attributes[TRACK_ID_ATTRIBUTE].Value == SelectedTrackId)
            {
                double currentBest;
                double.TryParse(node.Attributes[TRACK_PERSONAL_RECORD_ATTRIBUTE].Value, out currentBest);

                if (currentBest == DEFAULT || currentBest > time)
                {
                    node.Attributes[TRACK_PERSONAL_RECORD_ATTRIBUTE].Value = time.ToString();
                    trackList[SelectedTrackId] = time.ToString();
                }
                break;
            }
        }
        PlayerPrefs.SetString(Name, player.OuterXml);
    }

    /// <summary>
    /// A negative argument subtracts from Points; the result is written to the root's second
    /// attribute and saved.
    /// </summary>
    public static void AddPoints(int newPoints)
    {
        Points += newPoints;
        player.DocumentElement.Attributes[PLAYER_POINTS_ATTRIBUTE].Value = Points.ToString();
        PlayerPrefs.SetString(Name, player.OuterXml);
    }
}
