/// <summary>
/// Plain data holders for a track: name, price, lock and circular flags, and one TrackMode per race
/// mode, each holding three string-and-int pairs.
/// </summary>
public struct XmlTrackData
{
    public string Name { get; set; }
    public int Price { get; set; }
    public bool isLocked { get; set; }
    public bool isTrackCircular { get; set; }
    public TrackMode RaceMode { get; set; }
    public TrackMode TimeMode { get; set; }
    public TrackMode KOMode { get; set; }
}

public struct TrackMode
{
    public System.Tuple<string, int> First { get; set; }
    public System.Tuple<string, int> Second { get; set; }
    public System.Tuple<string, int> Third { get; set; }
}
