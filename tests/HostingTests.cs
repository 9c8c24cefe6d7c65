/*
 * Checks which players hosting makes. The host must be first in the lobby, and a simulated join
 * adds a second player with the next ids. A join made after the switch to Game adds no player.
 * Players lists them in Find order, so index 0 is the host.
 */
using System.Linq;
using Steamworks;
using UnityEngine.SceneManagement;
using Xunit;

public class HostingTests : GameTest
{
    static PlayerObjectController[] Players() => Program.Find("Player(Clone)").Select(p => p.GetComponent<PlayerObjectController>()).ToArray();

    [Fact]
    public void HostingMakesTheLocalPlayerAndAJoinTheNext()
    {
        Host();
        Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
        var lobby = new CSteamID(SteamLobby.Instance.CurrentLobbyID);
        // The local user must be lobby member 0.
        Assert.Equal(SteamUser.GetSteamID().m_SteamID, SteamMatchmaking.GetLobbyMemberByIndex(lobby, 0).m_SteamID);
        Run("join Ana");

        PlayerObjectController[] players = Players();
        Assert.Equal(2, players.Length);
        // The host's player has connection 0 and player number 1, and it is both owned and local.
        // Ana's player has connection 1, number 2 and the lobby's second member id, and neither
        // flag is set.
        Assert.Equal((0, 1, SteamUser.GetSteamID().m_SteamID, SteamFriends.GetPersonaName(), true, true),
            (players[0].NetworkConnectionID, players[0].NetworkPlayerIDNumber, players[0].NetworkPlayerSteamID, players[0].PlayerName, players[0].isOwned, players[0].isLocalPlayer));
        Assert.Equal((1, 2, SteamMatchmaking.GetLobbyMemberByIndex(lobby, 1).m_SteamID, "Ana", false, false),
            (players[1].NetworkConnectionID, players[1].NetworkPlayerIDNumber, players[1].NetworkPlayerSteamID, players[1].PlayerName, players[1].isOwned, players[1].isLocalPlayer));
        Assert.NotEqual(players[0].NetworkPlayerSteamID, players[1].NetworkPlayerSteamID);

        // Both players must survive the change to Game.
        Run("call NetworkManager CustomNetworkManager.ServerChangeScene Game");
        Assert.Equal(2, Players().Length);
    }

    [Fact]
    public void NoPlayerIsMadeOutsideTheLobby()
    {
        Host();
        // The join comes after the scene change, so no player may be made for it.
        Run("call NetworkManager CustomNetworkManager.ServerChangeScene Game", "join Bea");
        Assert.Single(Players());
    }
}
