// Stand-in for Mirror networking: an in-process host only, with the server and its own client in this
// process and no transport; ClientRpc methods simply run, as they do on a host.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }

    public class NetworkBehaviour : MonoBehaviour
    {
        // On a host the client runs wherever the server does.
        public bool isServer => NetworkServer.active;
        public bool isClient => NetworkServer.active;
        public bool isOwned { get; internal set; }
        public bool isLocalPlayer { get; internal set; }
        public virtual void OnStartClient() { }
        public virtual void OnStartAuthority() { }
    }

    public class NetworkAnimator : NetworkBehaviour
    {
        public Animator animator;
        public void SetTrigger(string triggerName) => animator.SetTrigger(triggerName);
    }

    public class NetworkConnectionToClient
    {
        public readonly int connectionId;
        public NetworkConnectionToClient(int connectionId) { this.connectionId = connectionId; }
    }

    public static class NetworkServer
    {
        public static bool active { get; internal set; }
        // The host already holds the object; nothing more to send.
        public static void Spawn(GameObject obj) { }
        // Connection 0 is the host's own client, so its player is owned here and the local player.
        public static bool AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            var behaviours = player.GetComponentsInChildren<NetworkBehaviour>(true);
            foreach (NetworkBehaviour b in behaviours) b.isOwned = b.isLocalPlayer = conn.connectionId == 0;
            foreach (NetworkBehaviour b in behaviours) b.OnStartClient();
            foreach (NetworkBehaviour b in behaviours) if (b.isOwned) b.OnStartAuthority();
            return true;
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton { get; private set; }
        public string onlineScene;
        public int maxConnections = 100;
        int nextConnectionId;

        public virtual void Awake()
        {
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        // Server and client on, the online scene loaded, then the host's own connection (0) joins.
        public void StartHost()
        {
            NetworkServer.active = true;
            if (!string.IsNullOrEmpty(onlineScene)) ServerChangeScene(onlineScene);
            nextConnectionId = 0;
            ConnectClient();
        }
        // Host hook: a client connects and asks for its player.
        public void ConnectClient() => OnServerAddPlayer(new NetworkConnectionToClient(nextConnectionId++));
        public void StopHost()
        {
            NetworkServer.active = false;
            OnStopServer();
        }
        public virtual void ServerChangeScene(string newSceneName) => SceneManager.LoadScene(newSceneName);
        public virtual void OnServerAddPlayer(NetworkConnectionToClient conn) { }
        public virtual void OnStopServer() { }
    }
}
