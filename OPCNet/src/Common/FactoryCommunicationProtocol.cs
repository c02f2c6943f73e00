/*
 * Creates the communication protocol object for a node from its protocol type and interface
 * parameters, and picks the matching set of type values for a node. GetInstance switches on the
 * protocol, casts the parameters to the class that protocol needs and passes them to a private
 * creator. The three serial protocols take the same port settings, Modbus TCP takes an address and
 * port, and the cloud protocol combines the node's login with the service URL from the injected
 * settings. Unknown protocol values end in an ArgumentException.
 */
using System;
using OPCNet.Common;
using OPCNet.Common.Interfaces;
using OPCNet.Common.TypeData;
using OPCNet.Communication;
using OPCNet.Communication.Logging.Interfaces;
using OPCNet.Communication.Modbus;
using OPCNet.Communication.Jalmenex;
using OPCNet.Communication.JalmenexCloud;
using OPCNet.Model.Configuration;
using OPCNet.Model.Configuration.Additional;

namespace OPCNet.Common
{
	/// <summary>
	/// Фабрика для работы с интерфейсом связи с контроллером (RS232/485 и пр).
	/// </summary>
	public class FactoryCommunicationProtocol : IFactoryCommunicationProtocol
	{
		#region private readonly fileds 

		private readonly IAppSettings _settings;

		#endregion

		#region Constructor

		public FactoryCommunicationProtocol(IAppSettings settings)
		{
			// Checked here because the cloud protocol reads its service URL from these settings
			// when it is created.
			if (settings == null) throw new ArgumentNullException(nameof(settings));
			_settings = settings;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// The type of nodeInterfaceParams must match the protocol: serial params for RTU, ASCII
		/// and Jalmenex, TCP params for Modbus TCP, cloud params for JalmenexCloud.
		/// </summary>
		public ICommunicationProtocol GetInstance(IPackageLogging logging, TypeCommunicationProtocol typeProtocol, 
			NodeInterfaceParams nodeInterfaceParams)
		{
			if (logging == null) throw new ArgumentNullException(nameof(logging));

			// A parameters object of the wrong class surfaces as an InvalidCastException from the
			// cast below, not as the ArgumentException of the default branch. A null one passes
			// the cast and fails when its members are read.
			switch (typeProtocol)
			{
				case TypeCommunicationProtocol.ModbusRtu:
					return CreateModbusRtuProtocol(logging, (NodeInterfaceSerialParams) nodeInterfaceParams);

				case TypeCommunicationProtocol.ModbusAscii:
					return CreateModbusAsciiProtocol(logging, (NodeInterfaceSerialParams) nodeInterfaceParams);

				case TypeCommunicationProtocol.ModbusTcp:
					return CreateModbusTcpProtocol(logging, (NodeInterfaceModbusTcpParams)nodeInterfaceParams);

				case TypeCommunicationProtocol.Jalmenex:
					return CreateJalmenexProtocol(logging, (NodeInterfaceSerialParams) nodeInterfaceParams);

				case TypeCommunicationProtocol.JalmenexCloud:
					return CreateJalmenexCloudProtocol(logging, (NodeInterfaceJalmenexCloudParams)nodeInterfaceParams);

				default:
					throw new ArgumentException("An invalid format: " + typeProtocol);
			}
		}

		#endregion

		#region Private methods
		
		private ICommunicationProtocol CreateModbusRtuProtocol(IPackageLogging logging,
			NodeInterfaceSerialParams nodeCfg)
		{
			return new ModbusRtuCommunicationProtocol(logging, nodeCfg.Port, (int) nodeCfg.BaudRate, nodeCfg.Parity, (int) nodeCfg.DataBits, 
				nodeCfg.StopBits);
		}

		private ICommunicationProtocol CreateModbusAsciiProtocol(IPackageLogging logging, 
			NodeInterfaceSerialParams nodeCfg)
		{
			return new ModbusAsciiCommunicationProtocol(logging, nodeCfg.Port, (int) nodeCfg.BaudRate, nodeCfg.Parity, (int) nodeCfg.DataBits,
				nodeCfg.StopBits);
		}

		private ICommunicationProtocol CreateJalmenexProtocol(IPackageLogging logging, NodeInterfaceSerialParams nodeCfg)
		{
			return new JalmenexCommunicationProtocol(logging, nodeCfg.Port, (int) nodeCfg.BaudRate, nodeCfg.Parity, (int) nodeCfg.DataBits,
				nodeCfg.StopBits);
		}

		private ICommunicationProtocol CreateJalmenexCloudProtocol(IPackageLogging logging, NodeInterfaceJalmenexCloudParams nodeCfg)
		{
			// The URL comes from the application settings, so all cloud nodes share one service
			// endpoint and differ only in login and password.
			return new JalmenexCloudCommunicationProtocol(logging, _settings.JalmenexCloudUrl, nodeCfg.Login, nodeCfg.Psw);
		}

		private ICommunicationProtocol CreateModbusTcpProtocol(IPackageLogging logging, NodeInterfaceModbusTcpParams nodeCfg)
		{
			return new ModbusTcpCommunicationProtocol(logging, nodeCfg.Address, nodeCfg.Port);
		}

		/// <summary>
		/// All three Modbus variants, serial and TCP alike, share ModbusTypeValues. Each call
		/// returns a new instance.
		/// </summary>
		public ITypeValues GetProtocolTypeValues(NodeElement nodeCfg)
		{
			switch (nodeCfg.TypeProtocol)
			{
				case TypeCommunicationProtocol.ModbusRtu:
				case TypeCommunicationProtocol.ModbusAscii:
				case TypeCommunicationProtocol.ModbusTcp:
					return new ModbusTypeValues();

				case TypeCommunicationProtocol.Jalmenex:
					return new JalmenexTypeValues();

				case TypeCommunicationProtocol.JalmenexCloud:
					return new JalmenexCloudTypeValues();

				default:
					throw new ArgumentException("An invalid format: " + nodeCfg.TypeProtocol);
			}
		}

		#endregion
	}
}
