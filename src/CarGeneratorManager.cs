using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns the AI cars and then the player's car on the start positions, and counts them for the lap
/// and position logic.
/// </summary>
public class CarGeneratorManager : MonoBehaviour
{
    //const string-ovi mora da se menjaju ao je promena betol-a 

    private const string AI_TAG = "AI";

    private const string PLAYER_TAG = "Player";

    private const string CAMERAS_KEY = "QuickCamera";

    private const string MINIMAP_DOT = "MinimapDot";

    private const string MINIMAP_PLAYER_DOT_PATH = "Materials/MinimapPlayerMat";

    private const string MINIMAP_AI_DOT_PATH = "Materials/MinimapAIMat";

    [Header("Car Lists")]
    public Transform CarPrefabs;
    public Transform AICarList;
    public Transform PlayerCar;

    [Header("Start Position")]
    public Transform StartPositions;

    [Header("Managers")]
    public GameObject PositionManager;
    public GameObject SpeedomoeternManager;
    public GameObject MinimapManager;

    //prosledjuje se Position managerus
    public static int numberOfCars;

    //reseta se prilikom izlaza iz trake , metoda u position menagerru
    public static List<int> carsGeneratedIndexes;

    void Start()
    {
        //da bi se resetovala broj autiva od promene n saze ieposnih
        numberOfCars = 0;
        carsGeneratedIndexes = new List<int>();

        if (Player.gameMode == GameMode.RACE)
        {
            // RACE mode always spawns 4 AI cars, so StartPositions needs at least 5 children.
            GenerateAICars(4);

        }
        else if (Player.gameMode == GameMode.KO)
        {
            /*
             * Ova logika sa KO modom kaze da ne moze da se brine auto
             * drugi krug u cirkularnoj stazi
             * 
             * Takodje vazi i to i da se na necirkular stazi beat the time covori auto koji je prvi presao metu
             */
            GenerateAICars(LapTrigger.totalNumberOfLaps - 1);
        }
        //pri logici time nema AI-eva


        GeneratePlayerCar();

        LapTrigger.numberOfCars = numberOfCars;
        PositionManager.SetActive(true);
        SpeedomoeternManager.SetActive(true);
    }




    /*
     * Metoda za generisanje AI automobila
     * Generise autmoobile do n-1 (n council-ima u listi prefaba automobila
     * Cuva iseznute auitmobile u listi
     * Postavljanje pozicije ocekuje da pozicije u hierarhiji stavlja ojednako len-a se za startne pozicije 
     * 
     */
    private void GenerateAICars(int n)
    {

        System.Random random = new System.Random();

        //for n mora da bude =< broja znacka na pis-u, a sa + dela, n mora da bude  =< broj car-ova - 1, zbog igrica
        //registruje se sa igraca
        for (int i = 0; i < n; ++i)
        {
            // Prefabs are picked at random with repeats allowed, and the indexes are kept in
            // carsGeneratedIndexes.
            int index = random.Next(0, CarPrefabs.childCount);
            Transform aiCar = CarPrefabs.GetChild(index);
            carsGeneratedIndexes.Add(index);
            //kastovanje datog (trenutnog aja) za ai
            SetAICarValues(aiCar);
            //kastovanje da bude instanca meta componente
            Instantiate(aiCar, StartPositions.GetChild(i).position, StartPositions.GetChild(i).rotation, AICarList);

            numberOfCars++;
        }
    }

    /*
     * Metoda za generisanje igracevog automobila
     */
    private void GeneratePlayerCar()
    {
        // Returns the first prefab whose name contains the selected car id. If none matches it
        // returns null, and the calls after it throw.
        Transform playerCar = FindPlayerCar();
        SetPlayerCarValues(playerCar);

        Instantiate(playerCar, StartPositions.GetChild(numberOfCars).position, StartPositions.GetChild(numberOfCars).rotation, PlayerCar);
        numberOfCars++;

        // The minimap and camera are turned on only after the player's car exists.
        MinimapManager.GetComponent<MinimapManager>().enabled = true;
        //da bi se ukljucila kamera
        Camera.main.GetComponent<CameraControler>().enabled = true;
    }

    /*
     * Metoda za pronalazak igracevog automobila
     * Ocekuje se da auimboli u hierarhiji imaju brojeve po abc. 
     * Vraca null ao je vrenost igraca u glupom prefabu(nije car u childovima)
     */
    private Transform FindPlayerCar()
    {
        for (int i = 0; i < CarPrefabs.childCount; ++i)
        {
            if (CarPrefabs.GetChild(i).name.Contains(Player.SelectedCarId))
            {
                return CarPrefabs.GetChild(i);
            }
        }
        return null;
    }

    /*
     * Metoda za postavljanje vrednosti igracevog automobila
     * Metoda vrantij pojedina objec that is already there but has no 
     * tag hence no functionality so code recignizes the player 
     * and spins up so on the car
     * 
     */
    private void SetPlayerCarValues(Transform playerCar)
    {

        playerCar.tag = PLAYER_TAG;
        playerCar.GetComponent<Rigidbody>().useGravity = true;

        //tag na collider jer triger koristi collider
        playerCar.gameObject.GetComponentInChildren<Collider>().tag = PLAYER_TAG;

        //usled petcpu management logici mora da se ovaj objekat u ovode blizu mesta AI kao sto i jeste
        playerCar.GetComponent<CarManager>().typeOfDriver = TypeOfDriver.PLAYER;

        //mapa 
        playerCar.Find(MINIMAP_DOT).GetComponent<MeshRenderer>().material = Resources.Load(MINIMAP_PLAYER_DOT_PATH) as Material;

        // All scripts are turned on first, then the CarManager is turned off again so the car
        // stays still until StartCars.
        foreach (MonoBehaviour mono in playerCar.GetComponentsInChildren<MonoBehaviour>())
        {
            mono.enabled = true;
        }


        playerCar.GetComponent<CarManager>().enabled = false;



    }

    

    /*
     * Metoda za postavljanje vrednosti AI automobila
     * 
     * 
     */
    private void SetAICarValues(Transform aiCar)
    {

        aiCar.tag = AI_TAG;
        // The child collider gets the tag too, because triggers check the tag of the collider they
        // touch.
        aiCar.gameObject.GetComponentInChildren<Collider>().tag = AI_TAG;

        // za svaki AI car se gasi "drugi pogled" u igrici
        aiCar.Find(CAMERAS_KEY).gameObject.SetActive(false);

        //mapa
        aiCar.Find(MINIMAP_DOT).GetComponent<MeshRenderer>().material = Resources.Load(MINIMAP_AI_DOT_PATH) as Material;
        //player
        aiCar.GetComponent<Rigidbody>().useGravity = true;

        foreach (MonoBehaviour mono in aiCar.GetComponentsInChildren<MonoBehaviour>())
        {
            mono.enabled = true;
        }


        //ONCE ai enabled diver management child ce se desi instance te mis pa da se bude u kontakt,s pervid dae bude 
        //pogotvu to sa inappyl forceom, ai prvo pali aware diver management-a
        aiCar.GetComponent<CarManager>().typeOfDriver = TypeOfDriver.AI;
        aiCar.GetComponent<CarManager>().enabled = false;


    }

}
