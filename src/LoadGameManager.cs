using UnityEngine;
using UnityEngine.UI;
using System.Xml;

/// <summary>
/// Checks a name and password against a profile stored in PlayerPrefs, keyed by the player name,
/// and loads that profile's XML into Player before Load finishes setup.
/// </summary>
public class LoadGameManager : MonoBehaviour
{
    private const string EMPTY = "";

    //ne menjati takodje
    private const int MINIMAL_REQUIRED_LENGTH = 0;

    [Header("InputFields")]
    public InputField NameField;
    public InputField PasswordField;
   

    [Header("Images")]
    public GameObject NameFieldImage;
    public GameObject PasswordFieldImage;
    public GameObject DeleteButtonImage;

    [Header("Speach Bubles")]
    public GameObject NameFieldBuble;
    public GameObject PasswordFieldBuble;
    public GameObject DeleteButtonBuble;

    [Header("Buttons")]
    public Button LoadButton;
    public Button DeleteButton;

    //za validaciju podataka kod 
    private bool isPasswordOK;
    private bool isNameOK;
    private bool isNameFieldActivated;
    private bool isPasswordFieldActivated;

    /// <summary>
    /// Both buttons stay disabled until Update sees a non-empty password.
    /// </summary>
    void Start()
    {
        //button-i gase
        LoadButton.interactable = false;
        DeleteButton.interactable = false;

    }

    void Update()
    {
        //info bubble se gase ao polja postanu aktivna 
        if (NameField.isFocused)
        {
            ClearDeleteBuble();
            ClearNameBuble();

        }
        if (PasswordField.isFocused)
        {
            ClearDeleteBuble();
            ClearPasswordBuble();

        }

        //ActivatedField promeljiva se menja u true kad bilo koje od input polja dobije fokus
        if (NameField.isFocused && !isNameFieldActivated)
        {
            isNameFieldActivated = true;
        }
        if (PasswordField.isFocused && !isPasswordFieldActivated)
        {
            isPasswordFieldActivated = true;
        }

        //kad se fokus sa input fielda izmeni(tj na butkonu se napravi klik) proverava se da li je validan input, i ako jeste, 
        //ActivatedField promeljiva se vraca na false
        if (!NameField.isFocused && isNameFieldActivated)
        {
            isNameFieldActivated = false;
            CheckName();

        }

        //da bi se proverila sifra nije dovoljno samo to sto se u password
        //field upisalo otliznuto od praznog stringa, vec mora da se oslobodi i name field (ovim se 
        //obezbedjuje da se zna da je user validan, a bez ove provere se desava da se samo ispise neveraziti 
        //password bubble
        if (isNameOK && !PasswordField.isFocused && isPasswordFieldActivated && PasswordField.text.Length > MINIMAL_REQUIRED_LENGTH)
        {
            isPasswordFieldActivated = false;
            PasswordCheck();
        }
        else if (PasswordField.text.Length == 0 || (!isNameOK && PasswordField.text.Length >= 0))
        {
            ShowPasswordWarning();
        }

        //button-i se pale/gase ako su sva potrebna polja popunjena,
        LoadButton.interactable = PasswordField.text.Length > MINIMAL_REQUIRED_LENGTH;
        DeleteButton.interactable = PasswordField.text.Length > MINIMAL_REQUIRED_LENGTH;
    }

    //provera da li korisnick oime postoji
    private void CheckName()
    {
        // Profiles are stored under the player name as the key, so the name exists only if that
        // key exists.
        isNameOK = PlayerPrefs.HasKey(NameField.text);
        if (isNameOK)
        {
            //namestanje koja ce se informacija ucitati prilikom load-a i 
            //ucitavanje informacija 
            Player.Name = NameField.text;

            // Player.player must hold the profile XML before Player.GetPassword or Player.FillInfo
            // is called.
            Player.player = new XmlDocument();
            Player.player.LoadXml(PlayerPrefs.GetString(NameField.text));
        }
        else
        {
            ShowNameWarning();
        }
    }
    //provera da li je password jednak password-u korisnika
    private void PasswordCheck()
    {
        
        isPasswordOK = PasswordField.text == Player.GetPassword();
        if (!isPasswordOK)
        {
            ShowPasswordWarning();
        }
    }

    /// <summary>
    /// Checks the name and the password as they stand when a button is pressed, since Update checks
    /// a field only once it loses focus.
    /// </summary>
    private bool CheckLogin()
    {
        CheckName();
        if (isNameOK)
        {
            PasswordCheck();
        }
        return isNameOK && isPasswordOK;
    }

    //funckije za clear-ovanje skocnih info pop-up-ova
    private void ClearNameBuble()
    {
        NameFieldImage.gameObject.SetActive(false);
        NameFieldBuble.SetActive(false);
    }
    private void ClearPasswordBuble()
    {
        PasswordFieldImage.gameObject.SetActive(false);
        PasswordFieldBuble.SetActive(false);
    }
    private void ClearDeleteBuble()
    {
        DeleteButtonImage.gameObject.SetActive(false);
        DeleteButtonBuble.SetActive(false);

    }

    //metoda za ucitavanje igrice 
    public bool Load()
    {
        if (!CheckLogin())
        {
            return false;
        }
        //Ovo znaci dovrsetak ras setupa za taj player objekat
        Player.FillInfo();
        return true;
    }

    //metoda za brisanje igrice
    public void Delete()
    {
        if (!CheckLogin())
        {
            return;
        }
        // Removes the whole profile stored under the name, then clears both fields so the deleted
        // name can't be reused at once.
        PlayerPrefs.DeleteKey(NameField.text);
        NameField.text = EMPTY;
        PasswordField.text = EMPTY;
        ShowDeleteInfo();
    }

    //prikaz obavestenja 
    private void ShowNameWarning()
    {
        // The warning shows only when there is text to reject, and it clears that text so the user
        // has to type again.
        if (NameField.text != EMPTY)
        {
            NameFieldImage.gameObject.SetActive(true);
            NameFieldBuble.SetActive(true);
            NameField.text = EMPTY;
        }

    }
    private void ShowPasswordWarning()
    {
        if (PasswordField.text != EMPTY)
        {
            PasswordFieldImage.gameObject.SetActive(true);
            PasswordFieldBuble.SetActive(true);
            PasswordField.text = EMPTY;
        }
    }
    private void ShowDeleteInfo()
    {
        DeleteButtonBuble.SetActive(true);
        DeleteButtonImage.SetActive(true);
    }
}
