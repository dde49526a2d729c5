/*
 * Pairs each Write overload with a Read method that reads the same bytes back. Nothing in the
 * stream marks a value's type, so callers must read values in the same order and with the same
 * types they were written. Fixed-size values go through BitConverter, a decimal goes as four Int32
 * values, and a string goes as a length prefix followed by its bytes. Every read goes through the
 * loop in Read, which keeps reading until its buffer is full.
 */
using System;
using System.IO;
using System.Text;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Binary reading and writing of single values on any stream (file, memory, deflate), as the
    /// memory-backed symbols and tables serialize themselves: numbers little-endian in their natural size,
    /// booleans as one byte, strings as an Int32 byte count (-1 for null) followed by their UTF-8 bytes.
    /// Each Read* reads back what the matching Write wrote and throws EndOfStreamException at the end of
    /// the stream.
    /// </summary>
    public static class StreamExtensions
    {
        /// <summary>
        /// Writes the array as a whole with no length prefix, so the reader must already know the
        /// count.
        /// </summary>
        private static void WriteBytes(Stream stream, byte[] abBytes)
        {
            stream.Write(abBytes, 0, abBytes.Length);
        }

        /// <summary>
        /// Fills the whole buffer from the stream, reading as often as the stream needs.
        /// </summary>
        public static void Read(this Stream stream, byte[] abBuffer)
        {
            // Stream.Read may return fewer bytes than were asked for, so the loop asks again for
            // the rest: an 8-byte buffer can arrive as 5 bytes and then 3.
            int lOffset = 0;
            while (lOffset < abBuffer.Length)
            {
                int lRead = stream.Read(abBuffer, lOffset, abBuffer.Length - lOffset);
                // A return of 0 means the stream ended before the buffer was full.
                if (lRead <= 0)
                {
                    throw new EndOfStreamException();
                }
                lOffset += lRead;
            }
        }

        /// <summary>
        /// Allocates the exact count each fixed-size reader needs (1, 2, 4 or 8 bytes), or the
        /// length that ReadString found; a count of 0 gives an empty array.
        /// </summary>
        private static byte[] ReadBytes(Stream stream, int lCount)
        {
            var abBytes = new byte[lCount];
            stream.Read(abBytes);
            return abBytes;
        }

        /// <summary>
        /// Writes the whole array.
        /// </summary>
        public static void Write(this Stream stream, byte[] abData)
        {
            WriteBytes(stream, abData);
        }

        /// <summary>
        /// True is written as 1 and false as 0; ReadBoolean treats any non-zero byte as true.
        /// </summary>
        public static void Write(this Stream stream, bool bValue) { stream.WriteByte(bValue ? (byte)1 : (byte)0); }
        public static void Write(this Stream stream, byte bValue) { stream.WriteByte(bValue); }
        /// <summary>
        /// The unchecked cast keeps the bit pattern, so -1 is written as 255.
        /// </summary>
        public static void Write(this Stream stream, sbyte bValue) { stream.WriteByte(unchecked((byte)bValue)); }
        /// <summary>
        /// BitConverter gives the size of the type: 2 bytes for short, ushort and char, 4 for int,
        /// uint and float, and 8 for long, ulong and double.
        /// </summary>
        public static void Write(this Stream stream, short iValue) { WriteBytes(stream, BitConverter.GetBytes(iValue)); }
        public static void Write(this Stream stream, ushort iValue) { WriteBytes(stream, BitConverter.GetBytes(iValue)); }
        public static void Write(this Stream stream, int lValue) { WriteBytes(stream, BitConverter.GetBytes(lValue)); }
        public static void Write(this Stream stream, uint lValue) { WriteBytes(stream, BitConverter.GetBytes(lValue)); }
        public static void Write(this Stream stream, long lValue) { WriteBytes(stream, BitConverter.GetBytes(lValue)); }
        public static void Write(this Stream stream, ulong lValue) { WriteBytes(stream, BitConverter.GetBytes(lValue)); }
        public static void Write(this Stream stream, char cValue) { WriteBytes(stream, BitConverter.GetBytes(cValue)); }
        public static void Write(this Stream stream, float fValue) { WriteBytes(stream, BitConverter.GetBytes(fValue)); }
        public static void Write(this Stream stream, double dValue) { WriteBytes(stream, BitConverter.GetBytes(dValue)); }

        /// <summary>
        /// A decimal as its four Int32 parts (decimal.GetBits).
        /// </summary>
        public static void Write(this Stream stream, decimal mValue)
        {
            // GetBits gives the low, middle and high 32 bits of the value followed by the flags
            // that hold scale and sign, so a decimal always takes 16 bytes.
            foreach (int lPart in Decimal.GetBits(mValue))
            {
                stream.Write(lPart);
            }
        }

        public static void WriteString(this Stream stream, string strValue)
        {
            if (strValue == null)
            {
                // Writing -1 for null lets ReadString tell null apart from an empty string, which
                // is written as length 0.
                stream.Write(-1);
                return;
            }

            byte[] abBytes = Encoding.UTF8.GetBytes(strValue);
            // The prefix counts bytes, not characters: "é" is one character but two UTF-8 bytes,
            // so 2 is written.
            stream.Write(abBytes.Length);
            WriteBytes(stream, abBytes);
        }

        public static bool ReadBoolean(this Stream stream) { return ReadBytes(stream, 1)[0] != 0; }
        public static short ReadInt16(this Stream stream) { return BitConverter.ToInt16(ReadBytes(stream, 2), 0); }
        public static ushort ReadUInt16(this Stream stream) { return BitConverter.ToUInt16(ReadBytes(stream, 2), 0); }
        public static int ReadInt32(this Stream stream) { return BitConverter.ToInt32(ReadBytes(stream, 4), 0); }
        public static uint ReadUInt32(this Stream stream) { return BitConverter.ToUInt32(ReadBytes(stream, 4), 0); }
        public static long ReadInt64(this Stream stream) { return BitConverter.ToInt64(ReadBytes(stream, 8), 0); }
        public static ulong ReadUInt64(this Stream stream) { return BitConverter.ToUInt64(ReadBytes(stream, 8), 0); }
        public static char ReadChar(this Stream stream) { return BitConverter.ToChar(ReadBytes(stream, 2), 0); }
        public static float ReadSingle(this Stream stream) { return BitConverter.ToSingle(ReadBytes(stream, 4), 0); }
        public static double ReadDouble(this Stream stream) { return BitConverter.ToDouble(ReadBytes(stream, 8), 0); }

        public static decimal ReadDecimal(this Stream stream)
        {
            var alParts = new int[4];
            for (int i = 0; i < 4; i++)
            {
                alParts[i] = stream.ReadInt32();
            }
            // The four parts are read in the order Write produced them, which is the order the
            // decimal constructor expects.
            return new decimal(alParts);
        }

        public static string ReadString(this Stream stream)
        {
            int lLength = stream.ReadInt32();
            // Any negative length is read as null, not only -1.
            if (lLength < 0)
            {
                return null;
            }

            return Encoding.UTF8.GetString(ReadBytes(stream, lLength));
        }
    }
}
