// Stand-in for Steamworks.NET and the Steam client: an in-process Steam with the local user (named after
// the OS user), lobbies, persona names and connected loopback socket pairs. Callbacks are delivered by
// SteamAPI.RunCallbacks, which the host calls each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Steamworks
{
    public enum EResult { k_EResultOK = 1, k_EResultNoConnection = 3 }
    public enum ELobbyType { k_ELobbyTypePrivate, k_ELobbyTypeFriendsOnly, k_ELobbyTypePublic }

    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public static explicit operator ulong(CSteamID id) => id.m_SteamID;
        public override string ToString() => m_SteamID.ToString();
    }
    public struct SteamAPICall_t { public ulong m_SteamAPICall; }
    public struct LobbyCreated_t
    {
        public EResult m_eResult;
        public ulong m_ulSteamIDLobby;
    }

    public class Callback<T>
    {
        Action<T> func;
        public static Callback<T> Create(Action<T> func)
        {
            var callback = new Callback<T> { func = func };
            SteamAPI.handlers.Add(result => { if (result is T t) callback.func(t); });
            return callback;
        }
    }

    public static class SteamAPI
    {
        internal static readonly List<Action<object>> handlers = new List<Action<object>>();
        internal static readonly Queue<object> pending = new Queue<object>();
        internal static readonly Dictionary<ulong, string> personas = new Dictionary<ulong, string>();
        internal static readonly Dictionary<ulong, List<CSteamID>> lobbies = new Dictionary<ulong, List<CSteamID>>();
        internal const ulong LocalUser = 76561198000000001;

        public static void RunCallbacks()
        {
            while (pending.Count > 0)
            {
                object result = pending.Dequeue();
                foreach (var handler in handlers.ToList()) handler(result);
            }
        }
        internal static void Reset()
        {
            handlers.Clear(); pending.Clear(); lobbies.Clear(); personas.Clear();
            personas[LocalUser] = Environment.UserName;
        }
        static SteamAPI() => Reset();
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() => new CSteamID(SteamAPI.LocalUser);
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() => SteamAPI.personas[SteamAPI.LocalUser];
        public static string GetFriendPersonaName(CSteamID steamIDFriend) => SteamAPI.personas.TryGetValue(steamIDFriend.m_SteamID, out string n) ? n : "";
    }

    public static class SteamMatchmaking
    {
        // The local user makes the lobby and is its member 0; LobbyCreated_t arrives with the next callbacks.
        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            // Lobby type and cMaxMembers are ignored, so this stub sets no member limit, unlike
            // Steam, which enforces the maximum.
            ulong id = 109775240000000001UL + (ulong)SteamAPI.lobbies.Count;
            SteamAPI.lobbies[id] = new List<CSteamID> { SteamUser.GetSteamID() };
            SteamAPI.pending.Enqueue(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = id });
            return new SteamAPICall_t { m_SteamAPICall = id };
        }
        public static CSteamID GetLobbyMemberByIndex(CSteamID steamIDLobby, int iMember) =>
            SteamAPI.lobbies.TryGetValue(steamIDLobby.m_SteamID, out var members) && iMember >= 0 && iMember < members.Count ? members[iMember] : new CSteamID(0);
        // Host hook: another Steam user, with a new Steam ID, joins the lobby.
        public static CSteamID AddLobbyMember(CSteamID steamIDLobby, string personaName)
        {
            var user = new CSteamID(SteamAPI.personas.Keys.Max() + 1);
            SteamAPI.personas[user.m_SteamID] = personaName;
            SteamAPI.lobbies[steamIDLobby.m_SteamID].Add(user);
            return user;
        }
    }

    public struct HSteamNetConnection { public uint m_HSteamNetConnection; }

    public struct SteamNetworkingMessage_t
    {
        public IntPtr m_pData;
        public int m_cbSize;
        public int m_nFlags;
    }

    public static class Constants
    {
        public const int k_nSteamNetworkingSend_Unreliable = 0;
        public const int k_nSteamNetworkingSend_Reliable = 8;
    }

    public static class SteamNetworkingSockets
    {
        static readonly Dictionary<uint, uint> peers = new Dictionary<uint, uint>();
        static readonly Dictionary<uint, Queue<IntPtr>> inboxes = new Dictionary<uint, Queue<IntPtr>>();
        static long messageNumber;

        /// <summary>
        /// bUseNetworkLoopback is ignored here, and the two handles are simply linked in memory. In
        /// Steamworks the flag chooses whether the pair's traffic goes through the local network
        /// stack.
        /// </summary>
        public static bool CreateSocketPair(out HSteamNetConnection pOutConnection1, out HSteamNetConnection pOutConnection2, bool bUseNetworkLoopback)
        {
            uint a = (uint)peers.Count + 1, b = a + 1;
            peers[a] = b; peers[b] = a;
            inboxes[a] = new Queue<IntPtr>(); inboxes[b] = new Queue<IntPtr>();
            pOutConnection1 = new HSteamNetConnection { m_HSteamNetConnection = a };
            pOutConnection2 = new HSteamNetConnection { m_HSteamNetConnection = b };
            return true;
        }

        // Copies the bytes into a native message queued for the peer.
        public static EResult SendMessageToConnection(HSteamNetConnection hConn, IntPtr pData, uint cbData, int nSendFlags, out long pOutMessageNumber)
        {
            pOutMessageNumber = 0;
            if (!peers.TryGetValue(hConn.m_HSteamNetConnection, out uint peer)) return EResult.k_EResultNoConnection;
            var bytes = new byte[cbData];
            if (cbData > 0) Marshal.Copy(pData, bytes, 0, (int)cbData);
            var message = new SteamNetworkingMessage_t { m_cbSize = (int)cbData, m_nFlags = nSendFlags, m_pData = cbData > 0 ? Marshal.AllocHGlobal((int)cbData) : IntPtr.Zero };
            if (cbData > 0) Marshal.Copy(bytes, 0, message.m_pData, (int)cbData);
            IntPtr native = Marshal.AllocHGlobal(Marshal.SizeOf<SteamNetworkingMessage_t>());
            Marshal.StructureToPtr(message, native, false);
            inboxes[peer].Enqueue(native);
            pOutMessageNumber = ++messageNumber;
            return EResult.k_EResultOK;
        }

        public static int ReceiveMessagesOnConnection(HSteamNetConnection hConn, IntPtr[] ppOutMessages, int nMaxMessages)
        {
            if (!inboxes.TryGetValue(hConn.m_HSteamNetConnection, out var inbox)) return -1;
            int count = 0;
            while (count < nMaxMessages && inbox.Count > 0) ppOutMessages[count++] = inbox.Dequeue();
            return count;
        }
    }

    public static class NativeMethods
    {
        // Frees a received message and its bytes.
        public static void SteamAPI_SteamNetworkingMessage_t_Release(IntPtr self)
        {
            var message = Marshal.PtrToStructure<SteamNetworkingMessage_t>(self);
            if (message.m_pData != IntPtr.Zero) Marshal.FreeHGlobal(message.m_pData);
            Marshal.FreeHGlobal(self);
        }
    }
}
