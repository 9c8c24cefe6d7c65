using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Stores the world settings from the menu in PlayerPrefs, where LazyFloodFill reads them in Awake.
/// </summary>
public class WorldSettingManager : MonoBehaviour
{
    [SerializeField] private TMP_InputField size;
    [SerializeField] private TMP_InputField wrldName;
    [SerializeField] private TMP_InputField seed;
    private bool isLoaded;

    void Start()
    {
        // Each time the screen opens a random seed from 0 to 9999 is suggested; it is stored only
        // when its button is pressed.
        seed.text = UnityEngine.Random.Range(0,10000).ToString();
        if (size == null)
        {
            Debug.LogError("No se ha asignado el TMP_InputField en el Inspector.");
        }
    }

    void ObtenerTextoDeInputField(TMP_InputField texto, string tipo)
    {
        string contenidoInputField = texto.text;
        if (tipo == "size")
        {
            // The text is stored as typed; a value that is not an integer makes int.Parse throw
            // when the world scene starts.
            PlayerPrefs.SetString("MapSize", contenidoInputField);
        }
        // When a saved world was chosen, the name is kept so typing in the field does not change
        // which file gets loaded.
        if (tipo == "name" && !isLoaded)
        {
            PlayerPrefs.SetString("MapName", contenidoInputField);
        }
        if (tipo == "seed")
        {
            PlayerPrefs.SetString("MapSeed", contenidoInputField);
        }
        PlayerPrefs.Save();
    }

    public void ObtenerTextoBotonSize()        //No cambiar el nombre, esta usado en el Onclick del button (Unity)
    {
        ObtenerTextoDeInputField(size,"size");
    }
    public void ObtenerTextoBotonName()            //No cambiar el nombre, esta usado en el Onclick del button (Unity)
    {
        ObtenerTextoDeInputField(wrldName,"name");
    }
    public void ObtenerTextoBotonSeed()            //No cambiar el nombre, esta usado en el Onclick del button (Unity)
    {
        ObtenerTextoDeInputField(seed,"seed");
    }

    public void ObtenerMundoGuardado(string filePath)           //No cambiar el nombre, esta usado en el Onclick del button (Unity)
    {
        isLoaded = true;
        PlayerPrefs.SetString("MapMatrix", filePath);
        PlayerPrefs.SetString("MapName", System.IO.Path.GetFileNameWithoutExtension(filePath));
        PlayerPrefs.SetString("Loading", "true");
        PlayerPrefs.Save();
    }
}
