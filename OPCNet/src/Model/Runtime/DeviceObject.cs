/*
 * Runtime state of one device while the server runs. It keeps its configuration and exposes,
 * through ICommunicationDevice, the link status, state code, error count, last poll time and cycle
 * time that communication code reads and updates, each setter going through the base Set.
 */
using System;
using OPCNet.Common.TypeData;
using OPCNet.Communication;
using OPCNet.Model.Configuration;

namespace OPCNet.Model.Runtime
{
	/// <summary>
	/// Устройство работающего сервера и состояние связи с ним.
	/// </summary>
	public class DeviceObject : BaseObject, ICommunicationDevice
	{
		private bool _enabled;
		private TypeCommStateDevice _status;
		private int _stateCode;
		private int _errorCounter;
		private DateTime _timeLastPoll;
		private TimeSpan _timeCycle;

		public DeviceObject(DeviceElement config)
			: base(config)
		{
			Config = config;
			_enabled = config.Enabled;
			// A device enabled in the configuration starts as not yet polled and a disabled one
			// starts as Disabled; the counters and times start at their default zero values.
			_status = config.Enabled ? TypeCommStateDevice.NotPolled : TypeCommStateDevice.Disabled;
		}

		public DeviceElement Config { get; }

		public bool Enabled
		{
			get { return _enabled; }
			set { Set(ref _enabled, value); }
		}

		public TypeCommStateDevice Status
		{
			get { return _status; }
			set { Set(ref _status, value); }
		}

		public int StateCode
		{
			get { return _stateCode; }
			set { Set(ref _stateCode, value); }
		}

		public int ErrorCounter
		{
			get { return _errorCounter; }
			set { Set(ref _errorCounter, value); }
		}

		public DateTime TimeLastPoll
		{
			get { return _timeLastPoll; }
			set { Set(ref _timeLastPoll, value); }
		}

		public TimeSpan TimeCycle
		{
			get { return _timeCycle; }
			set { Set(ref _timeCycle, value); }
		}
	}
}
