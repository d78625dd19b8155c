/*
 * Keeps one TCP connection to a server, using asynchronous socket calls and reporting connection
 * changes and received messages to CNetworkManager.Inst as events. SendConnect resolves the host
 * and starts BeginConnect. On success the callback starts a BeginRead chain, and each OnRead hands
 * the received bytes to OnReceive and then issues the next read. OnReceive gathers bytes in
 * memStream, cuts out each complete length-prefixed frame and posts its body as a message event,
 * keeping any partial frame for later. OnRegister must run before data arrives, since it creates
 * memStream and reader, and failures go through OnDisconnected, which closes the client.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class SocketClient
{
    private TcpClient client = null;
    private NetworkStream outStream = null;
    /// <summary>
    /// Gathers received bytes across reads; after each dispatched frame it holds only the unparsed
    /// bytes, starting at position 0.
    /// </summary>
    private MemoryStream memStream;
    private BinaryReader reader;

    private const int MAX_READ = 8192;
    /// <summary>
    /// The one receive buffer used by every BeginRead; it is reused once OnReceive has copied its
    /// contents into memStream.
    /// </summary>
    private byte[] byteBuffer = new byte[MAX_READ];
    public static bool loggedIn = false;
    /// <summary>
    /// Saved on each connect attempt so ReConnectServer can dial the same endpoint again.
    /// </summary>
    public string lastConnectedHost = string.Empty;
    public int lastConnectedPort = 0;


    /// <summary>
    /// 注册代理
    /// </summary>
    public void OnRegister()
    {
        this.memStream = new MemoryStream();
        this.reader = new BinaryReader(memStream);
    }

    /// <summary>
    /// 移除代理
    /// </summary>
    public void OnRemove()
    {
        // Closes the reader and memStream too, so OnRegister has to run again before this object
        // receives data.
        this.Close(); reader.Close(); memStream.Close();
    }
    /// <summary>
    /// 是否连接
    /// </summary>
    public bool IsConnected()
    {
        return client != null && client.Connected;
    }

    /// <summary>
    /// 连接服务器
    /// </summary>
    void ConnectServer(string host, int port)
    {
        // Any earlier connection is closed first, so only one client exists at a time.
        Close();
        client = null;
        try
        {
            IPAddress[] address = Dns.GetHostAddresses(host);
            if (address.Length == 0)
            {
                Debug.LogError("host invalid");
                return;
            }

            // The first resolved address decides between an IPv6 and an IPv4 socket, while
            // BeginConnect is still given the host name. The timeouts are in milliseconds, and
            // NoDelay turns off Nagle batching so small messages go out at once.
            if (address[0].AddressFamily == AddressFamily.InterNetworkV6)
                client = new TcpClient(AddressFamily.InterNetworkV6);
            else
                client = new TcpClient(AddressFamily.InterNetwork);

            client.SendTimeout = 1000;
            client.ReceiveTimeout = 1000;
            client.NoDelay = true;
            this.lastConnectedHost = host;
            this.lastConnectedPort = port;
            client.BeginConnect(host, port, new AsyncCallback(OnConnect), null);
        }
        catch (Exception e)
        {
            // Failures in DNS lookup or socket setup are reported as a Disconnect event.
            Close(); OnDisconnected(DisType.Disconnect, e.Message);
        }
    }

    /// <summary>
    /// 连接上服务器
    /// </summary>
    void OnConnect(IAsyncResult asr)
    {
        try
        {
            client.EndConnect(asr);
            if (client.Connected)
            {
                // The Connected event carries an empty ByteBuffer; outStream is then set for
                // WriteMessage, and the read chain starts.
                CNetworkManager.Inst.AddEvent(CNetworkManager.EventConnected, new ByteBuffer());
                outStream = client.GetStream();
                client.GetStream().BeginRead(byteBuffer, 0, MAX_READ, new AsyncCallback(OnRead), null);
            }
            else
            {

            }
        }
        catch (SocketException ex)
        {
            // Every SocketException ends as a Disconnect event whose text is the numeric
            // SocketError code.
            SocketError er = ex.SocketErrorCode;
            if (er != SocketError.ConnectionRefused)
            {

            }
            else
            {
                OnDisconnected(DisType.Disconnect, ((int)ex.SocketErrorCode).ToString());
                return;
            }
            OnDisconnected(DisType.Disconnect, ((int)ex.SocketErrorCode).ToString());
        }
        catch (Exception ex)
        {
            OnDisconnected(DisType.Exception, ex.Message);
        }
    }
    /// <summary>
    /// 写数据
    /// </summary>
    void WriteMessage(byte[] message)
    {
        // BinaryWriter.Write(byte[]) writes the raw bytes with no length prefix, so the payload
        // equals message. Any frame header must therefore already be in the bytes.
        using (MemoryStream ms = new MemoryStream())
        {
            ms.Position = 0;
            BinaryWriter writer = new BinaryWriter(ms);
            writer.Write(message);
            writer.Flush();
            if (client != null && client.Connected)
            {

                byte[] payload = ms.ToArray();

                // The write is asynchronous, and a write failure is only logged in OnWrite; it
                // does not raise a disconnect event.
                outStream.BeginWrite(payload, 0, payload.Length, new AsyncCallback(OnWrite), null);

            }
            else
            {
                Debug.LogError("client.connected----->>false");
                OnDisconnected(DisType.Exception, "client.Connected is false");
            }
        }
    }

    /// <summary>
    /// 读取消息
    /// </summary>
    void OnRead(IAsyncResult asr)
    {
        // Read once: Close on another thread may null the field during this callback.
        TcpClient client = this.client;
        int bytesRead = 0;
        if (client == null)
        {

            return;
        }
        if (!client.Connected)
        { return; }


        try
        {
            lock (client)
            {
                bytesRead = client.GetStream().EndRead(asr);
                // EndRead returning zero means the remote side closed the stream, which is
                // reported as an Exception event.
                if (bytesRead < 1)
                {
                    OnDisconnected(DisType.Exception, 10101.ToString());    //包尺寸有问题，断线处理
                    return;
                }
                // Parsing and dispatch run inside lock(client), so a Close on another thread waits
                // until this read's frames are posted.
                OnReceive(byteBuffer, bytesRead);   //分析数据包内容，抛给逻辑层

                System.Array.Clear(byteBuffer, 0, byteBuffer.Length);   //清空数组
                client.GetStream().BeginRead(byteBuffer, 0, MAX_READ, new AsyncCallback(OnRead), null);
            }


        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);

            OnDisconnected(DisType.Exception, ex.Message);
        }
    }

    /// <summary>
    /// 丢失链接
    /// </summary>
    void OnDisconnected(DisType dis, string msg)
    {
        Close();   //关掉客户端链接
        // DisType.Exception maps to EventConnectException and any other value to
        // EventDisconnected; the text goes into the event's ByteBuffer through WriteUTF.
        int eventId = dis == DisType.Exception ? CNetworkManager.EventConnectException : CNetworkManager.EventDisconnected;
        ByteBuffer buffer = new ByteBuffer();
        buffer.WriteUTF(msg);
        CNetworkManager.Inst.AddEvent(eventId, buffer);
    }

    /// <summary>
    /// 重新连接服务器
    /// </summary>
    public void ReConnectServer()
    {
        // Repeats the ConnectServer setup with the saved host and port. Failures here are reported
        // as Exception rather than Disconnect, and success posts EventReconnected from
        // OnReconnect.
        Close();
        client = null;
        string strHost = this.lastConnectedHost;
        int port = this.lastConnectedPort;

        try
        {
            IPAddress[] address = Dns.GetHostAddresses(strHost);
            if (address.Length == 0)
            {
                Debug.LogError("host invalid");
                return;
            }
            if (address[0].AddressFamily == AddressFamily.InterNetworkV6)
                client = new TcpClient(AddressFamily.InterNetworkV6);
            else
                client = new TcpClient(AddressFamily.InterNetwork);

            client.SendTimeout = 1000;
            client.ReceiveTimeout = 1000;
            client.NoDelay = true;

            this.lastConnectedHost = strHost;
            this.lastConnectedPort = port;

            client.BeginConnect(strHost, port, new AsyncCallback(OnReconnect), null);
        }
        catch (Exception e)
        {
            Close(); OnDisconnected(DisType.Exception, e.Message);
        }

    }

    void OnReconnect(IAsyncResult asr)
    {
        try
        {
            client.EndConnect(asr);
            if (client.Connected)
            {
                CNetworkManager.Inst.AddEvent(CNetworkManager.EventReconnected, new ByteBuffer());
                outStream = client.GetStream();
                client.GetStream().BeginRead(byteBuffer, 0, MAX_READ, new AsyncCallback(OnRead), null);
            }
            else
            {

            }
        }
        catch (SocketException ex)
        {
            // A socket error during reconnect is reported as an Exception event carrying the
            // numeric error code.
            OnDisconnected(DisType.Exception, ((int)ex.SocketErrorCode).ToString());
        }
        catch (Exception ex)
        {
            OnDisconnected(DisType.Exception, ex.Message);
        }
    }
    /// <summary>
    /// 打印字节
    /// </summary>
    void PrintBytes()
    {
        // Dumps all 8192 buffer bytes as two-digit hex, not only the bytes of the last read.
        string returnStr = string.Empty;
        for (int i = 0; i < byteBuffer.Length; i++)
        {
            returnStr += byteBuffer[i].ToString("X2");
        }
        Debug.LogError(returnStr);
    }
    /// <summary>
    /// 向链接写入数据流
    /// </summary>
    void OnWrite(IAsyncResult r)
    {
        try
        {
            outStream.EndWrite(r);
        }
        catch (Exception ex)
        {
            Debug.LogError("OnWrite--->>>" + ex.Message);
        }
    }

    /// <summary>
    /// 接收到消息
    /// </summary>
    void OnReceive(byte[] bytes, int length)
    {
        // Appending at the end and then rewinding lets a frame split across reads be completed.
        // With 0x83 'a' 'b' 'c' 0x40 0x05 'x', the header is 1 byte and the body 3, so "abc" is
        // posted. The leftover 0x40 0x05 'x' then gives header 2 and body 5, and 3 < 7 stops the
        // loop and keeps those bytes.
        memStream.Seek(0, SeekOrigin.End);
        memStream.Write(bytes, 0, length);
        //Reset to beginning
        memStream.Seek(0, SeekOrigin.Begin);
        int headLength = 0;
        int bodyLength = 0;
        if (this.RemainingBytes() > 0)
        {
            headLength = GetHeadLength(reader);
            if (this.RemainingBytes() >= headLength)
            {
                bodyLength = GetBodyLength(reader);
                // headLength plus bodyLength is the size of the whole frame, so the loop runs only
                // while one full frame is buffered.
                while (RemainingBytes() >= (headLength + bodyLength))
                {
                    var txtLen = ReadLength(reader);
                    MemoryStream _memStream = new MemoryStream();
                    BinaryWriter writer = new BinaryWriter(_memStream);
                    writer.Write(reader.ReadBytes(txtLen));
                    _memStream.Seek(0, SeekOrigin.Begin);
                    OnReceivedMessage(_memStream);

                    //Create a new stream with any leftover bytes
                    byte[] leftover = reader.ReadBytes((int)this.RemainingBytes());
                    memStream.SetLength(0);     //Clear
                    memStream.Write(leftover, 0, leftover.Length);
                    memStream.Position = 0;
                    if (RemainingBytes() > 0)
                    {
                        headLength = GetHeadLength(reader);
                        if (this.RemainingBytes() >= headLength)
                        {
                            bodyLength = GetBodyLength(reader);
                        }
                        else { break; }
                    }
                    else { break; }
                }
            }
            else { return; }
        }
        else { return; }
    }
    private long RemainingBytes()
    {
        return memStream.Length - memStream.Position;
    }

    /// <summary>
    /// 处理接收到的消息
    /// </summary>
    void OnReceivedMessage(MemoryStream ms)
    {
        BinaryReader r = new BinaryReader(ms);
        // Reads from the current position, 0 after the Seek, to the end, which is the whole frame
        // body, and posts it as EventMessage.
        byte[] message = r.ReadBytes((int)(ms.Length - ms.Position));
        ByteBuffer buffer = new ByteBuffer(message);
        CNetworkManager.Inst.AddEvent(CNetworkManager.EventMessage, buffer);
    }

    /// <summary>
    /// 会话发送
    /// </summary>
    void SessionSend(byte[] bytes)
    {
        WriteMessage(bytes);
    }

    /// <summary>
    /// 关闭链接
    /// </summary>
    public void Close()
    {
        // The outer null check avoids locking on null. The inner check runs again after the lock,
        // since another thread may have closed the client in between.
        if (client != null)
        {
            lock (client)
            {
                if (client != null)
                {
                    // A client still connecting is closed too, so its socket is not leaked.
                    client.Close();
                    client = null;
                }
            }

        }
    }
    #region  供外部调用

    /// <summary>
    /// 发送连接请求
    /// </summary>
    public void SendConnect(string domainName, int port)
    {
        ConnectServer(domainName, port);
    }

    /// <summary>
    /// 发送消息
    /// </summary>
    public void SendMessage(ByteBuffer buffer)
    {
        // The ByteBuffer is closed after its bytes are taken, so callers cannot reuse it after
        // sending.
        SessionSend(buffer.ToBytes());
        buffer.Close();
    }

    #endregion

    /// <summary>
    /// Reads only the first byte and restores the position, so the header size is peeked without
    /// consuming it. A byte of 0x80 or above gives 1, 0x40 to 0x7F gives 2, and 0x20 to 0x3F gives
    /// 4. It throws when nothing remains or the byte is below 0x20.
    /// </summary>
    public int GetHeadLength(BinaryReader br)
    {
        var curBytes = br.BaseStream.Length - br.BaseStream.Position;
        if (curBytes > 0)
        {
            int first = br.ReadByte() & 0xFF;    //读一个 Byte
            br.BaseStream.Position--;                   //位置归零
            if (first >= 0x80)
                return 1;
            else if (first >= 0x40)
                return 2;
            else if (first >= 0x20)
                return 4;
        }
        throw new Exception(this.ToString() + " readLength, invalid number:" + curBytes);

    }

    /// <summary>
    /// Peeks the length field and restores the position each time, removing the marker bits. 0x85
    /// gives 5, and 0x40 0x05 read big-endian is 0x4005, which also gives 5. One-byte headers cover
    /// 0 to 127, two-byte headers 0 to 16383, and four-byte headers up to 0x1FFFFFFF. OnReceive
    /// calls this only after checking that the header bytes are present.
    /// </summary>
    public int GetBodyLength(BinaryReader br)
    {
        int first = br.ReadByte() & 0xFF;    //读一个 Byte
        br.BaseStream.Position--;                   //位置归零
        if (first >= 0x80)
        {
            return (first - 0x80);
        }
        else if (first >= 0x40)
        {
            UInt16 value1 = br.ReadUInt16();
            br.BaseStream.Position -= 2;
            UInt16 value2 = Converter.GetBigEndian(value1);
            return (value2 - 0x4000);
        }
        else if (first >= 0x20)
        {
            int value1 = br.ReadInt32();
            br.BaseStream.Position -= 4;
            int value2 = Converter.GetBigEndian(value1);
            return (value2 - 0x20000000);
        }
        throw new Exception(this.ToString() + " readLength, invalid number:" + first);

    }
    /// <summary>
    /// Decodes the header the same way as GetBodyLength but consumes it. The one-byte case keeps
    /// the byte read, while the longer cases rewind and read the whole big-endian field, so the
    /// position ends at the first body byte either way.
    /// </summary>
    public int ReadLength(BinaryReader br)
    {
        int first = br.ReadByte() & 0xFF;    //读一个 Byte
        if (first >= 0x80)
        {
            return (first - 0x80);
        }
        else
        {
            br.BaseStream.Position--;               //位置归零
            if (first >= 0x40)
            {
                return Converter.GetBigEndian(br.ReadUInt16()) - 0x4000;
            }
            else if (first >= 0x20)
            {
                return Converter.GetBigEndian(br.ReadInt32()) - 0x20000000;
            }
        }
        throw new Exception(this.ToString() + " readLength, invalid number:" + first);

    }

}
