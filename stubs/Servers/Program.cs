// Stand-in for the game's HTTP servers (server time, statistics, cloud save), on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

static class Servers
{
    static string data;

    static int Main(string[] args)
    {
        string env = Environment.GetEnvironmentVariable("STANDIN_SERVER_PORT");
        int port = string.IsNullOrEmpty(env) ? 8790 : int.Parse(env), seconds = 0;
        bool detach = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--seconds") seconds = int.Parse(args[++i]);
            else if (args[i] == "--detach") detach = true;
            else port = int.Parse(args[i]);
        }
        data = Environment.GetEnvironmentVariable("STANDIN_SERVER_DATA");
        if (string.IsNullOrEmpty(data)) data = Path.Combine(Path.GetTempPath(), "standin-servers");
        data = Path.GetFullPath(data);
        Directory.CreateDirectory(data);

        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        var stop = new ManualResetEvent(false);
        Action<PosixSignalContext> onSignal = c => { c.Cancel = true; stop.Set(); };
        using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, onSignal))
        using (PosixSignalRegistration.Create(PosixSignal.SIGINT, onSignal))
        {
            new Thread(() =>
            {
                try { while (true) Handle(listener.GetContext()); }
                catch (Exception) when (!listener.IsListening) { }
            }) { IsBackground = true }.Start();
            if (!detach)
                new Thread(() => { while (Console.In.ReadLine() != null) { } stop.Set(); }) { IsBackground = true }.Start();
            Console.WriteLine("servers stand-in listening on http://127.0.0.1:" + port + "/ data " + data);
            stop.WaitOne(seconds > 0 ? seconds * 1000 : -1);
        }
        listener.Stop();
        return 0;
    }

    static void Handle(HttpListenerContext c)
    {
        var q = c.Request;
        int code = 200;
        byte[] body = null;
        try
        {
            string[] raw = q.RawUrl.Split(new[] { '?' }, 2);
            string path = raw[0], query = raw.Length > 1 ? raw[1] : "";
            string[] seg = path.Split('/');
            if (path == "/time.php" && q.HttpMethod == "GET")
                body = Encoding.ASCII.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
            else if (path == "/" && q.HttpMethod == "GET" && query.Length > 0)
            {
                File.AppendAllText(Path.Combine(data, "stats.log"), query.Replace("\r", "").Replace("\n", "") + "\n");
                body = Encoding.ASCII.GetBytes("ok");
            }
            else if (path == "/upload_data_file.php" && q.HttpMethod == "POST")
            {
                var parts = Parts(q);
                string game = Field(parts, "gameName"), platform = Field(parts, "accountPlatform");
                KeyValuePair<string, byte[]> archive;
                string file = SavePath(game, platform, parts.TryGetValue("archive", out archive) ? archive.Key : null);
                if (file == null || archive.Value.Length == 0) code = 400;
                else
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllBytes(file, archive.Value);
                    body = Encoding.ASCII.GetBytes("ok");
                }
            }
            else if (seg.Length == 4 && q.HttpMethod == "GET")
            {
                string file = SavePath(Uri.UnescapeDataString(seg[1]), Uri.UnescapeDataString(seg[2]), Uri.UnescapeDataString(seg[3]));
                if (file == null) code = 400;
                else if (!File.Exists(file)) code = 404;
                else
                {
                    body = File.ReadAllBytes(file);
                    c.Response.ContentType = "application/octet-stream";
                }
            }
            else code = 404;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.Message);
            code = 500;
        }
        c.Response.StatusCode = code;
        if (body == null) body = Encoding.ASCII.GetBytes(code == 404 ? "not found" : "refused");
        c.Response.ContentLength64 = body.Length;
        try { c.Response.OutputStream.Write(body, 0, body.Length); c.Response.Close(); }
        catch (Exception) { c.Response.Abort(); }
    }

    // A save is keyed by game, platform and the file name MD5(platform + id) + ".es3"; an empty
    // platform or id (the name MD5(platform) + ".es3") is refused.
    static string SavePath(string game, string platform, string name)
    {
        if (!Plain(game) || !Plain(platform) || name == null || !Regex.IsMatch(name, "^[0-9A-F]{32}\\.es3$")) return null;
        string emptyId;
        using (var md5 = MD5.Create())
            emptyId = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(platform))).Replace("-", "") + ".es3";
        return name == emptyId ? null : Path.Combine(data, "saves", game, platform, name);
    }

    static bool Plain(string s)
    {
        return !string.IsNullOrEmpty(s) && s != "." && s != ".." && s.IndexOfAny(new[] { '/', '\\', '\0' }) < 0;
    }

    static string Field(Dictionary<string, KeyValuePair<string, byte[]>> parts, string name)
    {
        KeyValuePair<string, byte[]> p;
        return parts.TryGetValue(name, out p) ? Encoding.UTF8.GetString(p.Value) : null;
    }

    // multipart/form-data: part name -> (file name, content).
    static Dictionary<string, KeyValuePair<string, byte[]>> Parts(HttpListenerRequest q)
    {
        var parts = new Dictionary<string, KeyValuePair<string, byte[]>>();
        var ms = new MemoryStream();
        q.InputStream.CopyTo(ms);
        byte[] d = ms.ToArray();
        var b = Regex.Match(q.ContentType ?? "", "boundary=\"?([^\";]+)");
        if (!b.Success) return parts;
        byte[] sep = Encoding.ASCII.GetBytes("--" + b.Groups[1].Value), crlf2 = Encoding.ASCII.GetBytes("\r\n\r\n");
        for (int p = Find(d, sep, 0), next; p >= 0; p = next)
        {
            int start = p + sep.Length;
            next = Find(d, sep, start);
            int h = Find(d, crlf2, start);
            if (next < 0 || h < 0 || h > next) break;
            string head = Encoding.UTF8.GetString(d, start, h - start);
            var name = Regex.Match(head, "[;\\s]name=\"([^\"]*)\"");
            var file = Regex.Match(head, "filename=\"([^\"]*)\"");
            var content = new byte[Math.Max(0, next - 2 - (h + 4))];
            Array.Copy(d, h + 4, content, 0, content.Length);
            if (name.Success) parts[name.Groups[1].Value] = new KeyValuePair<string, byte[]>(file.Success ? file.Groups[1].Value : null, content);
        }
        return parts;
    }

    static int Find(byte[] d, byte[] s, int from)
    {
        for (int i = from; i <= d.Length - s.Length; i++)
        {
            int k = 0;
            while (k < s.Length && d[i + k] == s[k]) k++;
            if (k == s.Length) return i;
        }
        return -1;
    }
}
