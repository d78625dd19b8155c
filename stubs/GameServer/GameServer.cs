// Stand-in for the game server: accepts TCP connections on 127.0.0.1, reads frames with the
// length prefix that ByteBuffer.WriteLength writes, and sends each body back in a frame of its own.
// Prefix (big-endian): len < 0x80: 1 byte 0x80+len; len < 0x4000: 2 bytes 0x4000+len;
// len < 0x20000000: 4 bytes 0x20000000+len.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class GameServer
{
    TcpListener listener;
    readonly List<TcpClient> clients = new List<TcpClient>();
    readonly int requestedPort;

    /// <summary>The port listened on (the actual one once started, also when 0 was asked).</summary>
    public int Port;
    /// <summary>Number of frames received so far, over all connections.</summary>
    public int FramesReceived;

    public GameServer(int port = 9802) { requestedPort = port; Port = port; }

    public void Start()
    {
        listener = new TcpListener(IPAddress.Loopback, requestedPort);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(AcceptLoop) { IsBackground = true, Name = "GameServer" }.Start();
    }

    public void Stop()
    {
        var l = listener; listener = null;
        try { l?.Stop(); } catch (Exception) { }
        lock (clients) { foreach (var c in clients) c.Close(); clients.Clear(); }
    }

    void AcceptLoop()
    {
        var l = listener;
        while (true)
        {
            TcpClient c;
            try { c = l.AcceptTcpClient(); } catch (Exception) { return; }
            c.NoDelay = true;
            lock (clients) clients.Add(c);
            new Thread(() => Serve(c)) { IsBackground = true }.Start();
        }
    }

    void Serve(TcpClient c)
    {
        try
        {
            var s = c.GetStream();
            while (true)
            {
                byte[] body = ReadFrame(s);
                if (body == null) break;
                Interlocked.Increment(ref FramesReceived);
                byte[] frame = Frame(body);
                s.Write(frame, 0, frame.Length);
            }
        }
        catch (Exception) { }
        finally { lock (clients) clients.Remove(c); c.Close(); }
    }

    /// <summary>Reads one frame's body; null at end of stream.</summary>
    public static byte[] ReadFrame(Stream s)
    {
        int first = s.ReadByte();
        if (first < 0) return null;
        int len;
        if (first >= 0x80) len = first - 0x80;
        else if (first >= 0x40) len = ((first << 8) | ReadExactly(s, 1)[0]) - 0x4000;
        else if (first >= 0x20)
        {
            byte[] r = ReadExactly(s, 3);
            len = ((first << 24) | (r[0] << 16) | (r[1] << 8) | r[2]) - 0x20000000;
        }
        else throw new InvalidDataException("invalid length prefix byte " + first);
        return ReadExactly(s, len);
    }

    /// <summary>The body with its length prefix, in the shortest form WriteLength would choose.</summary>
    public static byte[] Frame(byte[] body)
    {
        int n = body.Length;
        byte[] head;
        if (n < 0x80) head = new[] { (byte)(0x80 + n) };
        else if (n < 0x4000) { int v = n + 0x4000; head = new[] { (byte)(v >> 8), (byte)v }; }
        else if (n < 0x20000000) { int v = n + 0x20000000; head = new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
        else throw new ArgumentException("body too long: " + n);
        byte[] f = new byte[head.Length + n];
        head.CopyTo(f, 0);
        body.CopyTo(f, head.Length);
        return f;
    }

    static byte[] ReadExactly(Stream s, int n)
    {
        byte[] b = new byte[n];
        s.ReadExactly(b, 0, n);
        return b;
    }
}

public static class Program
{
    public static int Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 9802;
        var server = new GameServer(port);
        server.Start();
        Console.WriteLine("game server listening on 127.0.0.1:" + server.Port);
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }
}
