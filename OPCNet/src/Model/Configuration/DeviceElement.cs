using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using OPCNet.Common.TypeData;
using OPCNet.Model.Base;
using OPCNet.Model.Configuration.Additional;

namespace OPCNet.Model.Configuration
{
	/// <summary>
	/// Опрашиваемое устройство: адрес, время ожидания ответа, повторы, период опроса; его дочерние элементы - группы и теги.
	/// </summary>
	public class DeviceElement : BaseElement
	{
		private bool _enabled = true;
		private IPAddress _addressIp = IPAddress.Loopback;
		private int _portIp = 502;
		private int _address = 1;
		private int _timeOut = 1000;
		private int _retries = 3;
		private int _requestsPause;
		private TimeInterval _pollingInterval = new TimeInterval(1, TypeTimeInterval.Second);
		private TimeInterval _initialPhase = new TimeInterval(0, TypeTimeInterval.Second);
		private DeviceParams _deviceParams;

		public bool Enabled
		{
			get { return _enabled; }
			set { Set(ref _enabled, value); }
		}

		/// <summary>
		/// IP-адрес и порт устройства на узле Modbus TCP.
		/// </summary>
		[JsonConverter(typeof(IpAddressJsonConverter))]
		public IPAddress AddressIp
		{
			get { return _addressIp; }
			set { Set(ref _addressIp, value); }
		}

		public int PortIp
		{
			get { return _portIp; }
			set { Set(ref _portIp, value); }
		}

		/// <summary>
		/// Сетевой адрес устройства в протоколе (Modbus unit id, адрес Jalmenex).
		/// </summary>
		public int Address
		{
			get { return _address; }
			set { Set(ref _address, value); }
		}

		/// <summary>
		/// Время ожидания ответа, мс.
		/// </summary>
		public int TimeOut
		{
			get { return _timeOut; }
			set { Set(ref _timeOut, value); }
		}

		public int Retries
		{
			get { return _retries; }
			set { Set(ref _retries, value); }
		}

		/// <summary>
		/// Пауза между запросами, мс.
		/// </summary>
		public int RequestsPause
		{
			get { return _requestsPause; }
			set { Set(ref _requestsPause, value); }
		}

		public TimeInterval PollingInterval
		{
			get { return _pollingInterval; }
			set { Set(ref _pollingInterval, value); }
		}

		/// <summary>
		/// Задержка первого опроса после запуска.
		/// </summary>
		public TimeInterval InitialPhase
		{
			get { return _initialPhase; }
			set { Set(ref _initialPhase, value); }
		}

		public DeviceParams DeviceParams
		{
			get { return _deviceParams; }
			set { Set(ref _deviceParams, value); }
		}

		/// <summary>
		/// Протоколы, для которых годятся параметры устройства.
		/// </summary>
		[JsonIgnore]
		public IEnumerable<TypeCommunicationProtocol> TypeParams => DeviceParams?.Protocols ?? new TypeCommunicationProtocol[0];

		public override void AdaptToProtocol(TypeFamilyProtocol family)
		{
			if (DeviceParams?.Family != family)
			{
				DeviceParams = DeviceParams.Create(family);
			}
			base.AdaptToProtocol(family);
		}
	}
}
