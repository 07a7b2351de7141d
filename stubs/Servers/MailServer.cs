// Stand-in for the game's SMTP mail host: loopback SMTP with STARTTLS (self-signed cert) and AUTH LOGIN/PLAIN.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;

namespace StandIn.Servers
{
    public sealed class ReceivedMail
    {
        public string User, From, Data, Subject, Body;
        public List<string> To = new List<string>();
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public bool Tls;
    }

    public sealed class MailServer : TcpServer
    {
        readonly List<ReceivedMail> received = new List<ReceivedMail>();

        public X509Certificate2 Certificate { get; private set; }
        public IReadOnlyList<ReceivedMail> Received { get { lock (received) return received.ToArray(); } }
        public void Clear() { lock (received) received.Clear(); }

        public MailServer(int port = 0) : base(port) { }

        public MailServer Start()
        {
            if (Certificate == null) Certificate = shared.Value;
            StartListening();
            return this;
        }

        // One certificate a process: making an RSA key for every start would slow each test's host.
        static readonly Lazy<X509Certificate2> shared = new Lazy<X509Certificate2>(MakeCertificate);

        static X509Certificate2 MakeCertificate()
        {
            using (RSA rsa = RSA.Create(2048))
            {
                CertificateRequest req = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                SubjectAlternativeNameBuilder san = new SubjectAlternativeNameBuilder();
                san.AddDnsName("localhost");
                san.AddIpAddress(IPAddress.Loopback);
                req.CertificateExtensions.Add(san.Build());
                req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, false));
                req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                using (X509Certificate2 c = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
                    return X509CertificateLoader.LoadPkcs12(c.Export(X509ContentType.Pfx), null);
            }
        }

        static void Send(Stream s, string line)
        {
            byte[] b = Encoding.UTF8.GetBytes(line + "\r\n");
            s.Write(b, 0, b.Length);
            s.Flush();
        }

        static string Address(string arg)
        {
            int a = arg.IndexOf('<'), b = arg.IndexOf('>');
            if (a >= 0 && b > a) return arg.Substring(a + 1, b - a - 1);
            int c = arg.IndexOf(':');
            return arg.Substring(c + 1).Trim().Split(' ')[0];
        }

        static string DecodeBase64(string s) { return Encoding.UTF8.GetString(Convert.FromBase64String(s.Trim())); }

        protected override void Serve(NetworkStream ns)
        {
            Stream s = new BufferedStream(ns);
            bool tls = false;
            string user = null, from = null;
            List<string> to = new List<string>();
            Send(s, "220 localhost ESMTP stand-in ready");
            string line;
            while ((line = ReadLine(s)) != null)
            {
                int sp = line.IndexOf(' ');
                string cmd = (sp < 0 ? line : line.Substring(0, sp)).ToUpperInvariant(), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
                switch (cmd)
                {
                    case "EHLO":
                        Send(s, "250-localhost");
                        if (!tls) Send(s, "250-STARTTLS");
                        Send(s, "250 AUTH LOGIN PLAIN");
                        break;
                    case "HELO": Send(s, "250 localhost"); break;
                    case "STARTTLS":
                        if (tls) { Send(s, "503 already in TLS"); break; }
                        Send(s, "220 ready to start TLS");
                        SslStream ssl = new SslStream(ns, false);
                        ssl.AuthenticateAsServer(Certificate);
                        s = new BufferedStream(ssl);
                        tls = true; user = from = null; to.Clear();
                        break;
                    case "AUTH":
                        string[] a = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        string mech = a.Length > 0 ? a[0].ToUpperInvariant() : "", init = a.Length > 1 ? a[1] : null;
                        try
                        {
                            if (mech == "LOGIN")
                            {
                                if (init == null) { Send(s, "334 VXNlcm5hbWU6"); init = ReadLine(s); }
                                if (init == "*") { Send(s, "501 cancelled"); break; }
                                string name = DecodeBase64(init);
                                Send(s, "334 UGFzc3dvcmQ6");
                                // The password line is read and thrown away, so any LOGIN
                                // credentials are accepted, where a real host answers 535 to a
                                // wrong password.
                                if (ReadLine(s) == "*") { Send(s, "501 cancelled"); break; }
                                user = name;
                            }
                            else if (mech == "PLAIN")
                            {
                                if (init == null) { Send(s, "334 "); init = ReadLine(s); }
                                if (init == "*") { Send(s, "501 cancelled"); break; }
                                string[] p = DecodeBase64(init).Split('\0');
                                // As with LOGIN, the password is never checked, so any credentials
                                // succeed.
                                user = p.Length > 1 ? p[1] : p[0];
                            }
                            else { Send(s, "504 unrecognized authentication type"); break; }
                            Send(s, "235 2.7.0 authentication successful");
                        }
                        catch (FormatException) { Send(s, "501 bad base64"); }
                        break;
                    // A second MAIL inside a transaction starts over and drops the recipients
                    // already given, where SMTP answers 503.
                    case "MAIL": from = Address(arg); to.Clear(); Send(s, "250 OK"); break;
                    case "RCPT":
                        if (from == null) { Send(s, "503 need MAIL first"); break; }
                        to.Add(Address(arg)); Send(s, "250 OK"); break;
                    case "DATA":
                        if (to.Count == 0) { Send(s, "503 need RCPT first"); break; }
                        Send(s, "354 end data with <CR><LF>.<CR><LF>");
                        StringBuilder data = new StringBuilder();
                        while ((line = ReadLine(s)) != null && line != ".")
                            data.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
                        if (line == null) return;
                        ReceivedMail m = Parse(data.ToString());
                        m.User = user; m.From = from; m.To.AddRange(to); m.Tls = tls;
                        lock (received) received.Add(m);
                        from = null; to.Clear();
                        Send(s, "250 OK queued");
                        break;
                    case "RSET": from = null; to.Clear(); Send(s, "250 OK"); break;
                    case "NOOP": Send(s, "250 OK"); break;
                    case "QUIT": Send(s, "221 bye"); return;
                    default: Send(s, "500 command not recognized"); break;
                }
            }
        }

        static ReceivedMail Parse(string raw)
        {
            ReceivedMail m = new ReceivedMail { Data = raw };
            int split = raw.IndexOf("\r\n\r\n");
            string head = split < 0 ? raw : raw.Substring(0, split), body = split < 0 ? "" : raw.Substring(split + 4);
            foreach (string h in Regex.Replace(head, "\r\n[ \t]+", " ").Split("\r\n"))
            {
                int c = h.IndexOf(':');
                if (c > 0 && !m.Headers.ContainsKey(h.Substring(0, c).Trim())) m.Headers[h.Substring(0, c).Trim()] = h.Substring(c + 1).Trim();
            }
            string v;
            m.Subject = m.Headers.TryGetValue("Subject", out v) ? DecodeWords(v) : null;
            Encoding enc = Charset(m.Headers.TryGetValue("Content-Type", out v) ? v : "");
            string cte = m.Headers.TryGetValue("Content-Transfer-Encoding", out v) ? v.ToLowerInvariant() : "";
            body = body.TrimEnd('\r', '\n');
            if (cte == "base64") m.Body = enc.GetString(Convert.FromBase64String(Regex.Replace(body, "\\s", "")));
            else if (cte == "quoted-printable") m.Body = enc.GetString(DecodeQuotedPrintable(body, false));
            else m.Body = body;
            return m;
        }

        static Encoding Charset(string contentType)
        {
            Match c = Regex.Match(contentType, "charset=\"?([^\";]+)", RegexOptions.IgnoreCase);
            try { return c.Success ? Encoding.GetEncoding(c.Groups[1].Value) : Encoding.UTF8; }
            catch (ArgumentException) { return Encoding.UTF8; }
        }

        static string DecodeWords(string v)
        {
            v = Regex.Replace(v, "\\?=\\s+=\\?", "?==?");
            return Regex.Replace(v, "=\\?([^?]+)\\?([BbQq])\\?([^?]*)\\?=", w =>
            {
                Encoding enc = Charset("charset=" + w.Groups[1].Value);
                string t = w.Groups[3].Value;
                return enc.GetString(w.Groups[2].Value.ToUpperInvariant() == "B" ? Convert.FromBase64String(t) : DecodeQuotedPrintable(t, true));
            });
        }

        static byte[] DecodeQuotedPrintable(string t, bool underscore)
        {
            MemoryStream o = new MemoryStream();
            t = t.Replace("=\r\n", "");
            for (int i = 0; i < t.Length; i++)
            {
                if (t[i] == '=' && i + 2 < t.Length && Uri.IsHexDigit(t[i + 1]) && Uri.IsHexDigit(t[i + 2]))
                { o.WriteByte(Convert.ToByte(t.Substring(i + 1, 2), 16)); i += 2; }
                else if (underscore && t[i] == '_') o.WriteByte((byte)' ');
                else foreach (byte b in Encoding.UTF8.GetBytes(t[i].ToString())) o.WriteByte(b);
            }
            return o.ToArray();
        }
    }
}
