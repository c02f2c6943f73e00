using System;

namespace OPCNet.Communication
{
	/// <summary>
	/// Устройство (или сервис) ответило ошибкой; Code - её код, он показывается в состоянии устройства.
	/// </summary>
	public class CommunicationException : Exception
	{
		public CommunicationException(int code, string message, Exception innerException = null)
			: base(message, innerException)
		{
			Code = code;
		}

		public int Code { get; }
	}
}
