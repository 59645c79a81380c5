/*
 * Value types grouping one car's settings with three CarUpgrade stats and a list of CarColor
 * entries; each constructor copies its arguments into the properties unchanged.
 */
using System.Collections.Generic;

public struct XmlCarData
{
    public string CarName { get; set; }
    public bool IsLocked { get; set; }
    public DriveType DriveType { get; set; }
    public int SteerAngle { get; set; }
    public int Price { get; set; }
    public CarUpgrade MaxSpeed { get; set; }
    public CarUpgrade Torgue { get; set; }
    public CarUpgrade Brake { get; set; }
    /// <summary>
    /// The list is a reference, so copies of this struct share one list, and a change made through
    /// any copy shows in all of them.
    /// </summary>
    public List<CarColor> CarColorsList { get; set; }
    public XmlCarData(
        string carName,
        bool isLocked,
        DriveType driveType,
        int steerAngle,
        int price,
        CarUpgrade maxSpeed,
        CarUpgrade torgue, 
        CarUpgrade brake,
        List<CarColor> carColorsList)
    {
        CarName = carName;
        IsLocked = isLocked;
        DriveType = driveType;
        SteerAngle = steerAngle;
        Price = price;
        MaxSpeed = maxSpeed;
        Torgue = torgue;
        Brake = brake;
        CarColorsList = carColorsList;
    }
}

public struct CarUpgrade
{
    public int Upgrade { get; set; }
    public int Shift { get; set; }
    public int ShiftPrice { get; set; }
    public int OriginalValue { get; set; }

    /// <summary>
    /// A default-constructed CarUpgrade leaves all four values at 0, as with any struct.
    /// </summary>
    public CarUpgrade(int upgrade, int shift, int shiftPrice, int originalValue)
    {
        Upgrade = upgrade;
        Shift = shift;
        ShiftPrice = shiftPrice;
        OriginalValue = originalValue;
    }
}

public struct CarColor
{
    public string Color { get; set; }

    public CarColor(
        string color)
    {
        Color = color;
    }
}
