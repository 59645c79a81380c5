/*
 * Loads the track list XML from Resources and lets callers add a track or read one back as
 * XmlTrackData. A new track stores name, price, lock and circular flags, plus a modes element
 * holding race, time and, for circular tracks only, knockout records. Each mode holds three
 * places, each with a position string and an integer value. Adding saves the whole document to
 * TrackList.xml. Reading relies on the same attribute and child order that CreateNewTrack writes.
 */
using System;
using System.Xml;
using UnityEngine;

public class XmlTrackManager
{
    #region TAG/KEYS
    private const string NAME_KEY = "Name";
    private const string IS_LOCKED_KEY = "IsLocked";
    private const string IS_TRACK_CIRCULAR_KEY = "IsCircular";
    private const string PRICE_KEY = "Price";
    private const string POSITION_KEY = "Position";
    private const string VALUE_KEY = "Value";
    private const string MODES_KEY = "modes";
    private const string KO_MODE_KEY = "koMode";
    private const string RACE_MODE_KEY = "raceMode";
    private const string TIME_MODE_KEY = "timeMode";

    private const string TRACK_LIST_FILE_NAME = "DataFile/TrackList";
    private const string TRACK_TAG = "track";
    #endregion
    #region
    private const string BEST_POSITION = "a";
    private const string SECODN_BEST_POSITION = "b";
    private const string THIRD_BEST_POSITION = "c";
    #endregion
    #region ERROR CONSTANTS
    private const string ERROR_TRACK_ALREADY_REGISTERED = "Track already register!!!";
    #endregion
    #region FIELD / ATTRIBUTE
    /// <summary>
    /// Attribute order as CreateNewTrack writes it: Name, Price, IsLocked, IsCircular.
    /// </summary>
    private const int TRACK_NAME_ATTRIBUTE = 0;
    private const int PRICE_ATTRIBUTE = 1;
    private const int IS_LOCKED_ATTRIBUTE = 2;
    private const int IS_TRACK_CIRCULAR_ATTRIBUTE = 3;

    /// <summary>
    /// Inside each place element, Position is written before Value.
    /// </summary>
    private const int VALUE_ATTRIBUTE = 1;
    private const int POSITION_ATTRIBUTE = 0;
    /// <summary>
    /// Order inside modes; the knockout mode exists only for circular tracks.
    /// </summary>
    private const int RACE_MODE_CHILD = 0;
    private const int TIME_MODE_CHILD = 1;
    private const int KO_MODE_CHILD = 2;
    private const int BEST_POSITION_CHILD = 0;
    private const int SECODN_BEST_POSITION_CHILD = 1;
    private const int THIRD_BEST_POSITION_CHILD = 2;
    #endregion


    private XmlDocument trackInfo;

    public XmlTrackManager()
    {
        trackInfo = new XmlDocument();
        TextAsset xmlTrackList = (TextAsset)Resources.Load(TRACK_LIST_FILE_NAME);
        trackInfo.LoadXml(xmlTrackList.text);
    }

    /// <summary>
    /// The duplicate check ignores case. A repeated name throws instead of returning a result, and
    /// no changes are made.
    /// </summary>
    public void CheckAndAddTrack(XmlTrackData data)
    {
        if (!IsTrackAlreadyPresent(data.Name))
        {
            CreateNewTrack(data);
        }
        else
        {
            throw new Exception(ERROR_TRACK_ALREADY_REGISTERED);
        }
    }

    private bool IsTrackAlreadyPresent(string name)
    { 
        foreach (XmlElement node in trackInfo.DocumentElement.GetElementsByTagName(TRACK_TAG))
        {
            if (node.Attributes[TRACK_NAME_ATTRIBUTE].Value.ToLower() == name.ToLower())
            return true;
        }
        return false;
    }

    /// <summary>
    /// The file is saved only here, after the element has been attached to the root.
    /// </summary>
    private void CreateNewTrack(XmlTrackData data)
    { 
        XmlElement newTrack = trackInfo.CreateElement(TRACK_TAG);

        newTrack.SetAttribute(NAME_KEY, data.Name);
        newTrack.SetAttribute(PRICE_KEY, data.Price.ToString());
        newTrack.SetAttribute(IS_LOCKED_KEY, data.isLocked.ToString());
        newTrack.SetAttribute(IS_TRACK_CIRCULAR_KEY, data.isTrackCircular.ToString());

        XmlElement trackModes = trackInfo.CreateElement(MODES_KEY);

        XmlElement raceModeNode;
        CreateTrackMode(RACE_MODE_KEY, data.RaceMode, out raceModeNode);
        trackModes.AppendChild(raceModeNode);
        XmlElement timeModeNode;
        CreateTrackMode(TIME_MODE_KEY, data.TimeMode, out timeModeNode);
        trackModes.AppendChild(timeModeNode);

        if (data.isTrackCircular)
        {
            XmlElement koModeNode;
            CreateTrackMode(KO_MODE_KEY, data.KOMode, out koModeNode);
            trackModes.AppendChild(koModeNode);
        }

        newTrack.AppendChild(trackModes);

        trackInfo.DocumentElement.AppendChild(newTrack);

        trackInfo.Save("Assets/Resources/DataFile/TrackList.xml");
    }

    /// <summary>
    /// Writes the a, b and c elements in that order, each holding Position from Item1 and Value
    /// from Item2, which ExtractModeData reads by position.
    /// </summary>
    private void CreateTrackMode(string name, TrackMode mode, out XmlElement node)
    {
        node = trackInfo.CreateElement(name);

        XmlElement firstPlace = trackInfo.CreateElement(BEST_POSITION);
        firstPlace.SetAttribute(POSITION_KEY, mode.First.Item1);
        firstPlace.SetAttribute(VALUE_KEY, mode.First.Item2.ToString());
        node.AppendChild(firstPlace);

        XmlElement secondPlace = trackInfo.CreateElement(SECODN_BEST_POSITION);
        secondPlace.SetAttribute(POSITION_KEY, mode.Second.Item1);
        secondPlace.SetAttribute(VALUE_KEY, mode.Second.Item2.ToString());
        node.AppendChild(secondPlace);

        XmlElement thirdPlace = trackInfo.CreateElement(THIRD_BEST_POSITION);
        thirdPlace.SetAttribute(POSITION_KEY, mode.Third.Item1);
        thirdPlace.SetAttribute(VALUE_KEY, mode.Third.Item2.ToString());
        node.AppendChild(thirdPlace);
    }

    /// <summary>
    /// Names match exactly and case-sensitively here, unlike the case-insensitive check in
    /// IsTrackAlreadyPresent. A name with no match returns a newly constructed XmlTrackData.
    /// </summary>
    public XmlTrackData TryGetTrackData(string trackName)
    { 
        foreach (XmlElement node in trackInfo.DocumentElement.GetElementsByTagName(TRACK_TAG))
        {
            if (trackName == node.Attributes[TRACK_NAME_ATTRIBUTE].Value)
            {
                return GetTrackData(node);
            }
        }
        return new XmlTrackData();
    }

    /// <summary>
    /// Name is read by attribute name and the other fields by position. The modes come from the
    /// first child. KOMode is filled only for circular tracks and otherwise keeps its default.
    /// </summary>
    private XmlTrackData GetTrackData(XmlElement node)
    { 
        XmlTrackData result = new XmlTrackData();

        result.Name = node.Attributes[NAME_KEY].Value;
        result.Price = int.Parse(node.Attributes[PRICE_ATTRIBUTE].Value);
        result.isLocked = bool.Parse(node.Attributes[IS_LOCKED_ATTRIBUTE].Value);
        result.isTrackCircular = bool.Parse(node.Attributes[IS_TRACK_CIRCULAR_ATTRIBUTE].Value);

        TrackMode race;
        ExtractModeData(
            (XmlElement)node.FirstChild.ChildNodes[RACE_MODE_CHILD], out race);
        result.RaceMode = race;

        TrackMode time;
        ExtractModeData(
            (XmlElement)node.FirstChild.ChildNodes[TIME_MODE_CHILD], out time);
        result.TimeMode = time;


        if (result.isTrackCircular)
        {
            TrackMode ko;
            ExtractModeData(
                (XmlElement)node.FirstChild.ChildNodes[KO_MODE_CHILD], out ko);
            result.KOMode = ko;
        }

        return result;
    }

    /// <summary>
    /// A Value that is not an integer makes int.Parse throw.
    /// </summary>
    private void ExtractModeData(XmlElement node, out TrackMode data)
    { 
        data = new TrackMode();

        data.First = new Tuple<string, int>(
             node.ChildNodes[BEST_POSITION_CHILD].Attributes[POSITION_ATTRIBUTE].Value,
            int.Parse(node.ChildNodes[BEST_POSITION_CHILD].Attributes[VALUE_ATTRIBUTE].Value));

        data.Second = new Tuple<string, int>(
             node.ChildNodes[SECODN_BEST_POSITION_CHILD].Attributes[POSITION_ATTRIBUTE].Value,
            int.Parse(node.ChildNodes[SECODN_BEST_POSITION_CHILD].Attributes[VALUE_ATTRIBUTE].Value));

        data.Third = new Tuple<string, int>(
            node.ChildNodes[THIRD_BEST_POSITION_CHILD].Attributes[POSITION_ATTRIBUTE].Value,
            int.Parse(node.ChildNodes[THIRD_BEST_POSITION_CHILD].Attributes[VALUE_ATTRIBUTE].Value));
    }
}
