// Stand-in for the game's update server, which MainScript's version check asks for
// /updates/current.txt. It listens on 127.0.0.1 (any free port) and answers HTTP GETs, plain or
// in proxy form, with the version it publishes; any other path gets 404. WWW.Proxy points here.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class UpdateServer : IDisposable
{
    private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
    private readonly string _version;
    private int _asked;

    public UpdateServer(string version)
    {
        _version = version;
        _listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public int Port
    {
        get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
    }

    /// <summary>
    /// How many times current.txt was asked for.
    /// </summary>
    public int Asked
    {
        get { return _asked; }
    }

    public string Address
    {
        get { return "http://127.0.0.1:" + Port; }
    }

    private void Serve()
    {
        try
        {
            while (true)
            {
                TcpClient client = _listener.AcceptTcpClient();
                new Thread(() => Answer(client)) { IsBackground = true }.Start();
            }
        }
        catch (Exception)
        {
            // Stopped.
        }
    }

    private void Answer(TcpClient client)
    {
        try
        {
            Reply(client);
        }
        catch (IOException)
        {
            // The client went away.
        }
    }

    private void Reply(TcpClient client)
    {
        using (client)
        using (var stream = client.GetStream())
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }

            string path = request.Length > 1 ? request[1] : "";
            if (path.StartsWith("http://"))
                path = new Uri(path).AbsolutePath;

            bool found = request[0] == "GET" && path == "/updates/current.txt";
            if (found)
                Interlocked.Increment(ref _asked);
            string body = found ? _version : "Not Found";
            string head = "HTTP/1.1 " + (found ? "200 OK" : "404 Not Found") + "\r\nContent-Type: text/plain\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
            byte[] bytes = Encoding.ASCII.GetBytes(head + body);
            stream.Write(bytes, 0, bytes.Length);
        }
    }

    public void Dispose()
    {
        _listener.Stop();
    }
}
