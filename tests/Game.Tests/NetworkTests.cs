/*
 * Drives the game's networking from Lua against loopback peers. StartMain boots the Main scene and
 * swaps the Lua connection handlers and the message receiver for recorders that append
 * 'name:value' words to the global evs. Connect opens a connection from Lua, and Expect pumps
 * frames until evs matches and then a few more, so a late or repeated event still fails.
 * Server-backed tests cover sending, reconnecting and closing, while a raw TcpListener peer feeds
 * hand-built frames in chosen pieces to test how reads are split. The last two tests check
 * ByteBuffer's big-endian encodings and its variable-length prefix directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using LuaInterface;
using UnityEngine;
using Xunit;

public class NetworkTests
{
    // Scene Main as the program loads it: CMain starts Lua and ticks CNetworkManager each frame.
    internal static LuaState StartMain()
    {
        // Fresh resets the engine and gives a new empty persistent folder before the Lua scripts
        // are copied into it.
        TestEnv.Fresh();
        TestEnv.CopyDir(Path.Combine(TestEnv.Src, "StreamingAssets", "lua"), CGameUtil.DataPath + "lua");
        Host.LoadScene("Main");
        // One frame lets CMain start Lua, so the Lua state exists when it is read on the next
        // line.
        Host.RunFrame();
        LuaState lua = CLuaManager.Inst.GetLuaState;
        // Each handler named in the table is replaced by one that records its event name and
        // argument. The receiver reads one string from each incoming buffer, so every message in
        // these tests is expected to begin with a WriteString value.
        lua.DoString(@"ev = {} evs = ''
function rec(s) ev[#ev + 1] = s evs = table.concat(ev, ' ') end
for k, n in pairs({onConnectServer = 'connect', onDisconnectServer = 'disconnect', onUserDisconnectServer = 'user',
    OnReconnectServer = 'reconnect', OnConnectException = 'exception'}) do
  luaMain[k] = function(self, v) rec(n .. ':' .. tostring(v)) end
end
function ProtocolManager.recieve(b) rec('msg:' .. b:ReadString()) end");
        return lua;
    }

    internal static void Connect(LuaState lua, int port)
    {
        lua.DoString("networkMgr:Init() networkMgr:SendConect('127.0.0.1', " + port + ")");
    }

    static string Evs(LuaState lua) { return (string)lua["evs"]; }

    static void Expect(LuaState lua, string want)
    {
        // Waits up to RunUntil's limit of 5 for the record to match, then runs three more frames
        // so that an extra or repeated event after the match makes the final assertion fail.
        Host.RunUntil(() => Evs(lua) == want, 5);
        Host.RunFrames(3);
        Assert.Equal(want, Evs(lua));
    }

    [Fact]
    public void LuaConnectsSendsAndEachEchoReachesRecieveOnce()
    {
        LuaState lua = StartMain();
        var server = new GameServer(0);
        server.Start();
        try
        {
            // The connect handler sends a short message and a 300-character one, and the expected
            // record has each coming back once, in send order, after connect:101.
            lua.DoString(@"function luaMain:onConnectServer(s) rec('connect:' .. s)
  for _, t in ipairs({'hello', string.rep('x', 300)}) do local b = ByteBuffer.New() b:WriteString(t) networkMgr:SendMessage(b) end
end");
            Connect(lua, server.Port);
            Expect(lua, "connect:101 msg:hello msg:" + new string('x', 300));
            // Two frames counted by the server show the two sends arrived as two separate
            // messages.
            Assert.Equal(2, server.FramesReceived);
        }
        finally { CNetworkManager.Inst.CloseConnect(); server.Stop(); }
    }

    /// <summary>
    /// Builds one frame as the client is expected to parse it: a length prefix of form bytes
    /// holding the body size (2-byte string length plus text) plus the form's marker, then that
    /// body. For "a" with form 1, n = 1 + 2 + 0x80 = 0x83, which gives 83 00 01 61, four bytes. The
    /// markers match the WriteLength encodings tested below, and callers pick a form big enough for
    /// the body.
    /// </summary>
    static byte[] Frame(int form, string text)
    {
        byte[] t = Encoding.UTF8.GetBytes(text);
        long n = t.Length + 2 + (form == 1 ? 0x80 : form == 2 ? 0x4000 : 0x20000000);
        var f = new List<byte>();
        // Writes n high byte first, keeping only its lowest form bytes.
        for (int i = form - 1; i >= 0; i--) f.Add((byte)(n >> (8 * i)));
        f.Add((byte)(t.Length >> 8));
        f.Add((byte)t.Length);
        f.AddRange(t);
        return f.ToArray();
    }

    [Fact]
    public void FramesAreSplitOutOfTheReads()
    {
        LuaState lua = StartMain();
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            Connect(lua, ((IPEndPoint)listener.LocalEndpoint).Port);
            using TcpClient peer = listener.AcceptTcpClient();
            // NoDelay keeps small writes from being held back to be combined with later ones.
            peer.NoDelay = true;
            Expect(lua, "connect:101");
            string b = new string('b', 300);
            byte[] a1 = Frame(1, "a"), b2 = Frame(2, b), c4 = Frame(4, "c"), d1 = Frame(1, "dd");
            byte[] all = a1.Concat(b2).Concat(c4).Concat(d1).ToArray();
            // Reads: two whole frames and part of a 4-byte head; the rest of it and part of a body; the rest.
            // Each is sent once the frames of the one before have reached Lua.
            int c = a1.Length + b2.Length, d = c + c4.Length;
            // With a1 = 4, b2 = 304 and c4 = 7 bytes, c = 308 and d = 315, so the cuts are 0, 310,
            // 318 and 320. The second read carries the last two head bytes of c4, its body, and
            // the head and string length of d1 but not its text.
            int[] cuts = { 0, c + 2, d + 3, all.Length };
            string[] msgs = { " msg:a msg:" + b, " msg:c", " msg:dd" };
            string seen = "connect:101";
            for (int i = 0; i < msgs.Length; i++)
            {
                peer.GetStream().Write(all, cuts[i], cuts[i + 1] - cuts[i]);
                // Waiting for Lua to record each piece's frames before writing the next keeps the
                // pieces apart. seen accumulates, so the whole record is compared each time.
                Expect(lua, seen += msgs[i]);
            }
        }
        finally { CNetworkManager.Inst.CloseConnect(); listener.Stop(); }
    }

    [Fact]
    public void RefusedReconnectDroppedAndRefusedReconnect()
    {
        LuaState lua = StartMain();
        var probe = new GameServer(0);
        probe.Start();
        // Starting and stopping a server on port 0 gives a port with no listener, so the first
        // connect is refused and reported as disconnect:103.
        int port = probe.Port;
        probe.Stop();
        Connect(lua, port);
        Expect(lua, "disconnect:103");
        // The real server now listens on that same port, so SendReconnect with no arguments
        // reaches it using the address from the first Connect.
        var server = new GameServer(port);
        server.Start();
        try
        {
            lua.DoString("networkMgr:SendReconnect()");
            Expect(lua, "disconnect:103 reconnect:104");
            Assert.Contains("reconnect success", TestEnv.Logs);
            lua.DoString("local b = ByteBuffer.New() b:WriteString('again') networkMgr:SendMessage(b)");
            Expect(lua, "disconnect:103 reconnect:104 msg:again");
            // Stopping the server while connected is reported through the exception handler with
            // 10101, not through the disconnect handler used for the refused first connect.
            server.Stop();
            Expect(lua, "disconnect:103 reconnect:104 msg:again exception:10101");
            lua.DoString("networkMgr:SendReconnect()");
            // A reconnect with nothing listening reports the socket error code of a refused
            // connection.
            Expect(lua, "disconnect:103 reconnect:104 msg:again exception:10101 exception:" + (int)SocketError.ConnectionRefused);
        }
        finally { CNetworkManager.Inst.CloseConnect(); server.Stop(); }
    }

    [Fact]
    public void UserDisconnectClosesTheSocketBeforeLuaIsTold()
    {
        LuaState lua = StartMain();
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            // The handler's send must find the socket already closed.
            lua.DoString(@"function luaMain:onUserDisconnectServer(s) rec('user:' .. s)
  local b = ByteBuffer.New() b:WriteString('late') networkMgr:SendMessage(b)
end");
            Connect(lua, ((IPEndPoint)listener.LocalEndpoint).Port);
            using TcpClient peer = listener.AcceptTcpClient();
            Expect(lua, "connect:101");
            // Event 105 is dispatched to onUserDisconnectServer, whose replacement records it and
            // then tries to send.
            lua.DoString("networkMgr:AddEvent(105, ByteBuffer.New())");
            // The exception word after user:105 comes from the handler's send, which fails because
            // the socket was already closed when the handler ran.
            Expect(lua, "connect:101 user:105 exception:client.Connected is false");
            lua.DoString("connected = networkMgr:IsConnected()");
            Assert.Equal(false, lua["connected"]);
            peer.ReceiveTimeout = 2000;
            // A zero-byte read means the peer saw the connection closed; the two-second timeout
            // makes a still-open socket throw instead of hanging.
            Assert.Equal(0, peer.GetStream().Read(new byte[16], 0, 16));
        }
        finally { CNetworkManager.Inst.CloseConnect(); listener.Stop(); }
    }

    [Fact]
    public void ByteBufferWritesEachTypeBigEndianAndReadsItBack()
    {
        var w = new ByteBuffer();
        w.WriteInt(0x01020304);
        w.WriteByte(200);
        w.WriteShort(-2);
        w.WriteLong(-5000000000L);
        w.WriteFloat(1.5f);
        w.WriteDouble(-0.125);
        w.WriteBoolean(true);
        w.WriteString("héllo");
        w.WriteBytes(new byte[] { 9, 8 });
        w.WriteInt(-7);
        byte[] bytes = w.ToBytes();
        // Every value is written high byte first: 0x01020304 as 01020304, -2 as FFFE, 1.5f as its
        // IEEE bits 3FC00000. A string is a two-byte byte count and then UTF-8 (héllo is 6 bytes,
        // é taking two), and a byte array is a four-byte count and then the bytes.
        Assert.Equal("01020304" + "C8" + "FFFE" + "FFFFFFFED5FA0E00" + "3FC00000" + "BFC0000000000000" + "01"
            + "000668C3A96C6C6F" + "000000020908" + "FFFFFFF9", Convert.ToHexString(bytes));
        var r = new ByteBuffer(bytes);
        Assert.Equal(0x01020304, r.ReadInt());
        Assert.Equal(200, r.ReadByte());
        Assert.Equal(-2, r.ReadShort());
        Assert.Equal(-5000000000L, r.ReadLong());
        Assert.Equal(1.5f, r.ReadFloat());
        Assert.Equal(-0.125, r.ReadDouble());
        Assert.True(r.ReadBoolean());
        Assert.Equal("héllo", r.ReadString());
        Assert.Equal(new byte[] { 9, 8 }, r.ReadBytes());
        Assert.Equal(-7, r.ReadInt());
        // On a little-endian host BitConverter gives a float's bytes low byte first, so reading
        // 3FC00000 shows that GetBigEndian returns 1.5f with its bytes reversed.
        Assert.Equal("3FC00000", Convert.ToHexString(BitConverter.GetBytes(Converter.GetBigEndian(1.5f))));
        // 40000 bytes is above 32767 but below 65536, so the round trip holds only if the two-byte
        // string length is read as unsigned.
        string big = new string('s', 40000);
        var bw = new ByteBuffer();
        bw.WriteString(big);
        Assert.Equal(big, new ByteBuffer(bw.ToBytes()).ReadString());
    }

    [Fact]
    public void ByteBufferLengthFormsAndUtf()
    {
        int[] lens = { 0, 0x7F, 0x80, 0x3FFF, 0x4000, 0x1FFFFFFF };
        var w = new ByteBuffer();
        // WriteLength picks the smallest form and returns its size. Below 0x80 it writes one byte
        // with 0x80 added, below 0x4000 two bytes with 0x4000 added, and below 0x20000000 four
        // bytes with 0x20000000 added, so 0x80 becomes 40 80.
        Assert.Equal(new[] { 1, 1, 2, 2, 4, 4 }, lens.Select(w.WriteLength).ToArray());
        byte[] bytes = w.ToBytes();
        Assert.Equal("80" + "FF" + "4080" + "7FFF" + "20004000" + "3FFFFFFF", Convert.ToHexString(bytes));
        var r = new ByteBuffer(bytes);
        Assert.Equal(lens, lens.Select(_ => r.ReadLength()).ToArray());
        // Negative lengths and lengths of 0x20000000 and above have no form and throw.
        Assert.Throws<Exception>(() => w.WriteLength(-1));
        Assert.Throws<Exception>(() => w.WriteLength(0x20000000));
        // A first byte of 0x1F has none of the three marker bits (0x80, 0x40, 0x20), so it starts
        // no valid prefix.
        Assert.Throws<Exception>(() => new ByteBuffer(new byte[] { 0x1F }).ReadLength());

        string[] texts = { null, "", "héllo", new string('y', 200), new string('z', 0x4000) };
        var u = new ByteBuffer();
        foreach (string t in texts) u.WriteUTF(t);
        bytes = u.ToBytes();
        // WriteUTF stores byte count plus one through WriteLength, so 0 means null. Null is 80 and
        // empty is 81; héllo is 87 plus 6 bytes; 200 y's need 201, written as 40 C9, plus 200
        // bytes; 0x4000 z's need 0x4001, which takes the four-byte form.
        Assert.Equal(1 + 1 + 7 + 202 + 4 + 0x4000, bytes.Length);
        Assert.Equal("808187", Convert.ToHexString(bytes, 0, 3));
        Assert.Equal("40C9", Convert.ToHexString(bytes, 9, 2));
        Assert.Equal("20004001", Convert.ToHexString(bytes, 211, 4));
        var ur = new ByteBuffer(bytes);
        // The plus-one count lets reading return null and the empty string as different values.
        Assert.Equal(texts, texts.Select(_ => ur.ReadUTF()).ToArray());
    }
}
