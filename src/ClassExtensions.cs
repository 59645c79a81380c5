/// <summary>
/// Maps drive types and game modes to and from their display strings. ToDriveType ignores the value
/// it is called on and parses only the input string. Matching is exact and case-sensitive, and any
/// unknown input falls back to FRONT. The ConvertToString overloads return null for values outside
/// the listed cases.
/// </summary>
public enum DriveType
{
    ALL,
    FRONT,
    BACK
}
public static class ClassExtensions
{
    private const string ALL_KEY = "ALL";
    private const string FRONT_KEY = "FRONT";
    private const string BACK_KEY = "BACK";
    private const string KO_MODE_KEY = "K.O. Mode";
    private const string RACE_MODE_KEY = "Race Mode";
    private const string TIME_MODE_KEY = "Time Mode";

    public static DriveType ToDriveType(this DriveType driveType, string input)
    {
        switch (input)
        {
            case ALL_KEY:
                return DriveType.ALL;
            case FRONT_KEY:
                return DriveType.FRONT;
            case BACK_KEY:
                return DriveType.BACK;
            // Null or unrecognised input, such as "all" in lower case, becomes FRONT.
            default:
                return DriveType.FRONT;
        }
    }

    public static string ConvertToString(this DriveType driveType)
    {
        switch (driveType)
        {
            case DriveType.ALL:
                return ALL_KEY;
            case DriveType.FRONT:
                return FRONT_KEY;
            case DriveType.BACK:
                return BACK_KEY;
            default:
                return null;
        }
    }

    /// <summary>
    /// Gives the label shown for each game mode; any other value yields null.
    /// </summary>
    public static string ConvertToString(this GameMode gameMode)
    {
        switch (gameMode)
        {
            case GameMode.RACE:
                return RACE_MODE_KEY;
            case GameMode.TIME:
                return TIME_MODE_KEY;
            case GameMode.KO:
                return KO_MODE_KEY;
            default:
                return null;
        }
    }
}
