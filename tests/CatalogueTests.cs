// J27: the car and track catalogues through their own readers and editors, on the test's copy of Assets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Xunit;

/// <summary>
/// Each test runs the catalogue readers and editors against its own copied DataFile folder, so cars
/// and tracks added or deleted here never reach another test.
/// </summary>
public class CatalogueTests : GameTest
{
    /// <summary>
    /// The second and third places take half and a quarter of the value with integer division:
    /// Mode("1st", 320) gives 320, 160 and 80.
    /// </summary>
    private static TrackMode Mode(string first, int value) => new TrackMode
    {
        First = Tuple.Create(first, value), Second = Tuple.Create("2nd", value / 2), Third = Tuple.Create("3rd", value / 4)
    };

    /// <summary>
    /// A fixed sample car: the test expects it back as locked, price 1200, BACK drive and steer
    /// angle 40, with the single colour Yellow.
    /// </summary>
    private static XmlCarData Car(string name) => new XmlCarData(name, true, DriveType.BACK, 40, 1200,
        new CarUpgrade(70, 15, 300, 280), new CarUpgrade(350, 60, 320, 700), new CarUpgrade(2500, 400, 90, 4500),
        new List<CarColor> { new CarColor("Yellow") });

    // Reads the saved file itself, to see just what was written (colours in order, duplicate entries).
    private static string[] Saved(string file, string path)
    {
        XmlDocument saved = new XmlDocument();
        saved.Load("Assets/Resources/DataFile/" + file);
        // The XPath selects attribute nodes, so each node's Value is the attribute text, kept in
        // file order.
        return saved.SelectNodes(path).Cast<XmlNode>().Select(n => n.Value).ToArray();
    }

    /// <summary>
    /// The car name goes into the XPath between single quotes, so it must not contain one.
    /// </summary>
    private static string[] Colours(string car) => Saved("CarsList.xml", $"//car[@Name='{car}']/Colors/Color/@Name");

    [Fact]
    public void ShippedCarsAndTracksReadWithTheirValues()
    {
        XmlCarManager cars = new XmlCarManager();
        // The test expects the prefab id "Car_Alpha-Blue" to resolve to the Alpha entry, and the
        // lowercase "bravo" to resolve to Bravo.
        XmlCarData alpha = cars.TryGetCarValues("Car_Alpha-Blue", false);
        Assert.Equal(("Alpha", false, 0, DriveType.FRONT, 30), (alpha.CarName, alpha.IsLocked, alpha.Price, alpha.DriveType, alpha.SteerAngle));
        Assert.Equal(new CarUpgrade(50, 10, 100, 200), alpha.MaxSpeed);
        Assert.Equal(new CarUpgrade(200, 50, 150, 400), alpha.Torgue);
        Assert.Equal(new CarUpgrade(1000, 250, 50, 3000), alpha.Brake);
        XmlCarData bravo = cars.TryGetCarValues("bravo", true);
        Assert.Equal(("Bravo", true, 800, DriveType.ALL, 35), (bravo.CarName, bravo.IsLocked, bravo.Price, bravo.DriveType, bravo.SteerAngle));
        Assert.Equal(new CarUpgrade(60, 20, 200, 260), bravo.MaxSpeed);
        Assert.Equal(new CarUpgrade(300, 100, 250, 600), bravo.Torgue);
        Assert.Equal(new CarUpgrade(2000, 500, 100, 4000), bravo.Brake);
        // An unknown name yields a data object whose CarName is null, not a null result.
        Assert.Null(cars.TryGetCarValues("Zulu", true).CarName);

        XmlTrackManager tracks = new XmlTrackManager();
        XmlTrackData circle = tracks.TryGetTrackData("CircleTrack");
        Assert.Equal(("CircleTrack", 0, false, true), (circle.Name, circle.Price, circle.isLocked, circle.isTrackCircular));
        Assert.Equal(Tuple.Create("1st", 300), circle.RaceMode.First);
        Assert.Equal(Tuple.Create("02:00:0", 100), circle.TimeMode.Third);
        Assert.Equal(Tuple.Create("2nd", 250), circle.KOMode.Second);
        XmlTrackData coast = tracks.TryGetTrackData("CoastTrack");
        Assert.Equal(("CoastTrack", 500, true, false), (coast.Name, coast.Price, coast.isLocked, coast.isTrackCircular));
        Assert.Equal(Tuple.Create("00:50:0", 250), coast.TimeMode.Second);
        // CoastTrack is not circular, so its knockout mode comes back with no first place.
        Assert.Null(coast.KOMode.First);
    }

    [Fact]
    public void AddedCarAndColourAndDeletedCarAreReadBackFromTheSavedList()
    {
        // Every step uses a new XmlCarManager, so each one reads what the previous step saved to
        // the file.
        Assert.True(new XmlCarManager().CheckAndAddCarToList(Car("Charlie")));
        new XmlCarManager().CheckAndAddColorToList(new CarColor("White"), "Charlie");
        XmlCarData charlie = new XmlCarManager().TryGetCarValues("Charlie", true);
        Assert.Equal(("Charlie", true, 1200, DriveType.BACK, 40), (charlie.CarName, charlie.IsLocked, charlie.Price, charlie.DriveType, charlie.SteerAngle));
        Assert.Equal(Car("Charlie").MaxSpeed, charlie.MaxSpeed);
        Assert.Equal(Car("Charlie").Torgue, charlie.Torgue);
        Assert.Equal(Car("Charlie").Brake, charlie.Brake);
        // The added colour is appended after the car's existing Yellow, in that order.
        Assert.Equal(new[] { "Yellow", "White" }, Colours("Charlie"));

        // Deletion matches the name without regard to case.
        Assert.True(new XmlCarManager().TryDeleteCar("CHARLIE"));
        XmlCarManager reloaded = new XmlCarManager();
        Assert.Null(reloaded.TryGetCarValues("Charlie", true).CarName);
        Assert.Equal("Alpha", reloaded.TryGetCarValues("Alpha", true).CarName);
        // A second delete returns false, and adding a colour to the missing car writes nothing.
        Assert.False(reloaded.TryDeleteCar("Charlie"));
        reloaded.CheckAndAddColorToList(new CarColor("White"), "Charlie");
        Assert.Empty(Colours("Charlie"));
    }

    [Fact]
    public void AddedTracksAreReadBackAndOnlyCircularOnesKeepAKnockoutMode()
    {
        // Both tracks are given the same knockout mode, so only isTrackCircular decides whether it
        // is kept.
        foreach (bool circular in new[] { true, false })
        {
            string name = circular ? "RingTrack" : "HillTrack";
            new XmlTrackManager().CheckAndAddTrack(new XmlTrackData
            {
                Name = name, Price = 300, isLocked = true, isTrackCircular = circular,
                RaceMode = Mode("1st", 320), TimeMode = Mode("00:45:0", 280), KOMode = Mode("1st", 440)
            });
            XmlTrackData track = new XmlTrackManager().TryGetTrackData(name);
            Assert.Equal((name, 300, true, circular), (track.Name, track.Price, track.isLocked, track.isTrackCircular));
            Assert.Equal(Mode("1st", 320), track.RaceMode);
            Assert.Equal(Mode("00:45:0", 280), track.TimeMode);
            // A non-circular track reads back a default TrackMode as its knockout mode.
            Assert.Equal(circular ? Mode("1st", 440) : new TrackMode(), track.KOMode);
        }
    }

    [Fact]
    public void AlreadyPresentCarsTracksAndColoursAreNotAddedTwice()
    {
        // "ALPHA" matches Alpha regardless of case, so the add returns false and the file keeps
        // one Alpha entry.
        Assert.False(new XmlCarManager().CheckAndAddCarToList(Car("ALPHA")));
        // "red" matches the stored "Red", so no colour is added.
        new XmlCarManager().CheckAndAddColorToList(new CarColor("red"), "Alpha");
        Assert.Equal(new[] { "Blue", "Red" }, Colours("Alpha"));
        Assert.Equal(new[] { "Alpha", "Bravo" }, Saved("CarsList.xml", "//car/@Name"));

        // Assert.Throws needs exactly System.Exception, not a subtype, for a track name that
        // already exists in any case.
        Assert.Throws<Exception>(() => new XmlTrackManager().CheckAndAddTrack(new XmlTrackData
        {
            Name = "circletrack", Price = 9, isTrackCircular = false, RaceMode = Mode("1st", 1), TimeMode = Mode("1st", 1)
        }));
        // The failed add leaves the track list unchanged.
        Assert.Equal(new[] { "CircleTrack", "CoastTrack" }, Saved("TrackList.xml", "//track/@Name"));
    }
}
