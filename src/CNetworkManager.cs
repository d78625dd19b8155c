/*
 * Bridges the socket client and the Lua side. Socket events arrive through AddEvent and wait in a
 * locked queue. Update, called each frame, drains that queue, sending messages to the global Lua
 * function ProtocolManager.recieve and connection changes to CLuaManager. SendMessage adds a
 * length prefix to outgoing messages before passing them to the SocketClient. Init must run before
 * any call that uses the socket client.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LuaInterface;
using UnityEngine;
public class CNetworkManager
{
    private const string protocolManager = "ProtocolManager";
    private const string protocolRecieve = "recieve";

    /// <summary>
    /// Event ids carried with each queued buffer; for connection events the id itself is passed to
    /// Lua as the state value.
    /// </summary>
    public const int EventMessage = 0;
    public const int EventConnected = 101;
    public const int EventConnectException = 102;
    public const int EventDisconnected = 103;
    public const int EventReconnected = 104;
    public const int EventUserDisconnected = 105;

    private static CNetworkManager _instance = null;

    public static CNetworkManager Inst
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CNetworkManager();
            }
            return _instance;
        }
    }

    private SocketClient socketClient;

    private Queue<KeyValuePair<int, ByteBuffer>> events = new Queue<KeyValuePair<int, ByteBuffer>>();

    private static readonly object lockObject = new object();

    /// <summary>
    /// 初始化网络连接
    /// </summary>
    public void Init()
    {
        socketClient = new SocketClient();
        socketClient.OnRegister();
    }

    /// <summary>
    /// 是否连接服务器
    /// </summary>
    /// <returns></returns>
    public bool IsConnected()
    {
       return socketClient.IsConnected();
       
    }

    public void AddEvent(int eventId, ByteBuffer byteBuffer)
    {
        // The queue is shared with Update, which dequeues under the same lock.
        lock (lockObject)
        {   
			events.Enqueue(new KeyValuePair<int, ByteBuffer>(eventId, byteBuffer));
        }
    }

    /// <summary>
    /// Update
    /// </summary>
    public void Update()
    {
        if (events.Count > 0)
        {
            // Drains every queued event within one frame, in arrival order; ids that are not
            // listed here are dequeued and dropped.
            while (events.Count > 0)
            {
                KeyValuePair<int, ByteBuffer> _event;
                lock (lockObject)
                {
                    _event = events.Dequeue();
                }
                if (_event.Key == EventMessage)
                {
                    CallMessageReceive(protocolManager, protocolRecieve, _event.Value);
                }
                else if (_event.Key == EventConnected)
                    CLuaManager.Inst.OnConnectServer(_event.Key);
                else if (_event.Key == EventDisconnected)
                    CLuaManager.Inst.OnDisconnectServer(_event.Key);
                else if (_event.Key == EventUserDisconnected)
                {
                    // The socket is closed before Lua is told about the user disconnect.
                    socketClient.Close();
                    CLuaManager.Inst.OnUserDisconnectServer(_event.Key);
                }
                else if (_event.Key == EventConnectException)
                {
                    // Skips the payload's first byte and decodes the rest as UTF-8 to form the
                    // reason string.
                    byte[] data = _event.Value.ToBytes();
                    byte[] data2 = new byte[data.Length - 1];

                    for (int i = 0; i < data2.Length; i++)
                    {
                        data2[i] = data[i + 1];
                    }
                    string reason = System.Text.Encoding.UTF8.GetString(data2);
                    CLuaManager.Inst.OnConnectException(reason);
                }
                else if (_event.Key == EventReconnected)
                {
                    Debug.Log("reconnect success");
                    CLuaManager.Inst.OnReconnectServer(_event.Key);
                }
            }
        }
    }

    void CallMessageReceive(string module, string funcName, ByteBuffer buffer)
    {
		LuaState lua = CLuaManager.Inst.GetLuaState;
		// Resolves the function by its dotted global name on every message; if Lua has no such
		// function, the message is dropped.
		LuaFunction luafunc =lua.GetFunction(module+"."+funcName);
        if (luafunc != null)
        {
            luafunc.Call(buffer);
        }
    }

    /// <summary>
    /// 发送连接请求
    /// </summary>
    public void SendConect(string domainName, int port)
    {
        socketClient.SendConnect(domainName, port);
    }

    public void SendReconnect()
    {
        socketClient.ReConnectServer();
    }

    /// <summary>
    /// 发送SOCKET消息
    /// </summary>
    public void SendMessage(ByteBuffer buffer)
    {

        // Frames the message as a ReadLength-style prefix holding the body's byte count, followed
        // by the body; for example a 50-byte body gets the single byte 0xB2 (50 + 128), 51 bytes
        // in all.
        ByteBuffer newBuffer = new ByteBuffer();
		newBuffer.WriteLength(Convert.ToInt32(buffer.GetStreamLen()));
        newBuffer.WriteBytesWithoutLen(buffer.ToBytes());
        socketClient.SendMessage(newBuffer);
    }

    public void CloseConnect()
    {

        socketClient.Close();
    }
}
