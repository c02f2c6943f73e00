// Stand-in for a device that speaks the Jalmenex protocol: the parameters it holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JallaDex.Utility;

namespace JalmenexDevice
{
    /// <summary>
    /// One parameter value: name, optional index, bytes; BadCrc makes every reply about it carry a wrong CRC.
    /// </summary>
    public class ParameterValue
    {
        public string Name;
        public ushort? Index;
        public byte[] Data;
        public bool BadCrc;
    }

    /// <summary>
    /// File lines: "name[:index] hexbytes [badcrc]"; '#' starts a comment.
    /// </summary>
    public class ParameterTable
    {
        public readonly List<ParameterValue> Values = new List<ParameterValue>();

        public static ParameterTable Load(string path)
        {
            var table = new ParameterTable();
            foreach (var line in File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                var name = parts[0].Split(':');
                table.Values.Add(new ParameterValue
                {
                    Name = name[0],
                    Index = name.Length > 1 ? ushort.Parse(name[1]) : (ushort?)null,
                    Data = Convert.FromHexString(parts[1]),
                    BadCrc = parts.Length > 2 && parts[2] == "badcrc"
                });
            }
            return table;
        }

        public IEnumerable<ParameterValue> ByHash(ushort hash)
        {
            return Values.Where(v => v.Name.GetParmameterNameHash() == hash);
        }
    }
}
