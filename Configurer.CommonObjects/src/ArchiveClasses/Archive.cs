using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Configurer.CommonObjects.ArchiveClasses
{
	/// <summary>
	///     Архив устройства: значения параметров по моментам времени
	/// </summary>
	public class Archive
	{
		private const string Separator = ";";

		private readonly IReadOnlyList<string> _parameters;
		private readonly IReadOnlyDictionary<DateTime, ICollection<ArchiveValue>> _values;

		public Archive(IReadOnlyList<string> parameters, IReadOnlyDictionary<DateTime, ICollection<ArchiveValue>> values, string source)
		{
			_parameters = parameters;
			_values = values;
			Source = source;
		}

		/// <summary>
		/// The device the archive was read from.
		/// </summary>
		public string Source { get; }

		/// <summary>
		/// CSV text in UTF-8 with a byte order mark: a header of Time and, for each parameter, its
		/// name and its quality, then one line for each moment in time order. A parameter with no
		/// record at a moment leaves its two cells empty.
		/// </summary>
		public byte[] SerializeArchive()
		{
			var builder = new StringBuilder();
			builder.AppendLine(string.Join(Separator, new[] { "Time" }.Concat(_parameters.SelectMany(name => new[] { name, $"{name} quality" }))));

			foreach (var moment in _values.OrderBy(pair => pair.Key))
			{
				var cells = new List<string> { moment.Key.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) };
				foreach (var name in _parameters)
				{
					var value = moment.Value.FirstOrDefault(item => item.Name == name);
					cells.Add(value?.Value ?? string.Empty);
					cells.Add(value?.Quality ?? string.Empty);
				}

				builder.AppendLine(string.Join(Separator, cells));
			}

			return Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(builder.ToString())).ToArray();
		}
	}
}
