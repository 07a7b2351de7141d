// Stand-in for the public NTP time server the game asks for the network time (loopback UDP, answers mode 3 queries).
using System;
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandIn.Servers
{
    public sealed class TimeServer : IDisposable
    {
        static readonly DateTime NtpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        readonly int requestedPort;
        UdpClient udp;
        Thread thread;
        volatile bool running;

        public int Port { get; private set; }
        public TimeSpan Offset { get; set; }
        public int Queries;

        public TimeServer(int port = 0) { requestedPort = port; }

        public DateTime Now => DateTime.UtcNow + Offset;

        public TimeServer Start()
        {
            if (running) return this;
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, requestedPort));
            Port = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            running = true;
            thread = new Thread(Loop) { IsBackground = true, Name = "TimeServer" };
            thread.Start();
            return this;
        }

        void Loop()
        {
            while (running)
            {
                try
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] req = udp.Receive(ref from);
                    if (req.Length < 48 || (req[0] & 7) != 3) continue;
                    byte[] reply = new byte[48];
                    int version = (req[0] >> 3) & 7;
                    reply[0] = (byte)(((version == 0 ? 4 : version) << 3) | 4);
                    reply[1] = 1;
                    reply[2] = req[2];
                    reply[3] = 0xEC;
                    reply[12] = (byte)'L'; reply[13] = (byte)'O'; reply[14] = (byte)'C'; reply[15] = (byte)'L';
                    Buffer.BlockCopy(req, 40, reply, 24, 8);
                    DateTime now = Now;
                    // Reference, receive and transmit stamps all get the same instant, shifted by
                    // Offset, where a real server stamps receipt and sending separately and its
                    // reference at the last synchronization; root delay and dispersion stay zero.
                    WriteStamp(reply, 16, now);
                    WriteStamp(reply, 32, now);
                    WriteStamp(reply, 40, now);
                    Interlocked.Increment(ref Queries);
                    udp.Send(reply, reply.Length, from);
                }
                catch (Exception) when (running) { }
                catch (Exception) { return; }
            }
        }

        static void WriteStamp(byte[] b, int at, DateTime utc)
        {
            long ticks = (utc - NtpEpoch).Ticks;
            BinaryPrimitives.WriteUInt32BigEndian(b.AsSpan(at), (uint)(ticks / TimeSpan.TicksPerSecond));
            BinaryPrimitives.WriteUInt32BigEndian(b.AsSpan(at + 4), (uint)((ticks % TimeSpan.TicksPerSecond) * 0x100000000L / TimeSpan.TicksPerSecond));
        }

        public void Stop()
        {
            if (!running) return;
            running = false;
            udp.Close();
            thread.Join(2000);
        }

        public void Dispose() { Stop(); }
    }
}
