using System.Xml;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Creates a new PlayerPrefs profile whose XML holds the password, a starting balance of 1000
/// points and empty car and track lists.
/// </summary>
public class NewGameManager : MonoBehaviour
{
    //konstatne da bi napravio novi player-za xml fajl
    private const string PLAYER_XML_BEGINING = "<player password=\"";
    /// <summary>
    /// Joined with the escaped password, for example "ab1" gives &lt;player password="ab1" points
    /// ="1000"&gt;&lt;cars&gt;&lt;/cars&gt;&lt;tracks&gt;&lt;/tracks&gt;&lt;/player&gt;.
    /// </summary>
    private const string PLAYER_XML_ENDING = "\" points =\"1000\"><cars></cars><tracks></tracks></player>";

    private const string EMPTY_STRING = "";
    //posotje minimalna potrebna duzina password-a
    private const int MINIMAL_PASSWORD_LENGTH = 2;

    [Header("Buttons")]
    public Button CreateButton;

    [Header("Input Fields")]
    public InputField NameField;
    public InputField Password;

    [Header("Images")]
    public Image NameFieldImage;
    public Image PasswordFieldImage;

    [Header("Speach Bubles")]
    public GameObject NameFieldBuble_UsedName;
    public GameObject NameFieldBuble_NameTooShort;
    public GameObject PasswordFieldBuble;

 

    //za nemjenjanje stanja creat dugmeta 
    private bool isPasswordOK;
    private bool isNameOK;
    private bool isNameFieldActivated;
    private bool isPasswordFieldActivated;

    void Start()
    {
        CreateButton.interactable = false;
    }

    void Update()
    {
        //info bubles gube aktivnost ao posotji fokus na polju
        if(NameField.isFocused)
        {
            ClearNameBuble();
        }
        if (Password.isFocused)
        {
            ClearPasswordBuble();
        }

        //namestande da se zna da je bilo aktivanosti na input field-ovima
        if (NameField.isFocused && !isNameFieldActivated)
        {
            isNameFieldActivated = true;
        }
        if (Password.isFocused && !isPasswordFieldActivated)
        {
            isPasswordFieldActivated = true;
        }

        //provere i resetat vrednosti ao je bilo promena u input poljima
        if (!NameField.isFocused && isNameFieldActivated)
        {
            isNameFieldActivated = false;
            CheckName();

        }
        if (!Password.isFocused && isPasswordFieldActivated)
        {
            isPasswordFieldActivated = false;
            PasswordCheck();

        }

        //button se aktivira ako su oba name i pasword polja puna
        CreateButton.interactable = Password.text.Length > MINIMAL_PASSWORD_LENGTH && NameField.text.Length > MINIMAL_PASSWORD_LENGTH;




    }

    //provera name stringa
    private void CheckName()
    {
        // A name is accepted only if no profile uses it yet and it is longer than 2 characters.
        isNameOK = !PlayerPrefs.HasKey(NameField.text) && NameField.text.Length > MINIMAL_PASSWORD_LENGTH;
        if (!isNameOK)
        {
            ShowNameWarning();
        }
    }
    //provera password-a
    private void PasswordCheck()
    {
        isPasswordOK = Password.text.Length > MINIMAL_PASSWORD_LENGTH;
        if (!isPasswordOK)
        {
            ShowPasswordWarning();
        }
    }

    //metoda za pravljenje novog korisnika
    public void CreateAccount()
    {
        //prvo pravim game prefs da bih imao player object 
        PlayerPrefs.SetString(NameField.text, PLAYER_XML_BEGINING + System.Security.SecurityElement.Escape(Password.text) + PLAYER_XML_ENDING);

        //namestanje koja ce se informacija ucitati prilikom load-a i 
        //ucitavanje informacija 
        Player.Name = NameField.text;

        Player.player = new XmlDocument();
        Player.player.LoadXml(PlayerPrefs.GetString(Player.Name));

        //Ovo znaci dovrsetak ras setupa za taj player objekat
        Player.FillInfo();
        


    }

    //gasenje infobubl-ova
    private void ClearNameBuble()
    {
        NameFieldImage.gameObject.SetActive(false);
        NameFieldBuble_UsedName.SetActive(false);
        NameFieldBuble_NameTooShort.SetActive(false);
    }
    private void ClearPasswordBuble()
    {
        PasswordFieldImage.gameObject.SetActive(false);
        PasswordFieldBuble.SetActive(false);
    }

    //prikzivanje infobubl-ova kao reakcija na pogresne inputa
    private void ShowNameWarning()
    {
        // A long enough name that still failed must already be taken. A shorter, non-empty name is
        // too short. The field is cleared in either case.
        if (NameField.text.Length > MINIMAL_PASSWORD_LENGTH)
        {
            NameFieldImage.gameObject.SetActive(true);
            NameFieldBuble_UsedName.SetActive(true);
        }
        else if (NameField.text != EMPTY_STRING)
        {
            NameFieldImage.gameObject.SetActive(true);
            NameFieldBuble_NameTooShort.SetActive(true);
        }

        NameField.text = EMPTY_STRING;
    }
    private void ShowPasswordWarning()
    {
        if (Password.text != EMPTY_STRING)
        {
            PasswordFieldImage.gameObject.SetActive(true);
            PasswordFieldBuble.SetActive(true);
            Password.text = EMPTY_STRING;
        }
    }
}
