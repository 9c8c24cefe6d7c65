using System.IO;
using TMPro;
using UnityEngine;

public class WorldReaderButton : MonoBehaviour
{
    public void SelectWorld(bool isSelected)
    {
        //El valor bool es true cuando el boton se activa, pero si apretas otro y deseleccionas este,
        //isSelected pasa a ser false

        Debug.Log(isSelected);


        if (isSelected)
        {
            GameObject lobbyController = GameObject.Find("LobbyController");
            string carpetaPath = Path.Combine(Application.dataPath, "Worlds");

             // The path is rebuilt from the object's name plus ".world", and it needs an object
             // named "LobbyController".
             lobbyController.GetComponent<WorldSettingManager>().ObtenerMundoGuardado(Path.Combine(carpetaPath, gameObject.name + ".world"));
        }



    }



}
