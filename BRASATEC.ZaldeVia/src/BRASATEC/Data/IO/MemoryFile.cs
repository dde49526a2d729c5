using System;
using System.IO;
using System.Text;

namespace BRASATEC.Data.IO
{
    /// <summary>
    /// A settings block built in memory for an estimation engine: values written one after the
    /// other in little-endian binary (a bool as one byte, a string as its Int32 length in
    /// characters followed by UTF-16 characters) and handed over as BufferContents.
    /// </summary>
    public class MemoryFile : IDisposable
    {
        private readonly MemoryStream m_oStream = new MemoryStream();
        private readonly BinaryWriter m_oWriter;

        public MemoryFile()
        {
            m_oWriter = new BinaryWriter(m_oStream, Encoding.Unicode);
        }

        public byte[] BufferContents
        {
            get
            {
                m_oWriter.Flush();
                return m_oStream.ToArray();
            }
        }

        public void Write(bool value)
        {
            m_oWriter.Write(value);
        }

        public void Write(short value)
        {
            m_oWriter.Write(value);
        }

        public void Write(int value)
        {
            m_oWriter.Write(value);
        }

        public void Write(uint value)
        {
            m_oWriter.Write(value);
        }

        public void Write(long value)
        {
            m_oWriter.Write(value);
        }

        public void Write(double value)
        {
            m_oWriter.Write(value);
        }

        public void Write(string value)
        {
            string text = value ?? string.Empty;
            m_oWriter.Write(text.Length);
            m_oWriter.Write(Encoding.Unicode.GetBytes(text));
        }

        public void Dispose()
        {
            m_oWriter.Dispose();
        }
    }
}
