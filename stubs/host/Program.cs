// Stand-in for the mainframe security host (the "Security on Demand host server" with its
// security manager), so that the library and the card program can run and be tested here.
// It speaks the library's protocol on 127.0.0.1, over plain TCP and over TLS, and answers from
// the users, fields, classes and profiles of a small data file (see hostdata.txt).
// Usage: ezHost <data file> <tcp port> <tls port> <pkcs12 file> [<pkcs12 password>]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using com.pelberix.ezIntegrator;
using com.pelberix.ezIntegrator.VIPMessage;

namespace ezHost
{
    class UserEntry
    {
        public string Password;
        public bool Expired;
        public Dictionary<string, string> Fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    class Profile
    {
        public int DefaultAccess;
        public Dictionary<string, int> Access = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
    }

    // The request classes keep the SMF sections and the command to themselves.
    class SmfRequest : ApisMessage
    {
        public DataSection[] Sections { get { return m_dataSection ?? new DataSection[0]; } }
    }

    class CommandRequest : RacfMessage
    {
        public CommandRequest() { SetCommand(""); }
        public string Command { get { return m_command[0].Trim(); } }
    }

    static class Program
    {
        /// <summary>
        /// RACF's access levels also include EXECUTE, between NONE and READ, but this stub knows
        /// only these five. A data file that names EXECUTE gets -1 from Array.IndexOf in Load. That
        /// value is below every intent, so it never grants access.
        /// </summary>
        static readonly string[] Levels = { "NONE", "READ", "UPDATE", "CONTROL", "ALTER" };
        static readonly string Intents = " RUCA";

        static string esm = "RACF";
        static readonly Dictionary<string, UserEntry> users = new Dictionary<string, UserEntry>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, string> fieldHeadings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, bool> classes = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Profile> profiles = new Dictionary<string, Profile>(StringComparer.OrdinalIgnoreCase);
        static string smfFile;

        static readonly Encrypt cipher = new Encrypt();
        static readonly MethodInfo encryptBlock = typeof(Encrypt).GetMethod("EncryptData", BindingFlags.NonPublic | BindingFlags.Instance);

        static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("Usage: ezHost <data file> <tcp port> <tls port> <pkcs12 file> [<pkcs12 password>]");
                return 2;
            }
            Load(args[0]);
            smfFile = Path.ChangeExtension(args[0], ".smf");
            X509Certificate2 certificate = new X509Certificate2(args[3], args.Length > 4 ? args[4] : "");
            TcpListener plain = new TcpListener(IPAddress.Loopback, int.Parse(args[1]));
            TcpListener tls = new TcpListener(IPAddress.Loopback, int.Parse(args[2]));
            plain.Start();
            tls.Start();
            Console.WriteLine("ezHost: listening on 127.0.0.1:{0} (TCP) and 127.0.0.1:{1} (TLS)", args[1], args[2]);
            new Thread(() => Accept(tls, certificate)) { IsBackground = true }.Start();
            Accept(plain, null);
            return 0;
        }

        static void Load(string path)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 0 || f[0].StartsWith("#")) continue;
                switch (f[0].ToUpperInvariant())
                {
                    case "ESM": esm = f[1]; break;
                    case "USER": users[f[1]] = new UserEntry { Password = f[2], Expired = f[3] == "Y" }; break;
                    case "FIELD": fieldHeadings[f[1]] = f[2]; break;
                    case "CLASS": classes[f[1]] = f[2].ToUpperInvariant() == "ACTIVE"; break;
                    case "PROFILE":
                        Profile p = new Profile { DefaultAccess = Array.IndexOf(Levels, f[3].ToUpperInvariant()) };
                        foreach (string entry in f.Skip(4))
                        {
                            string[] ua = entry.Split(':');
                            p.Access[ua[0]] = Array.IndexOf(Levels, ua[1].ToUpperInvariant());
                        }
                        // Profiles are keyed by the exact class and resource name, so Authorize
                        // finds only a discrete profile. RACF also matches generic profiles
                        // written with masking characters such as * and %, which this stub never
                        // does.
                        profiles[f[1] + " " + f[2]] = p;
                        break;
                }
            }
        }

        static void Accept(TcpListener listener, X509Certificate2 certificate)
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client, certificate)) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient client, X509Certificate2 certificate)
        {
            try
            {
                using (client)
                {
                    Stream stream = client.GetStream();
                    if (certificate != null)
                    {
                        SslStream ssl = new SslStream(stream);
                        ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
                        stream = ssl;
                    }
                    while (true)
                    {
                        byte[] head = ReadExactly(stream, 16);
                        if (head == null) return;
                        int length = int.Parse(Encoding.ASCII.GetString(head, 8, 8));
                        byte[] request = head.Concat(ReadExactly(stream, length - 16)).ToArray();
                        string name;
                        byte[] reply = Answer(request, out name);
                        stream.Write(reply, 0, reply.Length);
                        stream.Flush();
                        // Socket digit 1 keeps the connection open until SHUT.
                        if (head[7] != '1' || name == "SHUT") return;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("ezHost: connection ended: " + ex.Message);
            }
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    if (read == 0) return null;
                    throw new EndOfStreamException("Request cut short");
                }
                read += n;
            }
            return buffer;
        }

        static byte[] Answer(byte[] request, out string name)
        {
            // The last block holds the client's address under the all-0xFF key; the client's own
            // key is built from that address and encrypts the rest of the request and the reply.
            byte[] tail = new byte[32];
            Array.Copy(request, request.Length - 8, tail, 16, 8);
            EncryptKey finishKey = new EncryptKey();
            finishKey.encryptKey();
            byte[] block = cipher.SocketDecrypt(finishKey, tail);
            EncryptKey key = new EncryptKey();
            key.encryptKey(new byte[] { block[20], block[21], 0, 0, block[16], block[17], block[18], block[19] });
            byte[] plain = cipher.SocketDecrypt(key, request);
            name = Encoding.ASCII.GetString(plain, 16, 4);

            string message;
            string response = null;
            lock (users)
            {
                switch (name)
                {
                    case "PING":
                    case "SHUT": message = Code(0, name + " complete"); break;
                    case "APIA":
                    case "APIB": message = Authorize(plain, name == "APIA"); break;
                    case "APIS": message = WriteSmf(plain); break;
                    case "APIV": message = Verify(plain); break;
                    case "RACF": message = RunCommand(plain, out response); break;
                    default: message = Code(8, "Request " + name + " is not supported"); break;
                }
            }
            return Reply(name, message, response, key);
        }

        static string Code(int code, string text)
        {
            return code.ToString("X6") + " " + text;
        }

        static byte[] Reply(string name, string message, string response, EncryptKey key)
        {
            byte[] data = Encoding.ASCII.GetBytes(response ?? "");
            int body = response == null ? 100 : RacfReturnMessage.Response_OFFSET + data.Length;
            // One more block than the body needs: the client leaves the last block undecrypted.
            int length = (body + 7) / 8 * 8 + 8;
            byte[] plain = Enumerable.Repeat((byte)' ', length).ToArray();
            Put(plain, 0, "RETURN" + length.ToString("D8"));
            Put(plain, 16, name);
            Put(plain, 21, message.Length > 79 ? message.Substring(0, 79) : message);
            if (response != null)
            {
                Put(plain, BaseRacReturnMessage.ReturnData_OFFSET, data.Length.ToString("D8"));
                data.CopyTo(plain, RacfReturnMessage.Response_OFFSET);
            }
            byte[] reply = (byte[])plain.Clone();
            for (int pos = 16; pos < length - 9; pos += 8)
                encryptBlock.Invoke(cipher, new object[] { plain, reply, pos, key });
            return reply;
        }

        static void Put(byte[] buffer, int offset, string text)
        {
            Encoding.ASCII.GetBytes(text).CopyTo(buffer, offset);
        }

        static string Authorize(byte[] plain, bool log)
        {
            ApiaMessage req = new ApiaMessage();
            req.SetBytes(plain);
            string user = req.UserID.Trim(), cls = req.ClassName.Trim(), resource = req.ResourceName.Trim();
            int intent = Intents.IndexOf(req.Intent);
            string message;
            Profile profile;
            bool active;
            if (!users.ContainsKey(user))
                message = Code(ezIntegAuthorization.EZINTEG_USER_NOT_DEFINED_TO_RACF, "User " + user + " is not defined");
            else if (!classes.TryGetValue(cls, out active))
                message = Code(ezIntegAuthorization.EZINTEG_CDT_OR_RACF_ROUTER_ENTRY_MISSING, "Class " + cls + " is not defined");
            else if (!active)
                message = Code(ezIntegAuthorization.EZINTEG_RACF_OR_CLASS_NOT_ACTIVE, "Class " + cls + " is not active");
            else if (!profiles.TryGetValue(cls + " " + resource, out profile))
                message = Code(ezIntegAuthorization.EZINTEG_RESOURCE_NOT_PROTECTED, "Resource " + resource + " is not protected");
            else
            {
                int access;
                if (!profile.Access.TryGetValue(user, out access)) access = profile.DefaultAccess;
                message = access >= intent && intent > 0
                    ? Code(0, "Access allowed")
                    : Code(ezIntegAuthorization.EZINTEG_USER_NOT_AUTHORIZED_BY_RACF, "User " + user + " is not authorized");
            }
            if (log) Console.WriteLine("ezHost: {0} {1} {2} {3}: {4}", user, cls, resource, req.Intent, message);
            return message;
        }

        static string WriteSmf(byte[] plain)
        {
            SmfRequest req = new SmfRequest();
            req.SetBytes(plain);
            StringBuilder record = new StringBuilder();
            record.AppendFormat("{0} {1} {2} {3}", req.EventDate, req.EventTime, req.Vendor.Trim(), req.Product.Trim());
            foreach (ApisMessage.DataSection section in req.Sections)
                record.AppendFormat(" {0}={1}", section.Label, section.Data);
            File.AppendAllText(smfFile, record + Environment.NewLine);
            return Code(0, "Record written");
        }

        static string Verify(byte[] plain)
        {
            ApivMessage req = new ApivMessage();
            req.SetBytes(plain);
            return Logon(req.UserID.Trim(), req.Password, req.NewPassword);
        }

        static string Logon(string user, string password, string newPassword)
        {
            UserEntry entry;
            if (!users.TryGetValue(user, out entry))
                return Code(0x080400, "User " + user + " is not defined");
            if (entry.Password != password)
                return Code(0x080800, "The password is not authorized");
            if (newPassword.Length == 0)
                return entry.Expired ? Code(0x080C00, "Your password has expired") : Code(0, "User verified");
            // This rule is narrower than RACF's. RACF also takes the national characters @, # and
            // $ in a password, and it accepts a pass phrase as the new value. Here only letters
            // and digits up to EZINTEG_PASSWORD_LENGTH pass, so any new pass phrase is refused.
            if (newPassword == password || newPassword.Length > UserPW.EZINTEG_PASSWORD_LENGTH || !Regex.IsMatch(newPassword, "^[A-Za-z0-9]+$"))
                return Code(0x081000, "The new password is not valid");
            entry.Password = newPassword;
            entry.Expired = false;
            return Code(0, "Password changed");
        }

        static string RunCommand(byte[] plain, out string response)
        {
            CommandRequest req = new CommandRequest();
            req.SetBytes(plain);
            response = "";
            string message = Logon(req.UserID.Trim(), req.Password, "");
            if (!message.StartsWith("000000")) return message;

            string command = req.Command;
            List<string> lines = new List<string>();
            int code = 0;
            Match m;
            UserEntry target;
            if (Regex.IsMatch(command, @"^QUERY$", RegexOptions.IgnoreCase))
                lines.Add("ESM=" + esm);
            else if ((m = Regex.Match(command, @"^(ALU|ALTUSER)\s+(\S+)\s+CSDATA\((\w+)\((.*)\)\)$", RegexOptions.IgnoreCase)).Success)
            {
                if (!users.TryGetValue(m.Groups[2].Value, out target))
                { code = 8; lines.Add("ICH21001I " + m.Groups[2].Value.ToUpperInvariant() + " NOT DEFINED TO RACF"); }
                else if (!fieldHeadings.ContainsKey(m.Groups[3].Value))
                { code = 8; lines.Add("IRR52110I FIELD " + m.Groups[3].Value.ToUpperInvariant() + " IS NOT DEFINED"); }
                else
                    target.Fields[m.Groups[3].Value] = m.Groups[4].Value;
            }
            else if ((m = Regex.Match(command, @"^(LU|LISTUSER)\s+(\S+)(\s+NORACF)?\s+CSDATA$", RegexOptions.IgnoreCase)).Success)
            {
                if (!users.TryGetValue(m.Groups[2].Value, out target))
                { code = 8; lines.Add("ICH30001I UNABLE TO LOCATE USER ENTRY " + m.Groups[2].Value.ToUpperInvariant()); }
                else
                {
                    lines.Add("USER=" + m.Groups[2].Value.ToUpperInvariant());
                    lines.Add("CSDATA INFORMATION");
                    foreach (KeyValuePair<string, string> field in target.Fields)
                        lines.Add(fieldHeadings[field.Key] + " " + field.Value);
                    if (target.Fields.Count == 0) lines.Add("NO CSDATA INFORMATION");
                }
            }
            else
            { code = 8; lines.Add("IKJ56500I COMMAND " + command.Split(' ')[0].ToUpperInvariant() + " NOT FOUND"); }

            // Each output line ends with two NUL bytes.
            response = string.Concat(lines.Select(l => l + "\0\0"));
            return Code(code, code == 0 ? "Command complete" : "Command failed");
        }
    }
}
