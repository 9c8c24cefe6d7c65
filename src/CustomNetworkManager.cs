using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

public class CustomNetworkManager : NetworkManager
{
    [SerializeField] private PlayerObjectController GamePlayerPrefab;
    private Slider loadingSlider;
    // PROCESO DE ENTRADA DE JUGADOR
    public override void OnServerAddPlayer(NetworkConnectionToClient conn)
    {
        // Players are only spawned from the lobby, so connections added in any other scene get no
        // player object here.
        if(SceneManager.GetActiveScene().name == "Lobby")
        { 
            PlayerObjectController GamePlayerInstance = Instantiate(GamePlayerPrefab);

            GamePlayerInstance.NetworkConnectionID = conn.connectionId;
            // The ID is one more than the current list size, so the first player gets 1. The Steam
            // ID comes from the lobby member at that same zero-based index, pairing the n-th added
            // player with the n-th lobby member.
            GamePlayerInstance.NetworkPlayerIDNumber = GamePlayers.Count + 1;
            GamePlayerInstance.NetworkPlayerSteamID = (ulong)Steamworks.SteamMatchmaking.GetLobbyMemberByIndex(new Steamworks.CSteamID(SteamLobby.Instance.CurrentLobbyID), GamePlayers.Count);

            NetworkServer.AddPlayerForConnection(conn, GamePlayerInstance.gameObject);
        }
    }
    public List<PlayerObjectController> GamePlayers { get; } = new List<PlayerObjectController>();
    // PROCESO DE INICIO DE JUEGO
    public void StartGame(string sceneName)
    {

        // GameObject.Find only returns active objects, while Transform.Find also reaches inactive
        // children. This lets the panel start hidden under an active "Canvas".
        GameObject loadPanel = GameObject.Find("Canvas").transform.Find("LoadPanel").gameObject;
        loadPanel.SetActive(true);
        loadingSlider = loadPanel.GetComponentInChildren<Slider>();
        Animator sliderAnimation = loadPanel.GetComponentInChildren<Animator>();
        sliderAnimation.SetTrigger("load");
        // The bar fills over one second before the server changes scene.
        StartCoroutine(LoadAsync(sceneName, 1f));
 
    }
    public void QuitGame()
    {
        Application.Quit();
    }
    public IEnumerator LoadAsync(string sceneName, float loadTime)
    {
        if (loadingSlider != null)
        {
            loadingSlider.gameObject.SetActive(true);
        }

        float startTime = Time.time;
        float endTime = startTime + loadTime;

        // Actualizar el valor del Slider según el tiempo de carga
        while (Time.time < endTime)
        {
            // Fraction of loadTime elapsed, e.g. 0.25 s into a 1 s load gives 0.25.
            float progress = Mathf.Clamp01((Time.time - startTime) / loadTime);
            if (loadingSlider != null)
            {
                loadingSlider.value = progress;
                Canvas.ForceUpdateCanvases(); // Asegura que la UI se actualice en cada frame
            }
            yield return null; // Espera un frame
        }

        // Asegurar que la carga termine completamente
        float remainingTime = endTime - Time.time;
        if (remainingTime > 0)
        {
            yield return new WaitForSeconds(remainingTime);
        }
        if (loadingSlider != null)
        {
            // The last loop frame ends before endTime, so the bar is set to full before switching.
            loadingSlider.value = 1f;
            Canvas.ForceUpdateCanvases(); // Asegura que la UI se actualice en cada frame
        }

        // Cambiar la escena en el servidor
        ServerChangeScene(sceneName);
   
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            // Keeps the cursor inside the window while focused and frees it when focus is lost.
            Cursor.lockState = CursorLockMode.Confined;
            Debug.Log("Application is focussed");

        }
        else
        {
            Cursor.lockState = CursorLockMode.None;
            Debug.Log("Application lost focus");
        }
    }
    public override void OnStopServer()
    {
        // Reinicia la aplicación cuando el servidor se detiene
        Restart();

    }
    public void Restart()
    {
        Application.Quit(); // Cierra el juego actual
        // Starts a new copy of the same executable after requesting quit.
        System.Diagnostics.Process.Start(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName); // Reinicia la app

    }
}
