using System;
using System.Collections.Generic;
using System.Data;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;

namespace Configurer.CommonObjects.Services
{
	/// <summary>
	///     Сведения о протоколе и таблица обмена параметров
	/// </summary>
	public interface IProtocolInfoService : IDeviceService
	{
		/// <summary>
		/// Name and value pairs describing the protocol.
		/// </summary>
		IReadOnlyList<Tuple<string, string>> ProtocolInformation { get; }

		/// <summary>
		/// One row for each parameter of this protocol: where and how it is exchanged.
		/// </summary>
		DataTable CreateCommunicationTable(IEnumerable<Parameter> parameters);
	}
}
