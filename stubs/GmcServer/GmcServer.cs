// Stand-in for the GMC server: answers the launcher's /server (review flag) and /version
// (current version and update URLs) requests and serves a release folder's files.txt and files.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public class GmcServer
{
    readonly string folder;
    readonly bool reviewing;
    HttpListener listener;
    Thread thread;

    public int Port { get; private set; }
    public string Prefix { get; private set; }

    public GmcServer(string folder, int port = 9801, bool reviewing = false)
    {
        this.folder = Path.GetFullPath(folder);
        Port = port;
        this.reviewing = reviewing;
    }

    /// <summary>Starts listening (on any host name when allowed, else on 127.0.0.1); port 0 picks a free port.</summary>
    public void Start()
    {
        if (Port == 0)
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start(); Port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
        }
        foreach (var prefix in new[] { "http://+:" + Port + "/", "http://127.0.0.1:" + Port + "/" })
        {
            var l = new HttpListener();
            l.Prefixes.Add(prefix);
            try { l.Start(); }
            catch (Exception) { l.Close(); continue; }
            listener = l;
            Prefix = prefix;
            break;
        }
        if (listener == null)
            throw new InvalidOperationException("GmcServer: cannot listen on port " + Port);
        thread = new Thread(Loop) { IsBackground = true, Name = "GmcServer" };
        thread.Start();
    }

    public void Stop()
    {
        var l = listener;
        listener = null;
        if (l != null) { try { l.Stop(); l.Close(); } catch (Exception) { } }
    }

    void Loop()
    {
        var l = listener;
        while (l != null && l.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = l.GetContext(); }
            catch (Exception) { break; }
            ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        try
        {
            string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
            string host = ctx.Request.Headers["Host"] ?? ctx.Request.Url.Authority;
            string b = "http://" + host;
            if (path == "/server")
                Send(ctx, 200, Json("isreviewing", reviewing ? "1" : "0"), "application/json");
            else if (path == "/version")
                Send(ctx, 200, VersionJson(b), "application/json");
            else if (path == "/files.txt")
                SendFile(ctx, "files.txt");
            else if (path.StartsWith("/res/"))
                SendFile(ctx, path.Substring(5));
            else
                Send(ctx, 404, "not found", "text/plain");
        }
        catch (Exception e)
        {
            try { Send(ctx, 500, e.Message, "text/plain"); } catch (Exception) { }
        }
    }

    string VersionJson(string b)
    {
        string v = File.ReadAllText(Path.Combine(folder, "version.txt")).Trim();
        string[] p = v.Split('.');
        if (p.Length != 4)
            throw new InvalidDataException("version.txt must be a.b.c.d, got " + v);
        return Json("code", "0", "qzgx_bbh", p[0] + "." + p[1] + "." + p[2], "zy_bbh", p[3],
            "zygx_az", b + "/files.txt", "zygx_ios", b + "/files.txt",
            "qzgx_az", b + "/app", "qzgx_ios", b + "/app",
            "resource_url", b + "/res", "test_resource_url", b + "/res");
    }

    void SendFile(HttpListenerContext ctx, string rel)
    {
        string full = Path.GetFullPath(Path.Combine(folder, rel.TrimStart('/', '\\')));
        string root = folder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folder : folder + Path.DirectorySeparatorChar;
        if (!full.StartsWith(root, StringComparison.Ordinal))
            Send(ctx, 403, "forbidden", "text/plain");
        else if (!File.Exists(full))
            Send(ctx, 404, "not found", "text/plain");
        else
            Send(ctx, 200, File.ReadAllBytes(full), "application/octet-stream");
    }

    static string Json(params string[] kv)
    {
        var sb = new StringBuilder("{");
        for (int i = 0; i < kv.Length; i += 2)
            sb.Append(i == 0 ? "" : ",").Append('"').Append(kv[i]).Append("\":\"")
              .Append(kv[i + 1].Replace("\\", "\\\\").Replace("\"", "\\\"")).Append('"');
        return sb.Append('}').ToString();
    }

    static void Send(HttpListenerContext ctx, int status, string text, string type) =>
        Send(ctx, status, Encoding.UTF8.GetBytes(text), type + "; charset=utf-8");

    static void Send(HttpListenerContext ctx, int status, byte[] body, string type)
    {
        var r = ctx.Response;
        r.StatusCode = status;
        r.ContentType = type;
        r.ContentLength64 = body.Length;
        r.OutputStream.Write(body, 0, body.Length);
        r.Close();
    }
}

public static class Program
{
    public static int Main(string[] args)
    {
        string folder = null; int port = 9801; bool reviewing = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
            else if (args[i] == "--reviewing") reviewing = true;
            else if (folder == null) folder = args[i];
        }
        if (folder == null || !Directory.Exists(folder))
        {
            Console.Error.WriteLine("usage: GmcServer <release folder> [--port 9801] [--reviewing]");
            return 2;
        }
        var server = new GmcServer(folder, port, reviewing);
        server.Start();
        Console.WriteLine("GMC server listening on " + server.Prefix + " serving " + Path.GetFullPath(folder) + (reviewing ? " (reviewing)" : ""));
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }
}
