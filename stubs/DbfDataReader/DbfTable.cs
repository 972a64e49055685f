// Stand-in for DbfDataReader's DbfTable and DbfRecord (the package is not served): reads a dBase
// (III/FoxPro) table file record by record, with only the members the backup core calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace DbfDataReader
{
    public class DbfTable : IDisposable
    {
        private readonly FileStream _stream;
        internal readonly List<(char Type, int Length)> Fields = new List<(char, int)>();
        internal readonly int RecordLength;
        internal readonly Encoding Encoding;
        private readonly int _recordCount;
        private int _read;

        /// <summary>
        /// Unlike DbfDataReader, this stub opens no memo file, so a memo field comes back as the
        /// text stored in the record.
        /// </summary>
        public DbfTable(string path, Encoding encoding)
        {
            Encoding = encoding;
            _stream = File.OpenRead(path);
            byte[] header = new byte[32];
            _stream.ReadExactly(header);
            _recordCount = BitConverter.ToInt32(header, 4);
            int headerLength = BitConverter.ToInt16(header, 8);
            RecordLength = BitConverter.ToInt16(header, 10);
            byte[] field = new byte[32];
            while (_stream.Position + 32 <= headerLength)
            {
                _stream.ReadExactly(field, 0, 1);
                if (field[0] == 0x0D) break;
                _stream.ReadExactly(field, 1, 31);
                Fields.Add(((char)field[11], field[16]));
            }
            _stream.Seek(headerLength, SeekOrigin.Begin);
        }

        /// <summary>
        /// Reads the next record, deleted ones included, into record; false after the last.
        /// </summary>
        public bool Read(DbfRecord record)
        {
            if (_read >= _recordCount) return false;
            byte[] data = new byte[RecordLength];
            if (_stream.ReadAtLeast(data, RecordLength, false) < RecordLength) return false;
            _read++;
            record.Load(data);
            return true;
        }

        public void Dispose()
        {
            _stream.Dispose();
        }
    }

    public class DbfRecord
    {
        private readonly DbfTable _table;

        public DbfRecord(DbfTable table)
        {
            _table = table;
            Values = new List<object>();
        }

        /// <summary>
        /// Values holds plain objects here, and logical fields stay text; DbfDataReader's records
        /// hold IDbfValue wrappers.
        /// </summary>
        public List<object> Values { get; }

        public bool IsDeleted { get; private set; }

        internal void Load(byte[] data)
        {
            IsDeleted = data[0] == (byte)'*';
            Values.Clear();
            int offset = 1;
            foreach (var (type, length) in _table.Fields)
            {
                string text = _table.Encoding.GetString(data, offset, length).TrimEnd(' ', '\0');
                switch (type)
                {
                    case 'N':
                    case 'F':
                        Values.Add(text.Trim().Length == 0 ? null : (object)decimal.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture));
                        break;
                    case 'D':
                        Values.Add(text.Trim().Length == 0 ? null : (object)DateTime.ParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture));
                        break;
                    case 'I':
                        Values.Add(BitConverter.ToInt32(data, offset));
                        break;
                    default:
                        Values.Add(text);
                        break;
                }
                offset += length;
            }
        }
    }
}
