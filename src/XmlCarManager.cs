/*
 * Loads the car catalogue XML from Resources, or from a given TextAsset, into one XmlDocument. It
 * then answers lookups by car name and adds cars, adds colors or removes cars, saving the whole
 * document back to the CarsList.xml file after each change. Reads go by attribute and child
 * position, so the layout written by AddCar and its helpers is the layout ExtractDataFromXml
 * expects. The carName field carries the name from IsCarNameValid into the later steps of the same
 * call. Names are compared case-insensitively throughout.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Xml;

public class XmlCarManager
{
    #region TAG / KEYS
    private const string CAR_LIST_XML_FILE = "DataFile/CarsList";
    private const string CAR_TAG = "car";
    private const string EMPTY = "";
    private const string NAME_KEY = "Name";
    private const string IS_LOCKED_KEY = "IsLocked";
    private const string PRICE_KEY = "Price";
    private const string DRVIVE_TYPE_KEY = "DriveType";
    private const string STEER_ANGLE_KEY = "SteerAngle";
    private const string COLOR_KEY = "Color";
    private const string COLORS_KEY = "Colors";
    private const string TORGUE_KEY = "Torgue";
    private const string MAX_SPEED_KEY = "MaxSpeed";
    private const string BRAKE_KEY = "Brake";
    private const string UPGRADABLE_KEY = "Upgradable";
    private const string VALUE_KEY = "Value";
    private const string UPGRADE_KEY = "Upgrade";
    private const string SHIFT_KEY = "Shift";
    private const string SHIFT_PRICE_KEY = "ShiftPrice";
    private const string ORIGINAL_VALUE_KEY = "OriginalValue";
    #endregion
    #region FIELD / ATTRIBUTE
    /// <summary>
    /// With rawName false, TryGetCarValues drops the first four characters and keeps the text
    /// before the first '-': "xxxxName-2" becomes "Name".
    /// </summary>
    private const char CAR_NAME_SPLIT_SEPARATOR = '-';
    private const int CAR_SUBSTRING_START_INDEX = 4;
    private const int CAR_NAME = 0;
    private const int FAIL_VALUE = -1;
    #region CAR_INFO
    /// <summary>
    /// Order of a car's attributes as AddCar writes them: Name, IsLocked, Price.
    /// </summary>
    private const int CAR_NAME_ATTRIBUTE = 0;
    private const int IS_LOCKED_ATTRIBUTE = 1;
    private const int PRICE_ATTRIBUTE = 2;
    #endregion
    #region SIMPLE_NODE
    /// <summary>
    /// Drive-type, steer-angle and color elements each carry a single attribute, read at index 0.
    /// </summary>
    private const int DRIVE_TYPE_ATTRIBUTE = 0;
    private const int STEER_ANGLE_ATTRIBUTE = 0;
    private const int CAR_COLOR_ATTRIBUTE = 0;
    #endregion
    private const int MAX_UPGRADE_ATTRIBUTE = 0;
    #region UPGRADE
    /// <summary>
    /// Order within each upgrade element as CreateUpgradeElement writes it; index 0 is Upgrade
    /// (MAX_UPGRADE_ATTRIBUTE).
    /// </summary>
    private const int SHIFT_ATTRIBUTE = 1;
    private const int SHIFT_PRICE_UPGRADE_ATTRIBUTE = 2;
    private const int ORIGINAL_VALUE_UPGRADE_ATTRIBUTE = 3;
    #endregion
    #region XML HIERARCHY
    /// <summary>
    /// Order of a car's children: DriveType, SteerAngle, Upgradable, then Colors, which is read as
    /// the last child.
    /// </summary>
    private const int DRIVE_TYPE_CHILD = 0;
    private const int STEER_ANGLE_CHILD = 1;
    private const int UPGRAGE_INFO_CHILD = 2;

    /// <summary>
    /// Order inside Upgradable as FillUpgradeInfoToNode writes it.
    /// </summary>
    private const int MAX_SPEED_CHILD = 0;
    private const int TORGUE_CHILD = 1;
    private const int BRAKE_CHILD = 2;
    #endregion
    #endregion

    public string Message { get; private set; }

    private XmlDocument carInfo;

    /// <summary>
    /// Set only by IsCarNameValid and then read by AddCar, IsColorAlreadyRegistered and
    /// CheckAndAddCarToList within the same call.
    /// </summary>
    private string carName;

    /// <summary>
    /// If the resource is missing, Resources.Load returns null and the .text access throws;
    /// malformed XML makes LoadXml throw.
    /// </summary>
    public XmlCarManager()
    {
        TextAsset xmlCarsList = (TextAsset)Resources.Load(CAR_LIST_XML_FILE);
        carInfo = new XmlDocument();
        carInfo.LoadXml(xmlCarsList.text);
    }

    public XmlCarManager(TextAsset carXmlList)
    {
        carInfo = new XmlDocument();

        carInfo.LoadXml(carXmlList.text);
    }

    /// <summary>
    /// The &amp;&amp; runs IsCarNameValid first, which stores data.CarName into carName, so
    /// IsCarAlreadyPressent checks this call's name. An empty name returns false before carName is
    /// read.
    /// </summary>
    public bool CheckAndAddCarToList(XmlCarData data)
    {
        if (IsCarNameValid(data.CarName) && !IsCarAlreadyPressent(carName))
        {
            AddCar(data);
            // The path is relative to the process's working directory, and the whole document is
            // rewritten.
            carInfo.Save("Assets/Resources/DataFile/CarsList.xml");
            return true;
        }
        return false;
    }

    public void CheckAndAddColorToList(CarColor data, string name)
    {
        XmlNode node;
        // The name check sets carName, which IsColorAlreadyRegistered uses to find the car; a
        // car that is not in the catalogue gets nothing.
        if (IsCarNameValid(name) && !IsColorAlreadyRegistered(data.Color, out node) && node != null)
        {
            // node is the matched car's last child, its Colors element, and the new Color element
            // is appended there.
            AddColor(data, node);
            carInfo.Save("Assets/Resources/DataFile/CarsList.xml");
        }
    }

    public bool TryDeleteCar(string name)
    {
        XmlNodeList carNodeList = carInfo.GetElementsByTagName(CAR_TAG);

        for (int i = 0; i < carNodeList.Count; i++)
        {
            // Names match case-insensitively; only the first match is removed, then the list is
            // saved.
            if (carNodeList[i].Attributes[CAR_NAME_ATTRIBUTE].Value.ToLower() == name.ToLower())
            {
                carNodeList[i].ParentNode.RemoveChild(carNodeList[i]);
                carInfo.Save("Assets/Resources/DataFile/CarsList.xml");
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// With rawName true the name is used as given. With rawName false, a name shorter than four
    /// characters makes Substring throw. A name with no match returns a newly constructed
    /// XmlCarData rather than null.
    /// </summary>
    public XmlCarData TryGetCarValues(string name, bool rawName)
    {
        string value = EMPTY;

        if (!rawName)
        {
            value = name.Substring(CAR_SUBSTRING_START_INDEX).Split(CAR_NAME_SPLIT_SEPARATOR)[CAR_NAME];
        }
        else
        {
            value = name;
        }

        XmlNodeList carList = carInfo.GetElementsByTagName(CAR_TAG);

        for (int i = 0; i < carList.Count; i++)
        {
            if (carList[i].Attributes[CAR_NAME_ATTRIBUTE].Value.ToLower() == value.ToLower())
            {
                return ExtractDataFromXml(carList[i]);
            }
        }
        return new XmlCarData();
    }

    /// <summary>
    /// Every value is read by position, so a car element built with a different order or attribute
    /// count gives wrong fields or throws. Any non-numeric text makes int.Parse or bool.Parse
    /// throw. Colors become one CarColor per child of the last child.
    /// </summary>
    private XmlCarData ExtractDataFromXml(XmlNode node)
    {
        return new XmlCarData()
        {
            CarName = node.Attributes[CAR_NAME_ATTRIBUTE].Value,
            IsLocked = bool.Parse(node.Attributes[IS_LOCKED_ATTRIBUTE].Value),
            Price = int.Parse(node.Attributes[PRICE_ATTRIBUTE].Value),
            DriveType = ClassExtensions.ToDriveType(DriveType.ALL, 
            node.ChildNodes[DRIVE_TYPE_CHILD].Attributes[DRIVE_TYPE_ATTRIBUTE].Value),
            SteerAngle = int.Parse(node.ChildNodes[STEER_ANGLE_CHILD].Attributes[STEER_ANGLE_ATTRIBUTE].Value),

            MaxSpeed = new CarUpgrade()
            {
                Upgrade = int.Parse(node.ChildNodes[UPGRAGE_INFO_CHILD].ChildNodes[MAX_SPEED_CHILD].Attributes[MAX_UPGRADE_ATTRIBUTE].Value),
                Shift = int.Parse(node.ChildNodes[UPGRAGE_INFO_CHILD].ChildNodes[MAX_SPEED_CHILD].Attributes[SHIFT_ATTRIBUTE].Value),
                ShiftPrice = int.Parse(node.ChildNodes[UPGRAGE_INFO_CHILD].ChildNodes[MAX_SPEED_CHILD].Attributes[SHIFT_PRICE_UPGRADE_ATTRIBUTE].Value),
                OriginalValue = int.Parse(node.ChildNodes[UPGRAGE_INFO_CHILD].ChildNodes[MAX_SPEED_CHILD].Attributes[ORIGINAL_VALUE_UPGRADE_ATTRIBUTE].Value),
            },
            Torgue = new CarUpgrade()
            {
                Upgrade = int.Parse(node.ChildNodes[UPGRAGE_INFO_CHILD].ChildNodes[TORGUE_CHILD].Attributes[MAX_UPGRADE_ATTRIBUTE].Value),
                Shift = int.Parse(node.ChildNodes[UPGRAGE_INFO_CHILD].ChildNodes[TORGUE_CHILD].Attributes[SHIFT_ATTRIBUTE].Value),
                ShiftPrice = int.Parse(node.ChildNodes[UPGRAGE_INFO_CHILD].ChildNodes[TORGUE_CHILD].Attributes[SHIFT_PRICE_UPGRADE_ATTRIBUTE].Value),
                OriginalValue = int.Parse(node.ChildNodes[UPGRAGE_INFO_CHILD].ChildNodes[TORGUE_CHILD].Attributes[ORIGINAL_VALUE_UPGRADE_ATTRIBUTE].Value),
            },
            Brake = new CarUpgrade()
            {
                Upgrade = int.Parse(node.ChildNodes[UPGRAGE_INFO_CHILD].ChildNodes[BRAKE_CHILD].Attributes[MAX_UPGRADE_ATTRIBUTE].Value),
                Shift = int.Parse(node.ChildNodes[UPGRAGE_INFO_CHILD].ChildNodes[BRAKE_CHILD].Attributes[SHIFT_ATTRIBUTE].Value),
                ShiftPrice = int.Parse(node.ChildNodes[UPGRAGE_INFO_CHILD].ChildNodes[BRAKE_CHILD].Attributes[SHIFT_PRICE_UPGRADE_ATTRIBUTE].Value),
                OriginalValue = int.Parse(node.ChildNodes[UPGRAGE_INFO_CHILD].ChildNodes[BRAKE_CHILD].Attributes[ORIGINAL_VALUE_UPGRADE_ATTRIBUTE].Value),

            },
            CarColorsList = node.LastChild.ChildNodes.Cast<XmlNode>()
                .Select(color => new CarColor(color.Attributes[CAR_COLOR_ATTRIBUTE].Value)).ToList(),
        };
    }

    /// <summary>
    /// Returns true on the first case-insensitive match.
    /// </summary>
    private bool IsCarAlreadyPressent(string car)
    {
        XmlNodeList carsList = carInfo.GetElementsByTagName(CAR_TAG);

        foreach (XmlElement node in carsList)
        {
            if (node.Attributes[CAR_NAME_ATTRIBUTE].Value.ToLower() == car.ToLower())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only emptiness is checked; when the name is not empty it is also stored in carName.
    /// </summary>
    private bool IsCarNameValid(string carId)
    {
        if (carId.Length > 0)
        {
            carName = carId;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Scans for the car named carName and reports its last child through colors, even when the
    /// color is not found. colors is null when no car matches. If several cars match, the last
    /// one's node is reported.
    /// </summary>
    private bool IsColorAlreadyRegistered(string color, out XmlNode colors)
    { 
        XmlNodeList carsList = carInfo.GetElementsByTagName(CAR_TAG);
        XmlNode carColorNode = null;
        foreach (XmlNode node in carsList)
        {
            if (node.Attributes[CAR_NAME_ATTRIBUTE].Value.ToLower() == carName.ToLower())
            {
                carColorNode = node.LastChild;
                foreach (XmlNode child in carColorNode.ChildNodes)
                {
                    if (child.Attributes[CAR_NAME_ATTRIBUTE].Value.ToLower() == color.ToLower())
                    { 
                        colors = carColorNode;
                        return true;
                    }
                }
            }
        }
        colors = carColorNode;
        return false;
    }

    /// <summary>
    /// Children are appended in the order the readers index them. The name comes from carName,
    /// which CheckAndAddCarToList has just set to data.CarName. Only the first color in
    /// data.CarColorsList is written, and an empty list throws.
    /// </summary>
    private void AddCar(XmlCarData data)
    {
        XmlElement newCar = carInfo.CreateElement(CAR_TAG);
        newCar.SetAttribute(NAME_KEY, carName);
        newCar.SetAttribute(IS_LOCKED_KEY, data.IsLocked.ToString());
        newCar.SetAttribute(PRICE_KEY, data.Price.ToString());

        XmlElement driveTypeNode;
        CreateSimpleNode(DRVIVE_TYPE_KEY, data.DriveType.ToString(), out driveTypeNode);

        newCar.AppendChild(driveTypeNode);

        XmlElement steerAngleNode;
        CreateSimpleNode(STEER_ANGLE_KEY, data.SteerAngle.ToString(), out steerAngleNode);
        newCar.AppendChild(steerAngleNode);

        XmlElement upgradeNode;
        FillUpgradeInfoToNode(out upgradeNode, data);
        newCar.AppendChild(upgradeNode);

        XmlElement colors = carInfo.CreateElement(COLORS_KEY);
        XmlElement color = carInfo.CreateElement(COLOR_KEY);
        color.SetAttribute(NAME_KEY, data.CarColorsList[CAR_COLOR_ATTRIBUTE].Color);
        colors.AppendChild(color);
        newCar.AppendChild(colors);

        carInfo.DocumentElement.AppendChild(newCar);
    }

    /// <summary>
    /// The attributes are written in the order that SHIFT_ATTRIBUTE and the following constants
    /// index.
    /// </summary>
    private void CreateUpgradeElement(string name, CarUpgrade data, out XmlElement node)
    {
        node = carInfo.CreateElement(name);
        node.SetAttribute(UPGRADE_KEY, data.Upgrade.ToString());
        node.SetAttribute(SHIFT_KEY, data.Shift.ToString());
        node.SetAttribute(SHIFT_PRICE_KEY, data.ShiftPrice.ToString());
        node.SetAttribute(ORIGINAL_VALUE_KEY, data.OriginalValue.ToString());
    }

    /// <summary>
    /// MaxSpeed, Torgue, Brake are appended in the order MAX_SPEED_CHILD, TORGUE_CHILD and
    /// BRAKE_CHILD expect.
    /// </summary>
    private void FillUpgradeInfoToNode(out XmlElement node, XmlCarData data)
    {
        node = carInfo.CreateElement(UPGRADABLE_KEY);

        XmlElement speedInfo;

        CreateUpgradeElement(MAX_SPEED_KEY, data.MaxSpeed, out speedInfo);

        node.AppendChild(speedInfo);

        XmlElement torgueInfo;

        CreateUpgradeElement(TORGUE_KEY, data.Torgue, out torgueInfo);

        node.AppendChild(torgueInfo);

        XmlElement brakeInfo;

        CreateUpgradeElement(BRAKE_KEY, data.Brake, out brakeInfo);

        node.AppendChild(brakeInfo);
    }

    private void CreateSimpleNode(string name, string value, out XmlElement node)
    {
        node = carInfo.CreateElement(name);
        node.SetAttribute(VALUE_KEY, value);
    }

    /// <summary>
    /// Does not save; CheckAndAddColorToList saves afterwards.
    /// </summary>
    private void AddColor(CarColor data, XmlNode colors)
    {
        XmlElement newColor = carInfo.CreateElement(COLOR_KEY);
        newColor.SetAttribute(NAME_KEY, data.Color.ToString());
        colors.AppendChild(newColor);
    }
}
