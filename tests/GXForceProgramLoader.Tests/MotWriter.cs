using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GXForceProgramLoader.Tests
{
    /// <summary>Writes Motorola S-record files for the tests.</summary>
    static class MotWriter
    {
        /// <summary>One data record of type S1, S2 or S3 ("S1", "S2", "S3").</summary>
        public static string Record(string type, ulong address, byte[] data)
        {
            int addressSize = type[1] - '0' + 1;
            var bytes = new List<byte> { (byte)(addressSize + data.Length + 1) };
            for (int i = addressSize - 1; i >= 0; i--)
            {
                bytes.Add((byte)(address >> (i * 8)));
            }
            bytes.AddRange(data);
            bytes.Add((byte)~bytes.Aggregate(0, (sum, b) => sum + b));
            return type + string.Concat(bytes.Select(b => b.ToString("X2")));
        }

        /// <summary>A file of records of 16 bytes each, between a header and an end record.</summary>
        public static string Write(string path, string type, ulong address, byte[] data)
        {
            var lines = new List<string> { "S00600004844521B" };
            for (int offset = 0; offset < data.Length; offset += 16)
            {
                lines.Add(Record(type, address + (ulong)offset, data.Skip(offset).Take(16).ToArray()));
            }
            lines.Add("S9030000FC");
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>Bytes that hold every value, the frame's STX, ETX and EOT among them.</summary>
        public static byte[] Pattern(int length)
        {
            return Enumerable.Range(0, length).Select(i => (byte)(i * 7 + 3)).ToArray();
        }
    }
}
