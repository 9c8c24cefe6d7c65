using System.IO;
using TMPro;
using UnityEngine;

public class WorldReaderButton : MonoBehaviour
{
    public void SelectWorld(bool wat)
    {
        //El valor bool es true cuando el boton se activa, pero si apretas otro y deseleccionas este,
        //wat pasa a ser false

        Debug.Log(wat);


        if (wat)
        {
            GameObject lobbyController = GameObject.Find("LobbyController");
            string carpetaPath = Path.Combine(Application.dataPath, "Worlds");

             // The path is rebuilt from the object's name plus ".world", and it needs an object
             // named "LobbyController".
             lobbyController.GetComponent<WorldSettingManager>().ObtenerMundoGuardado(Path.Combine(carpetaPath, gameObject.name + ".world"));
        }



    }



}
