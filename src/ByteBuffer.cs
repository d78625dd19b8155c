/*
 * Serializes and parses binary messages in big-endian order over a MemoryStream. A buffer built
 * from a byte array has only a BinaryReader, and one built with no argument or with null has only
 * a BinaryWriter, so Read and Write calls must match how it was built. Fixed-size values are
 * byte-reversed around the little-endian writer and reader. Each Write method that adds a length
 * prefix has a Read counterpart that expects the same layout.
 */
using System;
using UnityEngine;
using System.IO;
using LuaInterface;
using System.Text;
using System.Net;


public class ByteBuffer
{

    MemoryStream stream = null;
    BinaryWriter writer = null;
    BinaryReader reader = null;

    public ByteBuffer()
    {
        stream = new MemoryStream();
        writer = new BinaryWriter(stream);
    }

    public ByteBuffer(byte[] data)
    {
        if (data != null)
        {
            stream = new MemoryStream(data);
            reader = new BinaryReader(stream);
        } else
        {
            stream = new MemoryStream();
            writer = new BinaryWriter(stream);
        }
    }

    public long GetStreamLen()
    {
        return stream.Length;
    }

    long Position
    {
        get { return stream.Position; }
        set { stream.Position = value; }
    }

    public void Close()
    {
        if (writer != null) writer.Close();
        if (reader != null) reader.Close();

        stream.Close();
        writer = null;
        reader = null;
        stream = null;
    }

    public void WriteByte(byte v)
    {
        writer.Write(v);
    }

    public void WriteInt(int v)
    {
        // GetBytes gives host order, and reversing it before the little-endian BinaryWriter writes
        // makes the stream big-endian on a little-endian host; for example 1 is written as 00 00
        // 00 01.
        byte[] bytes = System.BitConverter.GetBytes(v);
        Array.Reverse(bytes);
        writer.Write(System.BitConverter.ToInt32(bytes, 0));
    }

    public void WriteBoolean(bool v)
    {
        byte[] bytes = System.BitConverter.GetBytes(v);
        Array.Reverse(bytes);
        writer.Write(System.BitConverter.ToBoolean(bytes, 0));
    }

    public void WriteShort(short v)
    {
        byte[] bytes = System.BitConverter.GetBytes(v);
        Array.Reverse(bytes);
        writer.Write(System.BitConverter.ToInt16(bytes, 0));
    }

    public void WriteLong(long v)
    {
        byte[] bytes = System.BitConverter.GetBytes(v);
        Array.Reverse(bytes);
        writer.Write(System.BitConverter.ToInt64(bytes, 0));
    }

    public void WriteFloat(float v)
    {
        byte[] bytes = System.BitConverter.GetBytes(v);
        Array.Reverse(bytes);
        writer.Write(System.BitConverter.ToSingle(bytes, 0));
    }

    public void WriteDouble(double v)
    {
        byte[] bytes = System.BitConverter.GetBytes(v);
        Array.Reverse(bytes);
        writer.Write(System.BitConverter.ToDouble(bytes, 0));
    }

    public void WriteString(string v)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(v);
        // Length prefix is 2 bytes big-endian, as ReadString reads it.
        writer.Write(Converter.GetBigEndian((ushort)bytes.Length));
        writer.Write(bytes);
    }

    public void WriteBytes(byte[] v)
    {
        // Writes a 4-byte big-endian count and then the raw bytes, the layout ReadBytes expects.
        WriteInt(v.Length);
        writer.Write(v);
    }

    public void WriteBytesWithoutLen(byte[] v)
    {
        writer.Write(v);
    }

    public void WriteBuffer(LuaByteBuffer strBuffer)
    {
        WriteBytes(strBuffer.buffer);
    }

    public byte ReadByte()
    {
        return reader.ReadByte();
    }

    public int ReadInt()
    {
        byte[] bytes = System.BitConverter.GetBytes(reader.ReadInt32());
        Array.Reverse(bytes);
        return System.BitConverter.ToInt32(bytes, 0);
    }

    public short ReadShort()
    {
        byte[] bytes = System.BitConverter.GetBytes(reader.ReadInt16());
        Array.Reverse(bytes);
        return System.BitConverter.ToInt16(bytes, 0);
    }

    public long ReadLong()
    {
        return IPAddress.NetworkToHostOrder(reader.ReadInt64());
    }

    public bool ReadBoolean()
    {
        byte[] bytes = System.BitConverter.GetBytes(reader.ReadBoolean());
        Array.Reverse(bytes);
        return System.BitConverter.ToBoolean(bytes, 0);
    }

    public float ReadFloat()
    {
        byte[] bytes = System.BitConverter.GetBytes(reader.ReadSingle());
        Array.Reverse(bytes);
        return System.BitConverter.ToSingle(bytes, 0);
    }

    public double ReadDouble()
    {
        byte[] bytes = System.BitConverter.GetBytes(reader.ReadDouble());
        Array.Reverse(bytes);
        return System.BitConverter.ToDouble(bytes, 0);
    }

    public string ReadString()
    {
        // Reads a big-endian 16-bit length, unsigned as WriteString writes it.
        int len = (ushort)ReadShort();
        byte[] buffer = reader.ReadBytes(len);
        return Encoding.UTF8.GetString(buffer);
    }

    public byte[] ReadBytes()
    {
        int len = ReadInt();
        return reader.ReadBytes(len);
    }

    public LuaByteBuffer ReadBuffer()
    {
        byte[] bytes = ReadBytes();
        return new LuaByteBuffer(bytes);
    }

    public byte[] ToBytes()
    {
        // Flushes so all written data reaches the stream; ToArray copies the whole stream,
        // whatever the current position.
        writer.Flush();
        return stream.ToArray();
    }

    public void Flush()
    {
        writer.Flush();
    }


    public int StringBytesLen(string str)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(str);
        return bytes.Length;
    }

    public int ReadLength()
    {
        // Decodes the prefix WriteLength writes, chosen by the first byte: 0x80 and up is a
        // one-byte length from 0 to 127, 0x40 to 0x7F starts a two-byte form offset by 0x4000,
        // 0x20 to 0x3F starts a four-byte form offset by 0x20000000, and anything lower is
        // rejected.
        int s = reader.ReadByte() & 0xFF;
        if (s >= 0x80)
            return s - 0x80;
        // The first byte is part of the longer value, so it is read again; for example bytes 40 C8
        // read as 0x40C8 = 16584, and subtracting 0x4000 gives 200.
        Position--;
        if (s >= 0x40)
            return ReadShort() - 0x4000;
        if (s >= 0x20)
            return ReadInt() - 0x20000000;
        throw new Exception(this + " ReadLength, invalid number:" + s);
    }

    public string ReadUTF()
    {
        // A stored length is the byte count plus one, so 0 decodes to null, 1 to the empty string,
        // and n+1 to n bytes of UTF-8.
        int len = ReadLength() - 1;
        if (len < 0)
            return null;
        if (len == 0)
            return string.Empty;
        byte[] buffer = new byte[len];
        for (int i = 0; i < len; i++)
            buffer[i] = ReadByte();
        return Encoding.UTF8.GetString(buffer);
    }

    public void WriteUTF(string str)
    {
        if (str == null)
        {
            this.WriteLength(0);
            return;
        }
        // The byte count is unknown until the chars are encoded, so a one-byte placeholder is
        // written, the text is encoded after it, and the prefix is written back over the start.
        long start = Position;
        stream.WriteByte(0);
        writer.Write(str.ToCharArray());
        // Counts the bytes written after the placeholder from the stream position; the
        // BinaryWriter encodes chars with its encoding, UTF-8 by default.
        long length = Position - start - 1;
        long end = Position;
        Position = start;
        // A one-byte prefix fits the placeholder exactly, so the position returns to the end. A
        // longer prefix overwrites the start of the text, so the text is written again after it;
        // for example 200 bytes give the prefix 40 C9 and the text starting at offset 2.
        if (WriteLength(Convert.ToInt32(length) + 1) == 1)
        {
            Position = end;
        }
        else
        {
            writer.Write(str.ToCharArray());
        }
    }

    public int WriteLength(int len)
    {
        // Accepts lengths from 0 to 0x1FFFFFFF. Values 0 to 127 take one byte with the top bit set
        // (5 becomes 0x85), values up to 0x3FFF take two bytes, and larger ones take four.
        // WriteUTF uses the returned prefix size.
        if (len >= 0x20000000 || len < 0)
            throw new Exception(this + " WriteLength, invalid len:" + len);
        if (len < 0x80)
        {
            stream.WriteByte(Convert.ToByte(len + 128));
            return 1;
        }
        if (len < 0x4000)
        {
            writer.Write(Converter.GetBigEndian(Convert.ToUInt16(len + 0x4000)));
            return 2;
        }
        writer.Write(Converter.GetBigEndian(len + 0x20000000));
        return 4;
    }
}
