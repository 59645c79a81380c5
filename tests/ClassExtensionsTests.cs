/*
 * Checks the DriveType and GameMode extensions: each drive type round-trips through its text, the
 * mode labels are as shown, and any text matching no drive type, such as lowercase "all" or null,
 * yields FRONT.
 */
using Xunit;

public class ClassExtensionsTests
{
    [Fact]
    public void DriveTypesAndModeLabelsConvertBothWays()
    {
        foreach (DriveType type in new[] { DriveType.ALL, DriveType.FRONT, DriveType.BACK })
        {
            Assert.Equal(type, DriveType.ALL.ToDriveType(type.ConvertToString()));
        }
        Assert.Equal("BACK", DriveType.BACK.ConvertToString());
        Assert.Equal("Race Mode", GameMode.RACE.ConvertToString());
        Assert.Equal("Time Mode", GameMode.TIME.ConvertToString());
        Assert.Equal("K.O. Mode", GameMode.KO.ConvertToString());
    }

    [Fact]
    public void UnknownDriveTextFallsBackToFront()
    {
        Assert.Equal(DriveType.FRONT, DriveType.BACK.ToDriveType("all"));
        Assert.Equal(DriveType.FRONT, DriveType.BACK.ToDriveType(null));
    }
}
