// Stands in for the CoBinaryFile class of the UTF8File COM library: a little-endian binary file,
// opened either for writing (Create) or for reading (OpenForRead). It holds the CBC and CVA design
// files, the web password file and the ACBC engine settings blob. Strings are UTF-8 bytes after a
// length prefix of one, two or four bytes (WriteString uses four).
using System;
using System.IO;
using System.Text;

namespace UTF8File
{
    public class CoBinaryFile
    {
        private FileStream m_oStream;
        private BinaryWriter m_oWriter;
        private BinaryReader m_oReader;

        /// <summary>
        /// Creates (or overwrites) the file for writing.
        /// </summary>
        public void Create(string bstrFile)
        {
            Close();
            m_oStream = new FileStream(bstrFile, FileMode.Create, FileAccess.Write, FileShare.Read);
            m_oWriter = new BinaryWriter(m_oStream, new UTF8Encoding(false));
        }

        /// <summary>
        /// Opens an existing file for reading from its start.
        /// </summary>
        public void OpenForRead(string bstrFile)
        {
            Close();
            m_oStream = new FileStream(bstrFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            m_oReader = new BinaryReader(m_oStream, new UTF8Encoding(false));
        }

        public void Close()
        {
            if (m_oWriter != null)
            {
                m_oWriter.Dispose();
                m_oWriter = null;
            }
            if (m_oReader != null)
            {
                m_oReader.Dispose();
                m_oReader = null;
            }
            m_oStream = null;
        }

        public void WriteByte(byte c)
        {
            Writer.Write(c);
        }

        public void WriteShort(short i)
        {
            Writer.Write(i);
        }

        public void WriteInt(int l)
        {
            Writer.Write(l);
        }

        public void WriteUInt32(uint ul)
        {
            Writer.Write(ul);
        }

        public void WriteDouble(double d)
        {
            Writer.Write(d);
        }

        /// <summary>
        /// Writes the string with a four-byte length prefix.
        /// </summary>
        public void WriteString(string bstrText)
        {
            WriteString2(4, bstrText);
        }

        /// <summary>
        /// Writes the string's UTF-8 byte count in lLengthBytes bytes (1, 2 or 4), then the bytes.
        /// </summary>
        public void WriteString2(int lLengthBytes, string bstrText)
        {
            byte[] abyText = Encoding.UTF8.GetBytes(bstrText ?? "");
            long lMax = lLengthBytes == 1 ? byte.MaxValue : lLengthBytes == 2 ? ushort.MaxValue : lLengthBytes == 4 ? int.MaxValue : -1;
            if (lMax < 0)
            {
                throw new ArgumentOutOfRangeException("lLengthBytes", lLengthBytes, "The length prefix must be 1, 2 or 4 bytes.");
            }
            if (abyText.Length > lMax)
            {
                throw new ArgumentException("The string is too long for a " + lLengthBytes + "-byte length prefix.", "bstrText");
            }
            for (int i = 0; i < lLengthBytes; i++)
            {
                Writer.Write((byte)((abyText.Length >> (8 * i)) & 0xFF));
            }
            Writer.Write(abyText);
        }

        public byte ReadByte()
        {
            return Read(r => r.ReadByte());
        }

        public short ReadShort()
        {
            return Read(r => r.ReadInt16());
        }

        public int ReadInt()
        {
            return Read(r => r.ReadInt32());
        }

        /// <summary>
        /// Reads the next lCount bytes; fewer only at the end of the file.
        /// </summary>
        public byte[] ReadByteArray(int lCount)
        {
            return Read(r => r.ReadBytes(lCount));
        }

        /// <summary>
        /// The offset in bytes at which the next write lands.
        /// </summary>
        public double ByteOffset2()
        {
            Writer.Flush();
            return m_oStream.Position;
        }

        private BinaryWriter Writer
        {
            get
            {
                if (m_oWriter == null)
                {
                    throw new InvalidOperationException("The binary file is not open for writing.");
                }
                return m_oWriter;
            }
        }

        private T Read<T>(Func<BinaryReader, T> fnRead)
        {
            if (m_oReader == null)
            {
                throw new InvalidOperationException("The binary file is not open for reading.");
            }
            return fnRead(m_oReader);
        }
    }
}
