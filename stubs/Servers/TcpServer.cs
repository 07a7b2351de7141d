// Shared loopback TCP accept loop for the stand-in SMS API and mail servers (one background thread per connection).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandIn.Servers
{
    public abstract class TcpServer : IDisposable
    {
        readonly int requestedPort;
        readonly List<TcpClient> clients = new List<TcpClient>();
        TcpListener listener;
        Thread thread;
        volatile bool running;

        public int Port { get; private set; }

        protected TcpServer(int port) { requestedPort = port; }

        protected abstract void Serve(NetworkStream stream);

        protected void StartListening()
        {
            if (running) return;
            listener = new TcpListener(IPAddress.Loopback, requestedPort);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            running = true;
            thread = new Thread(Accept) { IsBackground = true, Name = GetType().Name };
            thread.Start();
        }

        void Accept()
        {
            while (running)
            {
                TcpClient c;
                try { c = listener.AcceptTcpClient(); }
                catch (Exception) { if (running) continue; return; }
                lock (clients) clients.Add(c);
                new Thread(() =>
                {
                    try { using (c) Serve(c.GetStream()); }
                    catch (Exception) { }
                    lock (clients) clients.Remove(c);
                }) { IsBackground = true }.Start();
            }
        }

        protected static string ReadLine(System.IO.Stream s)
        {
            System.IO.MemoryStream line = new System.IO.MemoryStream();
            int b;
            while ((b = s.ReadByte()) >= 0 && b != '\n') line.WriteByte((byte)b);
            if (b < 0 && line.Length == 0) return null;
            string text = System.Text.Encoding.UTF8.GetString(line.GetBuffer(), 0, (int)line.Length);
            return text.EndsWith("\r") ? text.Substring(0, text.Length - 1) : text;
        }

        public void Stop()
        {
            if (!running) return;
            running = false;
            listener.Stop();
            lock (clients) { foreach (TcpClient c in clients) c.Close(); clients.Clear(); }
            thread.Join(2000);
        }

        public void Dispose() { Stop(); }
    }
}
