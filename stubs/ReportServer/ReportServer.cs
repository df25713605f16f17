/*
 * Stands in for the servers that BugReport names (outside code, not in the source): the report
 * proxy that takes the zipped bug report (POST /Quasavel/WebMail.php, a form with post_fromName,
 * post_subject, post_content and the zip in post_file; it answers "true|<message>"), and the portal
 * that tells the address reports go to (GET .../bug-report-email.json gives {"identifier": id},
 * GET /dam/jcr:<id> gives {"bug-report-email": address}). A small HTTP server on 127.0.0.1; the code
 * reaches it through the engine stand-in's setting SIMULATOR_HOSTS, which points the code's host
 * names at this machine, e.g.
 *   SIMULATOR_HOSTS="www.dev.report-proxy.example=127.0.0.1:8765,www.sim-portal.example=127.0.0.1:8765"
 * Each zip received is kept in the server's folder. Run alone with
 *   dotnet run --project stubs/ReportServer -- 8765 [folder]
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public sealed class ReportServer : IDisposable
{
    public const string ProxyHost = "www.dev.report-proxy.example";
    public const string PortalHost = "www.sim-portal.example";
    const string EmailFile = "/.rest/nodes/v1/dam/Static/sim/rss/bug-report-email.json";
    const string EmailId = "bug-report-email-0001";
    const string EmailAddress = "bug-reports@localhost";

    readonly HttpListener m_listener = new HttpListener();
    readonly Thread m_thread;

    /// <summary>The port listened on.</summary>
    public int Port { get; private set; }
    /// <summary>The folder the received zips are written to.</summary>
    public string Folder { get; private set; }
    /// <summary>The paths of the zips received, in order.</summary>
    public readonly List<string> Received = new List<string>();
    /// <summary>The text fields of the last report received.</summary>
    public readonly Dictionary<string, string> LastFields = new Dictionary<string, string>();

    /// <summary>Starts the server on the port (0: a free one) and returns it.</summary>
    public static ReportServer Start(int port, string folder)
    {
        return new ReportServer(port, folder);
    }

    /// <summary>The SIMULATOR_HOSTS value that sends the code's report hosts to this server.</summary>
    public string HostsSetting
    {
        get { return ProxyHost + "=127.0.0.1:" + Port + "," + PortalHost + "=127.0.0.1:" + Port; }
    }

    ReportServer(int port, string folder)
    {
        Folder = folder;
        Directory.CreateDirectory(folder);
        if (port == 0)
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Port = port;
        m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        m_listener.Start();
        m_thread = new Thread(Serve) { IsBackground = true, Name = "ReportServer" };
        m_thread.Start();
    }

    void Serve()
    {
        while (m_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = m_listener.GetContext(); }
            catch (Exception) { return; }
            try { Answer(context); }
            catch (Exception e) { Reply(context, 500, "ERROR " + e.Message); }
        }
    }

    void Answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string path = request.Url.AbsolutePath;
        if (request.HttpMethod == "GET" && path == EmailFile)
            Reply(context, 200, "{\"identifier\":\"" + EmailId + "\"}");
        else if (request.HttpMethod == "GET" && path == "/dam/jcr:" + EmailId)
            Reply(context, 200, "{\"bug-report-email\":\"" + EmailAddress + "\"}");
        else if (request.HttpMethod == "POST" && path == "/Quasavel/WebMail.php")
            TakeReport(context);
        else
            Reply(context, 404, "ERROR not found: " + path);
    }

    void TakeReport(HttpListenerContext context)
    {
        byte[] body;
        using (var ms = new MemoryStream()) { context.Request.InputStream.CopyTo(ms); body = ms.ToArray(); }
        string type = context.Request.ContentType ?? "";
        int b = type.IndexOf("boundary=", StringComparison.Ordinal);
        if (b < 0) { Reply(context, 400, "ERROR no form"); return; }
        byte[] boundary = Encoding.ASCII.GetBytes("--" + type.Substring(b + 9).Trim('"'));
        var fields = new Dictionary<string, string>();
        byte[] file = null;
        foreach (byte[] part in Split(body, boundary))
        {
            int head = IndexOf(part, Encoding.ASCII.GetBytes("\r\n\r\n"), 0);
            if (head < 0) continue;
            string headers = Encoding.UTF8.GetString(part, 0, head);
            int start = head + 4, length = part.Length - start - 2;
            if (length < 0) continue;
            string name = Between(headers, "name=\"", "\"");
            if (headers.Contains("filename=")) { file = new byte[length]; Array.Copy(part, start, file, 0, length); }
            else if (name != null) fields[name] = Encoding.UTF8.GetString(part, start, length);
        }
        if (file == null || file.Length < 4 || file[0] != 'P' || file[1] != 'K') { Reply(context, 200, "ERROR no zip in post_file"); return; }
        string saved;
        lock (Received)
        {
            saved = Path.Combine(Folder, "report" + (Received.Count + 1) + ".zip");
            File.WriteAllBytes(saved, file);
            LastFields.Clear();
            foreach (var kv in fields) LastFields[kv.Key] = kv.Value;
            Received.Add(saved);
        }
        Console.WriteLine("ReportServer: report received (" + file.Length + " bytes) -> " + saved);
        Reply(context, 200, "true|Report received: " + Path.GetFileName(saved));
    }

    static IEnumerable<byte[]> Split(byte[] data, byte[] boundary)
    {
        int at = IndexOf(data, boundary, 0);
        while (at >= 0)
        {
            int start = at + boundary.Length + 2;
            int next = IndexOf(data, boundary, start);
            if (next < 0) yield break;
            var part = new byte[next - start];
            Array.Copy(data, start, part, 0, part.Length);
            yield return part;
            at = next;
        }
    }

    static int IndexOf(byte[] data, byte[] pattern, int from)
    {
        for (int i = from; i <= data.Length - pattern.Length; i++)
        {
            int j = 0;
            while (j < pattern.Length && data[i + j] == pattern[j]) j++;
            if (j == pattern.Length) return i;
        }
        return -1;
    }

    static string Between(string s, string a, string b)
    {
        int i = s.IndexOf(a, StringComparison.Ordinal);
        if (i < 0) return null;
        i += a.Length;
        int j = s.IndexOf(b, i, StringComparison.Ordinal);
        return j < 0 ? null : s.Substring(i, j - i);
    }

    static void Reply(HttpListenerContext context, int status, string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        context.Response.StatusCode = status;
        context.Response.ContentType = "text/plain; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.OutputStream.Close();
    }

    public void Dispose()
    {
        try { m_listener.Stop(); m_listener.Close(); } catch (ObjectDisposedException) { }
    }

    /// <summary>Runs the server alone: ReportServer PORT [FOLDER], until standard input ends.</summary>
    public static int Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
        string folder = args.Length > 1 ? args[1] : Path.Combine(Directory.GetCurrentDirectory(), "received-reports");
        using (ReportServer server = Start(port, folder))
        {
            Console.WriteLine("ReportServer on 127.0.0.1:" + server.Port + ", reports to " + folder);
            Console.WriteLine("SIMULATOR_HOSTS=\"" + server.HostsSetting + "\"");
            Thread.Sleep(Timeout.Infinite);
        }
        return 0;
    }
}
