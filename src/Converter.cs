/*
 * Converts int, UInt16, UInt32, Int64, float and double values between host byte order and big- or
 * little-endian order. Each public method checks BitConverter.IsLittleEndian and calls a private
 * swapByteOrder overload only when the host order differs from the requested one. A byte reversal
 * undoes itself, so the same call turns a host value into wire order and a wire value back into
 * host order.
 */
using System;

public class Converter
{
    /// <summary>
    /// 获取大端格式整数
    /// </summary>
    public static int GetBigEndian(int value)
    {
        if (BitConverter.IsLittleEndian)
            return swapByteOrder(value);
        return value;
    }

    public static UInt16 GetBigEndian(UInt16 value)
    {
        if (BitConverter.IsLittleEndian)
            return swapByteOrder(value);
        return value;
    }

    public static UInt32 GetBigEndian(UInt32 value)
    {
        if (BitConverter.IsLittleEndian)
            return swapByteOrder(value);
        return value;

    }

    public static Int64 GetBigEndian(Int64 value)
    {
        if (BitConverter.IsLittleEndian)
            return swapByteOrder(value);
        return value;
    }

    public static double GetBigEndian(double value)
    {
        if (BitConverter.IsLittleEndian)
            return swapByteOrder(value);
        return value;
    }

    public static float GetBigEndian(float value)
    {
        if (BitConverter.IsLittleEndian)
            return BitConverter.Int32BitsToSingle(swapByteOrder(BitConverter.SingleToInt32Bits(value)));
        return value;
    }

    public static int GetLittleEndian(int value)
    {
        if (BitConverter.IsLittleEndian)
            return value;
        return swapByteOrder(value);
    }

    public static UInt32 GetLittleEndian(UInt32 value)
    {
        if (BitConverter.IsLittleEndian)
            return value;
        return swapByteOrder(value);
    }

    public static UInt16 GetLittleEndian(UInt16 value)
    {
        if (BitConverter.IsLittleEndian)
            return value;
        return swapByteOrder(value);
    }

    public static double GetLittleEndian(double value)
    {
        if (BitConverter.IsLittleEndian)
            return value;
        return swapByteOrder(value);
    }

    static int swapByteOrder(int value)
    {

        // Each term moves one byte to its mirrored place, so 0x11223344 becomes 0x44332211. The
        // 0xFF mask drops the sign bits that an arithmetic right shift copies in for negative
        // values. The last term shifts in 64 bits before masking and narrowing back to int.
        int result = (int)(
            ((0xFF & (value >> 24)) |
              (0xFF00 & (value >> 8)) |
              (0xFF0000 & (value << 8)) |
              (0xFF000000 & ((Int64)value << 24))));
        return result;
    }

    static Int64 swapByteOrder(Int64 value)
    {

        // Casting to UInt64 makes the right shifts logical, so no sign bits spread, and the eight
        // masked terms put byte k at byte 7-k.
        UInt64 tmp = (UInt64)value;
        UInt64 result = ((0xFF & (tmp >> 56)) |
            (0xFF00 & (tmp >> 40)) |
            (0xFF0000 & (tmp >> 24)) |
            (0xFF000000 & (tmp >> 8)) |
            (0xFF00000000 & (tmp << 8)) |
            (0xFF0000000000 & (tmp << 24)) |
            (0xFF000000000000 & (tmp << 40)) |
            (0xFF00000000000000 & (tmp << 56)));

        return (Int64)result;
    }

    static UInt16 swapByteOrder(UInt16 value)
    {
        return (UInt16)((0xFF & (value >> 8)) |
                        (0xFF00 & (value << 8)));
    }

    static UInt32 swapByteOrder(UInt32 value)
    {
        UInt32 result = ((0xFF & (value >> 24)) |
            (0xFF00 & (value >> 8)) |
            (0xFF0000 & (value << 8)) |
            (0xFF000000 & (value << 24)));
        return result;
    }

    static double swapByteOrder(double value)
    {
        // Shift operators do not apply to double, so its eight bytes from GetBytes are reversed as
        // an array and read back.
        byte[] bytes = BitConverter.GetBytes(value);
        Array.Reverse(bytes, 0, bytes.Length);
        return BitConverter.ToDouble(bytes, 0);
    }
}
