// Stand-in for DotNetDBF's DBFReader (the package is not served): reads the records of a dBase
// (III/FoxPro) table from a stream, with only the members the backup core calls.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace DotNetDBF
{
    public class DBFReader : IDisposable
    {
        private readonly BinaryReader _reader;
        private readonly char[] _types;
        private readonly int[] _lengths;
        private readonly int _recordLength;
        private int _read;

        public DBFReader(Stream stream)
        {
            _reader = new BinaryReader(stream);
            byte[] header = _reader.ReadBytes(32);
            RecordCount = BitConverter.ToInt32(header, 4);
            int headerLength = BitConverter.ToInt16(header, 8);
            _recordLength = BitConverter.ToInt16(header, 10);
            // One 32-byte descriptor per field until the 0x0D terminator.
            int fields = (headerLength - 33) / 32;
            _types = new char[fields];
            _lengths = new int[fields];
            int count = 0;
            for (int i = 0; i < fields; i++)
            {
                byte[] field = _reader.ReadBytes(32);
                if (field[0] == 0x0D) break;
                _types[i] = (char)field[11];
                _lengths[i] = field[16];
                count++;
            }
            Array.Resize(ref _types, count);
            Array.Resize(ref _lengths, count);
            stream.Seek(headerLength, SeekOrigin.Begin);
            CharEncoding = Encoding.Latin1;
        }

        public int RecordCount { get; }

        public Encoding CharEncoding { get; set; }

        /// <summary>Stream of the memo file; memo fields are returned as their raw block reference.</summary>
        public Stream DataMemo { get; set; }

        /// <summary>
        /// The next record that is not marked deleted, one value per field, or null after the last.
        /// </summary>
        public object[] NextRecord()
        {
            while (_read < RecordCount)
            {
                byte[] record = _reader.ReadBytes(_recordLength);
                _read++;
                if (record.Length < _recordLength) return null;
                if (record[0] == (byte)'*') continue;
                object[] values = new object[_types.Length];
                int offset = 1;
                for (int i = 0; i < _types.Length; i++)
                {
                    values[i] = Decode(_types[i], record, offset, _lengths[i]);
                    offset += _lengths[i];
                }
                return values;
            }
            return null;
        }

        private object Decode(char type, byte[] record, int offset, int length)
        {
            string text = CharEncoding.GetString(record, offset, length).TrimEnd(' ', '\0');
            switch (type)
            {
                case 'C':
                    return text;
                case 'N':
                case 'F':
                    return text.Trim().Length == 0 ? null : (object)decimal.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
                case 'D':
                    return text.Trim().Length == 0 ? null : (object)DateTime.ParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture);
                case 'L':
                    return "TtYy".IndexOf(text.Length > 0 ? text[0] : '?') >= 0 ? true : "FfNn".IndexOf(text.Length > 0 ? text[0] : '?') >= 0 ? (object)false : null;
                case 'I':
                    return BitConverter.ToInt32(record, offset);
                default:
                    // Binary fields ('B' doubles, memo references, ...) are handed over as their bytes.
                    byte[] raw = new byte[length];
                    Array.Copy(record, offset, raw, 0, length);
                    return raw;
            }
        }

        public void Dispose()
        {
            // The stream belongs to the caller.
        }
    }
}
