// Stand-in for the SMS-registration web API (ZensavikApi.RegisterPlayerDataForSMS): tiny loopback HTTP/1.1 server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace StandIn.Servers
{
    public sealed class SmsRegistration
    {
        public string Method, Path, Query, ContentType, Body;
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        string Get(string k) { string v; return Fields.TryGetValue(k, out v) ? v : null; }
        public string DeviceId => Get("device_id");
        public string PlayerName => Get("player_name");
        public string Email => Get("email");
        public string Mobile => Get("mobile");
        public string EventName => Get("event_name");
    }

    public sealed class SmsApiServer : TcpServer
    {
        public const string ApiPath = "/zensavik_api/index.php/home/PostMobileDataForRegsiterdUsers";
        readonly List<SmsRegistration> received = new List<SmsRegistration>();

        // Answer body; the client only checks that it contains "success".
        public string Reply = "{\"status\":\"success\"}";

        public SmsApiServer(int port = 0) : base(port) { }

        public string BaseUrl => "http://127.0.0.1:" + Port + "/";
        public IReadOnlyList<SmsRegistration> Received { get { lock (received) return received.ToArray(); } }
        public void Clear() { lock (received) received.Clear(); }

        public SmsApiServer Start() { StartListening(); return this; }

        protected override void Serve(NetworkStream ns)
        {
            Stream s = new BufferedStream(ns);
            string first = ReadLine(s);
            if (string.IsNullOrEmpty(first)) return;
            string[] parts = first.Split(' ');
            SmsRegistration r = new SmsRegistration { Method = parts[0] };
            string target = parts.Length > 1 ? parts[1] : "/";
            int q = target.IndexOf('?');
            r.Path = q < 0 ? target : target.Substring(0, q);
            r.Query = q < 0 ? "" : target.Substring(q + 1);
            int length = 0;
            string line;
            while (!string.IsNullOrEmpty(line = ReadLine(s)))
            {
                int c = line.IndexOf(':');
                if (c < 0) continue;
                string name = line.Substring(0, c).Trim().ToLowerInvariant(), value = line.Substring(c + 1).Trim();
                if (name == "content-length") int.TryParse(value, out length);
                else if (name == "content-type") r.ContentType = value;
            }
            byte[] body = new byte[length];
            // The body is read only by Content-Length, so a chunked request body is not decoded
            // and leaves Body empty, unlike a full HTTP/1.1 server.
            for (int n = 0, k; n < length && (k = s.Read(body, n, length - n)) > 0; n += k) { }
            r.Body = Encoding.UTF8.GetString(body);
            AddFields(r.Fields, r.Query);
            if (r.ContentType != null && r.ContentType.StartsWith("application/x-www-form-urlencoded")) AddFields(r.Fields, r.Body);

            bool known = r.Path == ApiPath && r.Method == "POST"; // the API takes its data by POST only
            if (known) lock (received) received.Add(r);
            byte[] answer = Encoding.UTF8.GetBytes(known ? Reply : "not found");
            // Each connection answers one request and then closes, where HTTP/1.1 keeps
            // connections open by default.
            byte[] head = Encoding.ASCII.GetBytes((known ? "HTTP/1.1 200 OK" : r.Path == ApiPath ? "HTTP/1.1 405 Method Not Allowed" : "HTTP/1.1 404 Not Found") +
                "\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n");
            s.Write(head, 0, head.Length);
            s.Write(answer, 0, answer.Length);
            s.Flush();
        }

        static void AddFields(Dictionary<string, string> fields, string data)
        {
            foreach (string pair in data.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int e = pair.IndexOf('=');
                string k = e < 0 ? pair : pair.Substring(0, e), v = e < 0 ? "" : pair.Substring(e + 1);
                fields[Uri.UnescapeDataString(k.Replace('+', ' '))] = Uri.UnescapeDataString(v.Replace('+', ' '));
            }
        }
    }
}
