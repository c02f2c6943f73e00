using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace FenleLix.Classes {
    /// <summary>
    /// Writes a title line, one name;value line per protocol entry, a header of column names, then
    /// one line per table row, all separated by semicolons. A field holding a semicolon, a quote or a
    /// line break is put in quotes, its quotes doubled.
    /// </summary>
    public class DeviceCommunicationSerializer {
        private const string Separator = ";";

        private readonly string _title;
        private readonly IEnumerable<Tuple<string,string>> _protocolInfo;
        private readonly DataTable _table;

        public string Filter => "(.csv)|*.csv";

        public byte[] Serialize() {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(Quote(_title));
            
            foreach(var info in _protocolInfo)
                builder.AppendLine($"{Quote(info.Item1)}{Separator}{Quote(info.Item2)}");

            var columns = _table.Columns.Cast<DataColumn>().Select(column => Quote(column.ColumnName));
            builder.AppendLine(string.Join(Separator,columns));

            foreach (DataRow row in _table.Rows) {
                IEnumerable<string> converted = row.ItemArray.Select(field => Quote(field.ToString()));
                builder.AppendLine(string.Join(Separator, converted));
            }

            string text = builder.ToString();
            var range = Encoding.UTF8.GetBytes(text);
            // The UTF-8 byte order mark is prefixed so spreadsheet programs detect the encoding.
            return Encoding.UTF8.GetPreamble().Concat(range).ToArray();
        }

        private static string Quote(string field) {
            return string.IsNullOrEmpty(field) || field.IndexOfAny(new[] { ';', '"', '\r', '\n' }) < 0 ? field : $"\"{field.Replace("\"", "\"\"")}\"";
        }

        public DeviceCommunicationSerializer(string title, IEnumerable<Tuple<string, string>> protocolInfo, DataTable table) {
            _title = title;
            _protocolInfo = protocolInfo;
            _table = table;
        }
    }
}
