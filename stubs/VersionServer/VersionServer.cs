/*
 * Stands in for the maker's version server (outside code, not in the source), which UpdateMenu asks
 * for the newest version of the simulator: a small HTTP server on 127.0.0.1, reached through the
 * setting SIMULATOR_HOSTS ("www.sim-vendor.example=127.0.0.1:PORT"). It answers the two requests of
 * UpdateMenu: a versioning file (".../versioning-file-android.json") gives the identifier of the
 * version file, {"@identifier": "..."}; "/dam/jcr:<identifier>" gives the version file it was
 * given, {"version-number": "x.y.z", "download-link": "..."}. Anything else is 404.
 * Run on its own: dotnet run --project stubs/VersionServer -- PORT VERSIONFILE
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public sealed class VersionServer : IDisposable
{
    public const string Identifier = "simulator-version-file";

    private readonly HttpListener m_listener = new HttpListener();
    private readonly string m_versionFile;

    public int Port { get; private set; }

    /// <summary>How many times the version file has been served.</summary>
    public int FilesServed { get; private set; }

    /// <summary>The path of the versioning file asked for last (it names the product, C6 or C3).</summary>
    public string VersioningPath { get; private set; }

    /// <summary>Serves the version file at versionFile on the port (0: a free port).</summary>
    public VersionServer(string versionFile, int port = 0)
    {
        m_versionFile = versionFile;
        Port = port > 0 ? port : FreePort();
        m_listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
        m_listener.Start();
        Task.Run(Serve);
    }

    public static int Main(string[] args)
    {
        if (args.Length < 2 || !File.Exists(args[1]))
        {
            Console.Error.WriteLine("usage: VersionServer PORT VERSIONFILE");
            return 2;
        }
        using (new VersionServer(args[1], int.Parse(args[0])))
        {
            Console.WriteLine("version server on 127.0.0.1:" + args[0] + ", serving " + args[1]);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
        return 0;
    }

    private async Task Serve()
    {
        while (m_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await m_listener.GetContextAsync(); }
            catch (Exception) { return; }

            string path = context.Request.Url.AbsolutePath;
            string body = null;
            if (path.EndsWith("/versioning-file-android.json") || path.EndsWith("/versioning-file.json"))
            {
                body = "{\"@identifier\": \"" + Identifier + "\"}";
                VersioningPath = path;
            }
            else if (path == "/dam/jcr:" + Identifier)
            {
                body = File.ReadAllText(m_versionFile);
                FilesServed++;
            }

            context.Response.StatusCode = body == null ? 404 : 200;
            byte[] data = Encoding.UTF8.GetBytes(body ?? "not found");
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }

    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public void Dispose()
    {
        m_listener.Close();
    }
}
