using OPCNet.Common.TypeData;
using OPCNet.Model.Configuration.Additional;

namespace OPCNet.Model.Configuration
{
	/// <summary>
	/// Узел связи: линия (последовательный порт, TCP, облако) и протокол, по которому опрашиваются его устройства.
	/// </summary>
	public class NodeElement : BaseElement
	{
		private TypeCommunicationProtocol _typeProtocol;
		private NodeInterfaceParams _interfaceParams = NodeInterfaceParams.Create(TypeCommunicationProtocol.ModbusRtu);

		/// <summary>
		/// Смена протокола даёт узлу параметры линии этого протокола (если прежние не подходят),
		/// а устройствам и тегам - параметры нового семейства протоколов; об этом сообщается уже после замены параметров.
		/// </summary>
		public TypeCommunicationProtocol TypeProtocol
		{
			get { return _typeProtocol; }
			set
			{
				if (!InterfaceParams.IsApplicable(value))
				{
					InterfaceParams = NodeInterfaceParams.Create(value);
				}
				AdaptToProtocol(value.ToFamily());
				Set(ref _typeProtocol, value);
			}
		}

		public NodeInterfaceParams InterfaceParams
		{
			get { return _interfaceParams; }
			set { Set(ref _interfaceParams, value); }
		}
	}
}
