using System;
using System.Collections.Generic;
using OPCNet.Common.TypeData;
using OPCNet.Model.Configuration;
using OPCNet.Model.Runtime;

namespace OPCNet.Communication
{
	/// <summary>
	/// Опрашиваемое устройство: его настройки, теги и состояние связи, которое заполняет менеджер опроса.
	/// </summary>
	public interface ICommunicationDevice
	{
		DeviceElement Config { get; }

		bool Enabled { get; }

		List<TagObject> TagsList { get; }

		TypeCommStateDevice Status { get; set; }

		/// <summary>
		/// Код ошибки последнего опроса (0 - нет ошибки).
		/// </summary>
		int StateCode { get; set; }

		int ErrorCounter { get; set; }

		DateTime TimeLastPoll { get; set; }

		TimeSpan TimeCycle { get; set; }
	}
}
