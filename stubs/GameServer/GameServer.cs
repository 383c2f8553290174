// Stands in for the game's servers: the config file server (kxcr/ and kxcr_dev/), the province-level
// service (app/provincelevel), the server time (plane.do action A21019) and gift-code redemption
// (plane.do action A21037). It listens on 127.0.0.1 only and is meant as the WWW stand-in's http_proxy:
// a proxied request names the original absolute URL in its request line, and the answer comes from its
// path and query. A TcpListener is used because Mono's HttpListener refuses (400) a proxied URL whose
// host is not the listener's own unless it listens on every interface.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class GameServer
{
    // Province level by the IMSI's network (MCC 460 + MNC): 1 big region, 2 small region; no match is
    // 0, the level of the default popup table KXCR_<channel>_<version>_0.csv.
    private static readonly string[][] PROVINCE_LEVELS =
    {
        new[] { "46000", "1" }, new[] { "46002", "1" }, new[] { "46007", "1" },
        new[] { "46001", "2" }, new[] { "46006", "2" },
        new[] { "46003", "2" }, new[] { "46005", "2" }, new[] { "46011", "2" },
    };

    // Gift codes: code, giftId (GiftCardNo in Base-GiftCardList.csv), redemptions allowed in all.
    // Each androidId may redeem a code once.
    private static readonly string[][] GIFT_CODES =
    {
        new[] { "NEWPILOT", "1", "100000" },
        new[] { "STARFLEET", "2", "100000" },
        new[] { "ONLYONCE", "3", "1" },
    };

    private TcpListener mListener;
    private Thread mAcceptThread;
    private string mConfigFolder;
    // code -> the androidIds that redeemed it during this run
    private readonly Dictionary<string, HashSet<string>> mRedeemed = new Dictionary<string, HashSet<string>>();

    public int Port { get; private set; }

    public void Start(string configFolder, int port)
    {
        mConfigFolder = configFolder;
        mListener = new TcpListener(IPAddress.Loopback, port);
        mListener.Start();
        Port = ((IPEndPoint)mListener.LocalEndpoint).Port;
        mAcceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "GameServer" };
        mAcceptThread.Start();
    }

    public void Stop()
    {
        mListener.Stop();
        mAcceptThread.Join();
    }

    /// <summary>
    /// The command line's server: `serve [configFolder] [port]` (args[0] is "serve"). The folder defaults
    /// to StreamingAssets/CSV under the data path, the port to 8765. Runs until the process is ended.
    /// </summary>
    public static void Serve(string[] args)
    {
        string folder = args.Length > 1 ? args[1] : Path.Combine(UnityEngine.EngineHost.DataPath, "StreamingAssets/CSV");
        GameServer server = new GameServer();
        server.Start(folder, args.Length > 2 ? int.Parse(args[2]) : 8765);
        Console.WriteLine("serving " + Path.GetFullPath(folder) + " on http://127.0.0.1:" + server.Port + "/");
        Thread.Sleep(Timeout.Infinite);
    }

    private void AcceptLoop()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = mListener.AcceptTcpClient();
            }
            catch (SocketException)
            {
                return;   // stopped
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            // A thread of its own: under Mono, blocking web requests of the game hold the thread
            // pool, and a pooled handler waited seconds for a thread.
            new Thread(o => Handle((TcpClient)o)) { IsBackground = true, Name = "GameServer client" }.Start(client);
        }
    }

    private void Handle(TcpClient client)
    {
        using (client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string requestLine = reader.ReadLine();
                string line;
                while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                {
                }
                string[] parts = requestLine == null ? new string[0] : requestLine.Split(' ');
                int status = 400;
                string type = "text/plain";
                byte[] body = Encoding.UTF8.GetBytes("bad request");
                if (parts.Length >= 2)
                {
                    string target = parts[1];
                    Uri absolute;
                    if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                        && Uri.TryCreate(target, UriKind.Absolute, out absolute))
                    {
                        target = absolute.PathAndQuery;
                    }
                    status = Answer(target, out type, out body);
                }
                Write(stream, status, type, body);
            }
            catch (IOException)
            {
                // the client went away
            }
        }
    }

    private static void Write(Stream stream, int status, string type, byte[] body)
    {
        string reason = status == 200 ? "OK" : status == 404 ? "Not Found" : "Bad Request";
        string head = "HTTP/1.1 " + status + " " + reason + "\r\nContent-Type: " + type
            + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
        byte[] headBytes = Encoding.ASCII.GetBytes(head);
        stream.Write(headBytes, 0, headBytes.Length);
        stream.Write(body, 0, body.Length);
        stream.Flush();
    }

    /// <summary>The answer to a path and query: the HTTP status, the content type and the body.</summary>
    private int Answer(string target, out string type, out byte[] body)
    {
        int q = target.IndexOf('?');
        string path = Uri.UnescapeDataString(q < 0 ? target : target.Substring(0, q));
        Dictionary<string, string> query = ParseQuery(q < 0 ? "" : target.Substring(q + 1));
        type = "application/json; charset=utf-8";
        string json = null;

        int slash = path.LastIndexOf('/');
        string dir = path.Substring(0, slash + 1);
        string file = path.Substring(slash + 1);
        if ((dir == "/kxcr/" || dir == "/kxcr_dev/") && file.Length > 0)
        {
            string fullPath = Path.Combine(mConfigFolder, file);
            if (File.Exists(fullPath))
            {
                type = file.EndsWith(".csv", StringComparison.OrdinalIgnoreCase) ? "text/csv" : "application/octet-stream";
                body = File.ReadAllBytes(fullPath);
                return 200;
            }
        }
        else if (path == "/app/provincelevel")
        {
            json = ProvinceLevel(query);
        }
        else if (path == "/HappyRunCoolServer/plane.do")
        {
            string action = Get(query, "action");
            if (action == "A21019")
            {
                long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                json = "{\"iRet\":0,\"list\":[{\"serverTime\":" + now + "}]}";
            }
            else if (action == "A21037")
            {
                json = Redeem(Get(query, "cdk"), Get(query, "androidId"));
            }
        }

        if (json == null)
        {
            type = "text/plain";
            body = Encoding.UTF8.GetBytes("not found: " + path);
            return 404;
        }
        body = Encoding.UTF8.GetBytes(json);
        return 200;
    }

    // resultCode -1: no app id; 0: no version name (the version does not match); 1: found
    private static string ProvinceLevel(Dictionary<string, string> query)
    {
        int resultCode = Get(query, "ckAppId").Length == 0 ? -1 : Get(query, "versionName").Length == 0 ? 0 : 1;
        string imsi = Get(query, "imsi");
        string level = "0";
        foreach (string[] row in PROVINCE_LEVELS)
        {
            if (imsi.StartsWith(row[0], StringComparison.Ordinal))
            {
                level = row[1];
            }
        }
        return "{\"resultCode\":" + resultCode + ",\"provinceLevel\":" + (resultCode == -1 ? "0" : level) + "}";
    }

    // status 1 redeemed, 0 unknown code, 2 this androidId redeemed it before, 3 no redemptions left
    private string Redeem(string cdk, string androidId)
    {
        string[] code = null;
        foreach (string[] row in GIFT_CODES)
        {
            if (row[0] == cdk)
            {
                code = row;
            }
        }
        int status;
        string mark;
        lock (mRedeemed)
        {
            HashSet<string> users;
            if (code == null)
            {
                status = 0;
                mark = "unknown code";
            }
            else if (mRedeemed.TryGetValue(cdk, out users) && users.Contains(androidId))
            {
                status = 2;
                mark = "already redeemed on this device";
            }
            else if (users != null && users.Count >= int.Parse(code[2]))
            {
                status = 3;
                mark = "no redemptions left";
            }
            else
            {
                if (users == null)
                {
                    users = new HashSet<string>();
                    mRedeemed[cdk] = users;
                }
                users.Add(androidId);
                status = 1;
                mark = "redeemed";
            }
        }
        return "{\"cdk\":" + Quote(cdk) + ",\"giftId\":" + (code == null ? "0" : code[1])
            + ",\"mark\":" + Quote(mark) + ",\"status\":" + status + "}";
    }

    private static Dictionary<string, string> ParseQuery(string query)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        foreach (string pair in query.Split('&'))
        {
            int eq = pair.IndexOf('=');
            if (eq > 0)
            {
                result[Uri.UnescapeDataString(pair.Substring(0, eq))] = Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
        }
        return result;
    }

    private static string Get(Dictionary<string, string> query, string key)
    {
        string value;
        return query.TryGetValue(key, out value) ? value : "";
    }

    private static string Quote(string s)
    {
        StringBuilder sb = new StringBuilder("\"");
        foreach (char c in s)
        {
            if (c == '"' || c == '\\')
            {
                sb.Append('\\').Append(c);
            }
            else if (c < ' ')
            {
                sb.Append("\\u").Append(((int)c).ToString("x4"));
            }
            else
            {
                sb.Append(c);
            }
        }
        return sb.Append('"').ToString();
    }
}
