/*
 * Fetches the current UTC time from an NTP server over UDP, and converts between DateTime and Unix
 * seconds. GotServerTime calls GetNetworkTime and stores a successful answer in ServerDateTime. On
 * any exception it logs the error, returns false and leaves the earlier ServerDateTime unchanged.
 */
using System;
using System.Net;
using System.Net.Sockets;

public static class GetServerTime
{
    // Time server settings (the host and tests point them at a loopback stand-in).
    public static string NtpHost = "pool.ntp.org";
    public static int NtpPort = 123;
    public static int TimeoutMs = 3000;

    public static DateTime ServerDateTime;

    static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    static readonly DateTime NtpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static int DateTimeToUnixTimestamp(DateTime dateTime)
    {
        return (int)(dateTime.ToUniversalTime() - UnixEpoch).TotalSeconds;
    }

    public static DateTime UnixTimeStampToDateTime(int unixTimeStamp)
    {
        return UnixEpoch.AddSeconds(unixTimeStamp);
    }

    // Asks the time server over NTP (UTC result); throws when it does not answer in time.
    public static DateTime GetNetworkTime()
    {
        byte[] data = new byte[48];
        data[0] = 0x1B; // version 3, client mode
        // Only the first address DNS returns is used; a host that can't be resolved throws here.
        IPEndPoint server = new IPEndPoint(Dns.GetHostAddresses(NtpHost)[0], NtpPort);
        using (Socket socket = new Socket(server.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
        {
            socket.ReceiveTimeout = TimeoutMs;
            socket.Connect(server);
            socket.Send(data);
            if (socket.Receive(data) < 48) throw new SocketException((int)SocketError.NoData);
        }
        // Bytes 40-43 are the big-endian whole seconds since 1900 of the server's transmit
        // timestamp, and bytes 44-47 are its binary fraction.
        ulong seconds = (ulong)data[40] << 24 | (ulong)data[41] << 16 | (ulong)data[42] << 8 | data[43];
        ulong fraction = (ulong)data[44] << 24 | (ulong)data[45] << 16 | (ulong)data[46] << 8 | data[47];
        // The fraction is scaled over 2^32 into milliseconds: a fraction of 0x80000000 adds 500
        // ms.
        return NtpEpoch.AddMilliseconds(seconds * 1000 + fraction * 1000 / 0x100000000UL);
    }

    public static bool GotServerTime()
    {
        try
        {
            ServerDateTime = GetNetworkTime();
            return true;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Network time failed: " + e.Message);
            return false;
        }
    }
}
