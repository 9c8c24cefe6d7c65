/*
 * Checks the message framing of a Steam transport base class by sending through a local socket
 * pair. SendSocket must deliver the bytes with the reliability of their channel, and
 * ProcessMessage must give back the payload and the channel id. Loopback only exposes those
 * protected members. Each test gets its own pair and sends from a to b.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Steamworks;
using UnityEngine;
using Xunit;

public class FramingTests
{
    // A transport's own subclass, as the Steam transport that hands it in would be.
    class Loopback : NextCommon
    {
        public EResult Send(HSteamNetConnection conn, byte[] data, int channelId) => SendSocket(conn, data, channelId);

        public (byte[] data, int channelId, int flags) Receive(HSteamNetConnection conn)
        {
            var messages = new IntPtr[MAX_MESSAGES];
            // Exactly one message must be waiting, so each Send has to be read before the next
            // one.
            Assert.Equal(1, SteamNetworkingSockets.ReceiveMessagesOnConnection(conn, messages, MAX_MESSAGES));
            // The flags are read from the raw message before ProcessMessage handles it, which
            // shows how the message was sent.
            int flags = Marshal.PtrToStructure<SteamNetworkingMessage_t>(messages[0]).m_nFlags;
            var (data, channelId) = ProcessMessage(messages[0]);
            return (data, channelId, flags);
        }
    }

    readonly Loopback transport = new Loopback();
    readonly HSteamNetConnection a, b;

    public FramingTests() => SteamNetworkingSockets.CreateSocketPair(out a, out b, true);

    [Fact]
    public void APayloadArrivesWithItsChannelReliableExceptOnChannelOne()
    {
        byte[] payload = { 7, 8, 9 };
        // Channel 0 must go reliable and channel 1 unreliable, and each payload must come back
        // byte for byte with its channel.
        foreach ((int channel, int flags) in new[] { (0, Constants.k_nSteamNetworkingSend_Reliable), (1, Constants.k_nSteamNetworkingSend_Unreliable) })
        {
            Assert.Equal(EResult.k_EResultOK, transport.Send(a, payload, channel));
            var received = transport.Receive(b);
            Assert.Equal(payload, received.data);
            Assert.Equal((channel, flags), (received.channelId, received.flags));
        }
        // Sending must leave the caller's array unchanged.
        Assert.Equal(new byte[] { 7, 8, 9 }, payload);
    }

    [Fact]
    public void AnEmptyMessageGivesAnEmptyPayloadOnChannelZeroWithAWarning()
    {
        var warnings = new List<string>();
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Warning) warnings.Add(text); };
        try
        {
            // This sends a zero-length message straight to the connection, with no channel framing
            // added.
            SteamNetworkingSockets.SendMessageToConnection(a, IntPtr.Zero, 0, Constants.k_nSteamNetworkingSend_Reliable, out _);
            var received = transport.Receive(b);
            Assert.Empty(received.data);
            Assert.Equal(0, received.channelId);
        }
        finally { Engine.Reset(); }
        // The empty message must give exactly one warning.
        Assert.Single(warnings);
    }
}
