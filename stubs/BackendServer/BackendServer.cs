// Stand-in for the game's backend server: HTTP on loopback, users kept in memory, shared data and the new user read from src/Resources/Backend.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class BackendServer
{
    public const int DefaultPort = 5080;
    const string Salt = "SALT_PLACEHOLDER";

    // While on, every path answers 503 "MAINTENANCE".
    public static volatile bool Maintenance;

    public class Request
    {
        public string Path;
        public string Query;
        public Match Match;
        public string Body;
        public JObject Authorization;
    }

    public class Reply
    {
        public int Status = 200;
        public string Body = "";
        public string ContentType = "application/json";
    }

    readonly List<KeyValuePair<Regex, Func<Request, Reply>>> routes = new List<KeyValuePair<Regex, Func<Request, Reply>>>();
    readonly Dictionary<string, JObject> usersByDevice = new Dictionary<string, JObject>();
    readonly JObject shared;
    readonly JObject defaultUser;
    int nextUserId = 1;
    HttpListener listener;
    Thread thread;

    public BackendServer(string sharedFile = null)
    {
        sharedFile = sharedFile ?? Environment.GetEnvironmentVariable("BACKEND_SHARED_FILE");
        if (string.IsNullOrEmpty(sharedFile))
            sharedFile = FindDataFile("DefaultShared.json");
        shared = JObject.Parse(File.ReadAllText(sharedFile));
        defaultUser = JObject.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(sharedFile), "DefaultUser.json")));

        Route(@"^/shared/(-?\d+)/([^/]+)$", GetShared);
        Route(@"^/user/login$", Login);
        Route(@"^/onlinecheck$", r => Text(200, "OK"));
        Route(@"^/raw_events$", TakeRawEvents);
        AccountRoutes();
        EconomyRoutes();
        StoreRoutes();
        DeveloperRoutes();
    }

    // Each area's paths, in a file of its own beside this one.
    partial void AccountRoutes();
    partial void EconomyRoutes();
    partial void StoreRoutes();
    partial void DeveloperRoutes();

    // Later paths go here too; a handler gets the request with the pattern's match.
    public void Route(string pattern, Func<Request, Reply> handler)
    {
        routes.Add(new KeyValuePair<Regex, Func<Request, Reply>>(new Regex(pattern), handler));
    }

    public void Start(int port)
    {
        listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        thread = new Thread(Serve) { IsBackground = true, Name = "BackendServer" };
        thread.Start();
    }

    public void Stop()
    {
        if (listener == null)
            return;
        listener.Close();
        thread.Join();
        listener = null;
    }

    // The user that the request's signed authorization names, or null.
    public JObject FindUser(Request request)
    {
        if (request.Authorization == null)
            return null;
        lock (usersByDevice)
        {
            JObject user;
            usersByDevice.TryGetValue((string)request.Authorization["DeviceId"] ?? "", out user);
            return user != null && (string)user["Token"] == (string)request.Authorization["Token"] ? user : null;
        }
    }

    void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Handle(context);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                try { context.Response.Abort(); } catch (Exception) { }
            }
        }
    }

    void Handle(HttpListenerContext context)
    {
        var http = context.Request;
        byte[] raw;
        using (var buffer = new MemoryStream())
        {
            http.InputStream.CopyTo(buffer);
            raw = Decompress(buffer.ToArray(), http.Headers["content-encoding"]);
        }
        var request = new Request { Path = http.Url.AbsolutePath, Query = http.Url.Query, Body = Encoding.UTF8.GetString(raw) };
        Reply reply = Answer(request, http.RawUrl, http.Headers["authorization"]);
        Console.WriteLine(http.HttpMethod + " " + http.RawUrl + " -> " + reply.Status);

        // The body is compressed only when the client asks for it and says how it decodes.
        string encoding = http.Headers["use_response_compression"] == "true" ? http.Headers["accept-encoding"] : null;
        byte[] body = Compress(Encoding.UTF8.GetBytes(reply.Body), encoding);
        context.Response.StatusCode = reply.Status;
        context.Response.ContentType = reply.ContentType;
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    Reply Answer(Request request, string rawUrl, string authorization)
    {
        if (Maintenance)
            return Text(503, "MAINTENANCE");
        if (authorization != null)
        {
            request.Authorization = JObject.Parse(authorization);
            if (!SignatureHolds(request.Authorization, rawUrl, request.Body) || FindUser(request) == null)
                return Text(401, "UNAUTHORIZED");
        }
        foreach (var route in routes)
        {
            Match match = route.Key.Match(request.Path);
            if (match.Success)
            {
                request.Match = match;
                return route.Value(request);
            }
        }
        return Text(404, "NOT_FOUND");
    }

    // The client signs salt, device id, google id, token, timestamp, path with query, and body.
    static bool SignatureHolds(JObject auth, string rawUrl, string body)
    {
        string text = Salt + (string)auth["DeviceId"] + (string)auth["GoogleId"] + (string)auth["Token"] + (string)auth["Timestamp"] + rawUrl + body;
        return Hash(text) == (string)auth["Hash"];
    }

    // Empty when the client's version is this server's, else the whole shared data.
    Reply GetShared(Request request)
    {
        if (int.Parse(request.Match.Groups[1].Value) == (int)shared["_SharedVersion"])
            return new Reply();
        return new Reply { Body = shared.ToString(Formatting.None) };
    }

    // Finds the user by device id, or makes one from the default user, and gives it a new token.
    Reply Login(Request request)
    {
        JObject body = JObject.Parse(request.Body);
        string deviceId = (string)body["DeviceId"];
        if (string.IsNullOrEmpty(deviceId))
            return Text(400, "NO_DEVICE_ID");
        lock (usersByDevice)
        {
            JObject user;
            DateTime now = DateTime.UtcNow;
            if (!usersByDevice.TryGetValue(deviceId, out user))
            {
                user = (JObject)defaultUser.DeepClone();
                user["Id"] = nextUserId++;
                user["UniqueId"] = Guid.NewGuid().ToString("N");
                user["DeviceId"] = deviceId;
                user["Created"] = now;
                usersByDevice[deviceId] = user;
            }
            user["Token"] = Guid.NewGuid().ToString("N");
            user["Version"] = body["Version"];
            user["LastLogin"] = now;
            user["SecondsSinceCreated"] = (int)(now - (DateTime)user["Created"]).TotalSeconds;
            var reply = new JObject();
            reply["User"] = user;
            reply["RewardHash"] = Hash((user["Rewards"] ?? new JArray()).ToString(Formatting.None));
            return new Reply { Body = reply.ToString(Formatting.None) };
        }
    }

    public static Reply Text(int status, string text)
    {
        return new Reply { Status = status, Body = text, ContentType = "text/plain" };
    }

    static string Hash(string text)
    {
        using (var sha = SHA256.Create())
        {
            var hex = new StringBuilder();
            foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(text)))
                hex.Append(b.ToString("x2"));
            return hex.ToString();
        }
    }

    static Stream Codec(Stream stream, string encoding, CompressionMode mode)
    {
        if (encoding == null)
            return null;
        if (encoding.Contains("br"))
            return new BrotliStream(stream, mode);
        if (encoding.Contains("gzip"))
            return new GZipStream(stream, mode);
        return null;
    }

    static byte[] Compress(byte[] data, string encoding)
    {
        var output = new MemoryStream();
        using (Stream codec = data.Length == 0 ? null : Codec(output, encoding, CompressionMode.Compress))
        {
            if (codec == null)
                return data;
            codec.Write(data, 0, data.Length);
        }
        return output.ToArray();
    }

    static byte[] Decompress(byte[] data, string encoding)
    {
        using (Stream codec = Codec(new MemoryStream(data), encoding, CompressionMode.Decompress))
        {
            if (codec == null)
                return data;
            var output = new MemoryStream();
            codec.CopyTo(output);
            return output.ToArray();
        }
    }

    // Looks for src/Resources/Backend/<name> upward from the current folder and from the program's.
    public static string FindDataFile(string name)
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "src", "Resources", "Backend", name);
                if (File.Exists(path))
                    return path;
            }
        }
        throw new FileNotFoundException("src/Resources/Backend/" + name + " not found; set BACKEND_SHARED_FILE");
    }
}
