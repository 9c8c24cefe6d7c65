using Steamworks;
using UnityEngine;

/// <summary>
/// Creates the Steam lobby from the menu's Host button and, once Steam answers, starts the Mirror host.
/// </summary>
public class SteamLobby : MonoBehaviour
{
    public static SteamLobby Instance;
    public ulong CurrentLobbyID;

    protected Callback<LobbyCreated_t> LobbyCreated;
    private CustomNetworkManager manager;

    private void Awake()
    {
        Instance = this;
        manager = GetComponent<CustomNetworkManager>();
        LobbyCreated = Callback<LobbyCreated_t>.Create(OnLobbyCreated);
    }

    public void HostLobby()            //Usado en el Onclick del boton Host
    {
        SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypeFriendsOnly, manager.maxConnections);
    }

    private void OnLobbyCreated(LobbyCreated_t callback)
    {
        if (callback.m_eResult != EResult.k_EResultOK)
        {
            return;
        }
        CurrentLobbyID = callback.m_ulSteamIDLobby;
        manager.StartHost();
    }
}
