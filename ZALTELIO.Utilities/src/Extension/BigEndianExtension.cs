/*
 * Reads big-endian 16- and 32-bit integers from a byte array at an index: ToUShort and ToInt
 * reverse the bytes for BitConverter, and ToShort combines two bytes by shifting.
 */
using System;
using System.Linq;

namespace ZALTELIO.Utilities.Extension
{
    public static class BigEndianExtension
    {
        public static ushort ToUShort(this byte[] bytes, int index)
        {
            return BitConverter.ToUInt16(bytes.Skip(index).Take(2).Reverse().ToArray(), 0);
        }

        public static short ToShort(this byte[] bytes, int index)
        {
            return (short)((bytes[index] << 8) | bytes[index + 1]);
        }

        public static int ToInt(this byte[] bytes, int index)
        {
            return BitConverter.ToInt32(bytes.Skip(index).Take(4).Reverse().ToArray(), 0);
        }
    }
}
