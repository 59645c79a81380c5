using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Formats.Nrbf;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.Linq;

/// <summary>
/// Resposible for the ghost car animation and record comparison for the purpouses of the time mode field goals.
/// </summary>
public class GhostCarManager : MonoBehaviour
{
    /// <summary>
    /// Serialized ghost file name.
    /// </summary>
    private const string GHOST_CAR_FILE_TAIL = "_ghostInfo.dat";
    /// <summary>
    /// Path separator for the directory of a ghost car file.
    /// </summary>
    private const string GHOST_CAR_PATH_SEPARATOR = "\\";
    /// <summary>
    /// Ghost tag.
    /// </summary>
    private const string GHOST_TAG = "Ghost";
    /// <summary>
    /// Cameras object ket.
    /// </summary>
    private const string CAMERAS_KEY = "QuickCamera";
    /// <summary>
    /// Used for the MinimapDot get method.
    /// </summary>
    private const string MINIMAP_DOT = "MinimapDot";
    /// <summary>
    /// Ghost car material path.
    /// </summary>
    private const string MINIMAP_GHOST_DOT_PATH = "Materials/MinimapGhostMat";
    /// <summary>
    /// Resources path of the car prefabs from which ghost's car is picked.
    /// </summary>
    private const string CAR_PREFABS_PATH = "Prefabs/Cars";
    /// <summary>
    /// Car copy index separator.
    /// </summary>
    private const char CAR_COPY_SPLIT_SEPARATOR = '(';
    /// <summary>
    /// Fields under which a saved list keeps its items and their count.
    /// </summary>
    private const string LIST_ITEMS_KEY = "_items";
    private const string LIST_SIZE_KEY = "_size";
    /// <summary>
    /// Ghost car id.
    /// </summary>
    private const int GHOST_CAR_ID = 0;
    [Header("Cars Location")]
    /// <summary>
    /// Location of the ghost car object.
    /// </summary>
    public Transform GhostCar;
    /// <summary>
    /// Contains the profile's own cars; ghost's car is picked from the car prefabs in Resources.
    /// </summary>
    public Transform PrefabsList;
    /// <summary>
    /// Location of the player car.
    /// </summary>
    public Transform PlayerCar;
    /// <summary>
    /// Nodes recorded for the player's current run.
    /// </summary>
    private List<Node> CarRecord;
    /// <summary>
    /// Ghost car's record of the track.
    /// </summary>
    private List<Node> GhostCarRecord;
    /// <summary>
    /// Gets last node recorded.
    /// </summary>
    private Node lastRecorded;
    /// <summary>
    /// Gets or sets player's car. 
    /// </summary>
    private Transform playerCar;
    /// <summary>
    /// Gets or sets ghost's car. 
    /// </summary>
    private Transform ghostCar;
    /// <summary>
    /// Checks if the game is still loaded.
    /// </summary>
    private bool isPlaying;
    /// <summary>
    /// Flag indicating if the current track record was saved or not.
    /// </summary>
    private bool saved;
    /// <summary>
    /// Player's name associated with a record.
    /// </summary>
    private string ghostName;
    /// <summary>
    /// Track's car associated with a record.
    /// </summary>
    private string ghostCarName;
    /// <summary>
    /// Raw time of a record.
    /// </summary>
    private double ghostRawTime;
    /// <summary>
    /// Stuct of a time node for serialization and deserialization.
    /// </summary>
    [System.Serializable]
    public struct Node
    {
        /// <summary>
        /// Specifies if the break was pressed in the given frame.
        /// </summary>
        public bool isBrake;
        /// <summary>
        /// Y position of the car.
        /// </summary>
        public float yV;
        /// <summary>
        /// X position of the car.
        /// </summary>
        public float xV;
        /// <summary>
        /// Z position of the car.
        /// </summary>
        public float zV;
        /// <summary>
        /// X rotation of the car.
        /// </summary>
        public float xQ;
        /// <summary>
        /// Y roation of the car.
        /// </summary>
        public float yQ;
        /// <summary>
        /// Z rotation of the car.
        /// </summary>
        public float zQ;
        /// <summary>
        /// W rotation of the car (adds rotation around axes).
        /// </summary>
        public float wQ;
        /// <summary>
        /// Initializes node entity.
        /// </summary>
        /// <param name="xV">X position of the car.</param>
        /// <param name="yV">Y position of the car.</param>
        /// <param name="zV">Z position of the car.</param>
        /// <param name="xQ">X rotation of the car.</param>
        /// <param name="yQ">Y rotation of the car.</param>
        /// <param name="zQ">Z rotation of the car.</param>
        /// <param name="wQ">W roation of the car (adds rotation around axes).</param>
        /// <param name="isBrake">Specifies if the break was pressed in the given frame.</param>
        public Node(float xV, float yV, float zV, float xQ, float yQ, float zQ, float wQ, bool isBrake)
        {
            this.xV = xV;
            this.yV = yV;
            this.zV = zV;
            this.xQ = xQ;
            this.yQ = yQ;
            this.zQ = zQ;
            this.wQ = wQ;
            this.isBrake = isBrake;
        }

    }

    /// <summary>
    /// A struct holding a serialized ghost record.
    /// </summary>
    [System.Serializable]
    public struct GhostData
    {
        /// <summary>
        /// Player's name.
        /// </summary>
        public string playerName;
        /// <summary>
        /// Car name.
        /// </summary>
        public string carName;
        /// <summary>
        /// « non-formatted » time.
        /// </summary>
        public double rawTime;
        /// <summary>
        /// Node list.
        /// </summary>
        public List<Node> data;
        /// <summary>
        /// Initializes record holder.
        /// </summary>
        /// <param name="playerName">Hame of the player.</param>
        /// <param name="carName">Name of the car.</param>
        /// <param name="rawTime">Raw time of a record.</param>
        /// <param name="data">Node list for each game frame.</param>
        public GhostData(string playerName, string carName, double rawTime, List<Node> data)
        {
            this.playerName = playerName;
            this.carName = carName;
            this.rawTime = rawTime;
            this.data = data;
        }
    }
    /// <summary>
    /// Runs on start of object lifecycle.
    /// </summary>
    private void Start()
    {
        CarRecord = new List<Node>();
        GhostCarRecord = new List<Node>();
        playerCar = PlayerCar.GetChild(GHOST_CAR_ID);
        isPlaying = LoadIfPressent();
        if (isPlaying)
        {
            InitializeGhostCar();
            PlayAndRecordGhost();
        }

    }
    /// <summary>
    /// Runs each physics framerate frame.
    /// </summary>
    private void FixedUpdate()
    {
        if (!LapTrigger.isFinished && !isPlaying)
        {
            RecordGhost();
            
        }
    }

    /// <summary>
    /// Instantiates ghost's car.
    /// </summary>
    private void InitializeGhostCar()
    {
        foreach (GameObject prefab in Resources.LoadAll<GameObject>(CAR_PREFABS_PATH))
        {
            string nameWithoutIndex = prefab.name.Substring(4, prefab.name.Length - 4).Split(CAR_COPY_SPLIT_SEPARATOR)[0];
            if (nameWithoutIndex.Contains(ghostCarName))
            {
                Instantiate(prefab, GhostCar);
                break;
            }
        }
        ghostCar = GhostCar.GetChild(GHOST_CAR_ID);
        ghostCar.tag = GHOST_TAG;
        foreach (Collider col in ghostCar.GetComponentsInChildren<Collider>())
        {
            col.enabled = true;
            col.isTrigger = true;
        }
        foreach (MonoBehaviour mono in ghostCar.GetComponentsInChildren<MonoBehaviour>())
        {
            mono.enabled = false;
        }
        ghostCar.Find(CAMERAS_KEY).gameObject.SetActive(false);
        ghostCar.gameObject.GetComponent<CarManager>().typeOfDriver = TypeOfDriver.GHOST;
        ghostCar.gameObject.GetComponent<CarManager>().enabled = true;
        ghostCar.gameObject.GetComponent<InputManager>().enabled = true;
        ghostCar.Find(MINIMAP_DOT).GetComponent<MeshRenderer>().material = Resources.Load(MINIMAP_GHOST_DOT_PATH) as Material;
    }
    /// <summary>
    /// Starts play...record loop.
    /// </summary>
    private void PlayAndRecordGhost()
    {
        ghostCar.gameObject.SetActive(true);
        StartCoroutine(PlayAndRecord());
    }
    /// <summary>
    /// A coroutine responsible for loop play...record.
    /// </summary>
    /// <returns>A loop of actions until the player reaches triggers the finnish line.</returns>
    private IEnumerator PlayAndRecord()
    {
        int index = 0;
        while (!LapTrigger.isFinished && !PauseManager.isPaused)
        {
            if (index < GhostCarRecord.Count)
            {
                ghostCar.position = new Vector3(GhostCarRecord[index].xV, GhostCarRecord[index].yV, GhostCarRecord[index].zV);
                ghostCar.rotation = new Quaternion(GhostCarRecord[index].xQ, GhostCarRecord[index].yQ, GhostCarRecord[index].zQ, GhostCarRecord[index].wQ);
                ghostCar.gameObject.GetComponent<InputManager>().isBrake = GhostCarRecord[index].isBrake;
                index += 1;
            }
            else
            {
                ghostCar.gameObject.SetActive(false);
            }
            RecordGhost();
            yield return new WaitForFixedUpdate();
        }
    }
    /// <summary>
    /// Records a single node in the current frame.
    /// </summary>
    private void RecordGhost()
    {
        Node node;
        node.xV = playerCar.position.x;
        node.yV = playerCar.position.y;
        node.zV = playerCar.position.z;
        node.xQ = playerCar.rotation.x;
        node.yQ = playerCar.rotation.y;
        node.zQ = playerCar.rotation.z;
        node.wQ = playerCar.rotation.w;
        node.isBrake = playerCar.gameObject.GetComponent<InputManager>().isBrake;
        CarRecord.Add(node);
        lastRecorded = node;
    }
    /// <summary>
    /// Saves the record for future compatisons.
    /// </summary>
    public void Save()
    {
        if (EndGameManager.time < ghostRawTime)
        {
            string fileName = Player.SelectedTrackId + GHOST_CAR_FILE_TAIL;
            string filePath = Application.persistentDataPath + GHOST_CAR_PATH_SEPARATOR + fileName;
            FileStream serializedFile;
            if (File.Exists(filePath))
            {
                serializedFile = File.OpenWrite(filePath);
            }
            else
            {
                serializedFile = File.Create(filePath);
            }
            GhostData data = new GhostData(Player.Name, Player.SelectedCarId, EndGameManager.time, CarRecord);
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Serialize(serializedFile, data);
            serializedFile.Close();
        }

    }
    /// <summary>
    /// Loads a file with recordings.
    /// </summary>
    /// <returns>Flag indicating if the file was found or not.</returns>
    private bool LoadIfPressent()
    {
        string fileName = Player.SelectedTrackId + GHOST_CAR_FILE_TAIL;
        string filePath = Application.persistentDataPath + GHOST_CAR_PATH_SEPARATOR + fileName;
        if (File.Exists(filePath))
        {
            using FileStream serializedFile = File.OpenRead(filePath);
            GhostData data = ReadGhostData(NrbfDecoder.DecodeClassRecord(serializedFile));
            serializedFile.Close();
            ghostName = data.playerName;
            ghostCarName = data.carName;
            ghostRawTime = data.rawTime == 0 ? float.MaxValue : data.rawTime;
            GhostCarRecord = data.data;
            return true;
        }

        ghostRawTime = float.MaxValue;
        return false;
    }
    /// <summary>
    /// Takes a ghost record's values from the file's decoded records, so the file creates no
    /// objects of the types it names.
    /// </summary>
    /// <param name="record">Decoded GhostData record.</param>
    /// <returns>The ghost record.</returns>
    private static GhostData ReadGhostData(ClassRecord record)
    {
        ClassRecord list = record.GetClassRecord(nameof(GhostData.data));
        SZArrayRecord<SerializationRecord> items = (SZArrayRecord<SerializationRecord>)list.GetArrayRecord(LIST_ITEMS_KEY);
        List<Node> nodes = items.GetArray().Take(list.GetInt32(LIST_SIZE_KEY)).Cast<ClassRecord>()
            .Select(node => new Node(
                node.GetSingle(nameof(Node.xV)), node.GetSingle(nameof(Node.yV)), node.GetSingle(nameof(Node.zV)),
                node.GetSingle(nameof(Node.xQ)), node.GetSingle(nameof(Node.yQ)), node.GetSingle(nameof(Node.zQ)),
                node.GetSingle(nameof(Node.wQ)), node.GetBoolean(nameof(Node.isBrake))))
            .ToList();
        return new GhostData(record.GetString(nameof(GhostData.playerName)), record.GetString(nameof(GhostData.carName)),
            record.GetDouble(nameof(GhostData.rawTime)), nodes);
    }
}
