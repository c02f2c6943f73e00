using System;
using System.IO;
using System.Linq;
using System.Text;
using CommonMxCommunication.Converters;
using Microsoft.VisualBasic.FileIO;

namespace CommonMxCommunication.Helpers
{
	/// <summary>
	/// Reads the device archive: one record a line, "time;parameter id;value;quality", the time written like the
	/// other values as hexadecimal text of its bytes (seconds from the base date), the id and value as hexadecimal
	/// text and the quality as 1 (good) or 0 (bad).
	/// </summary>
	public class CsvParser : IDisposable
	{
		private readonly TextFieldParser _parser;

		public CsvParser(Stream stream)
		{
			_parser = new TextFieldParser(stream, Encoding.ASCII) { TextFieldType = FieldType.Delimited };
			_parser.SetDelimiters(";");
		}

		public bool EndOfData => _parser.EndOfData;

		/// <summary>
		/// The record's fields: the time as a DateTime, the others as their text; null for a line without fields.
		/// </summary>
		public object[] ReadFields()
		{
			var fields = _parser.ReadFields();
			if (fields == null)
			{
				return null;
			}

			var time = new DateTimeConveter(BaseSimpleTypeConverter.DesiredTypeView.ReferenseToFirstWord)
				.Convert(fields[0].StringToByteArray().Reverse().ToArray());
			return new object[] { time }.Concat(fields.Skip(1)).ToArray();
		}

		public void Dispose()
		{
			_parser.Dispose();
		}
	}
}
