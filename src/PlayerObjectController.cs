using Mirror;
using Steamworks;

/// <summary>
/// The networked player: its connection, player number, Steam ID and Steam name.
/// </summary>
public class PlayerObjectController : NetworkBehaviour
{
    [SyncVar] public int NetworkConnectionID;
    [SyncVar] public int NetworkPlayerIDNumber;
    [SyncVar] public ulong NetworkPlayerSteamID;
    [SyncVar] public string PlayerName;

    public override void OnStartClient()
    {
        // Sobrevive al cambio de Lobby a Game, y se apunta en la lista para que el siguiente reciba el siguiente ID
        DontDestroyOnLoad(gameObject);
        PlayerName = SteamFriends.GetFriendPersonaName(new CSteamID(NetworkPlayerSteamID));
        ((CustomNetworkManager)NetworkManager.singleton).GamePlayers.Add(this);
    }
}
