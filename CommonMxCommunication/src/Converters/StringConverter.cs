/*
 * Converts between device bytes and text using the code page mapped to the current culture's
 * two-letter language. It falls back to code page 1251 when that language is not listed. Reading
 * removes the characters that the configuration lists as invalid. Writing pads the bytes with
 * zeros up to the field length.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using CommonMxCommunication.Helpers;
using Jalmenex.Common.Tools.Extensions;
using Jalmenex.Configuration;

namespace CommonMxCommunication.Converters
{
	[DataContract]
	public class StringConverter : BaseSimpleTypeConverter
	{
		[DataMember]
		private readonly int _dataLength;
		private const string NullTerminatedChar = "\0";

		public StringConverter(int dataLength)
		{
			_dataLength = dataLength;
		}

		public override object Convert(byte[] rawValue)
		{
			int tableCode;
			try
			{
				tableCode = SupportedLanguages.LanguageToModificator[CultureInfo.CurrentCulture.TwoLetterISOLanguageName].TableCode;
			}
			catch (KeyNotFoundException)
			{
				tableCode = 1251;
			}

			var encoding = Encoding.GetEncoding(tableCode);
			return encoding.GetString(rawValue.ToArray()).ReplaceAll(Config.InvalidCharachters, "");
		}

		public override byte[] ConvertBack(object value)
		{
			int tableCode;
			try
			{
				tableCode = SupportedLanguages.LanguageToModificator[CultureInfo.CurrentCulture.TwoLetterISOLanguageName].TableCode;
			}
			catch (KeyNotFoundException)
			{
				tableCode = 1251;
			}
			
			var encoding = Encoding.GetEncoding(tableCode);
			var bytes = encoding.GetBytes((string)value);
			// Only shorter text is padded, so longer text comes back unshortened and can exceed
			// _dataLength. For example, "abc" with length 5 gives 61 62 63 00 00.
			if (bytes.Length < _dataLength)
			{
				var additionalBytes = new byte[_dataLength - bytes.Length];
				for (var i = 0; i < additionalBytes.Length; i++)
				{
					additionalBytes[i] = 0x00;
				}
				bytes = bytes.Concat(additionalBytes).ToArray();
			}
			return bytes;
		}

		public override string ValueType
		{
			get { return $"{Properties.Resources.StringValueType} {_dataLength*8}"; }
		}
	}
}
