/*
 * Frames messages for Steam networking sockets by appending a one-byte channel id to each payload
 * on send and stripping it on receive. Channel 1 goes unreliable; every other channel goes
 * reliable.
 */
using System;
using UnityEngine;
using Steamworks;
using System.Runtime.InteropServices;

public abstract class NextCommon
{
    protected const int MAX_MESSAGES = 256;

    //Sending Data

    protected EResult SendSocket(HSteamNetConnection conn, byte[] data, int channelId)
    {
        // Array.Resize makes a new array bound to the local parameter, so the caller's array is
        // left unchanged; the byte cast keeps only the low 8 bits, so channel 256 arrives as 0.
        System.Array.Resize(ref data, data.Length + 1);
        data[data.Length - 1] = (byte)channelId;

        // Pinning stops the garbage collector from moving the array while native code reads it;
        // the handle is freed after the send.
        GCHandle pData = GCHandle.Alloc(data, GCHandleType.Pinned);
        IntPtr pDataPtr = pData.AddrOfPinnedObject();

        int flags = channelId == 1 ? Constants.k_nSteamNetworkingSend_Unreliable : Constants.k_nSteamNetworkingSend_Reliable; // Simulating QoS
        EResult res = SteamNetworkingSockets.SendMessageToConnection(conn, pDataPtr, (uint)data.Length, flags, out _);

        if (res != EResult.k_EResultOK)
        {
            Debug.LogWarning($"Send issue: {res}");
        }

        pData.Free();

        return res;
    }

    //Receiving Data


    protected (byte[] data, int channelId) ProcessMessage(IntPtr ptrs)
    {
        SteamNetworkingMessage_t data = Marshal.PtrToStructure<SteamNetworkingMessage_t>(ptrs);

        // An empty message has no channel byte; it is released and reported as an empty payload on
        // channel 0.
        if (data.m_cbSize < 1)
        {
            NativeMethods.SteamAPI_SteamNetworkingMessage_t_Release(ptrs);
            Debug.LogWarning($"Received message with invalid size: {data.m_cbSize}");
            return (Array.Empty<byte>(), 0);
        }

        byte[] managedArray = new byte[data.m_cbSize];
        Marshal.Copy(data.m_pData, managedArray, 0, data.m_cbSize);
        // The copy comes first because m_pData belongs to the native message freed by Release.
        NativeMethods.SteamAPI_SteamNetworkingMessage_t_Release(ptrs);


        // The last byte is the channel: 5 bytes [a,b,c,d,2] give ([a,b,c,d], 2), and a 1-byte
        // message gives an empty payload.
        int channelId = managedArray[managedArray.Length - 1];
        System.Array.Resize(ref managedArray, managedArray.Length - 1);

        return (managedArray, channelId);
    }
}
