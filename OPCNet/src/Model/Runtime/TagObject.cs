using System;
using OPCNet.Model.Configuration;

namespace OPCNet.Model.Runtime
{
	/// <summary>
	/// Тег работающего сервера: последнее прочитанное значение и время его получения.
	/// </summary>
	public class TagObject : BaseObject
	{
		private object _value;
		private DateTime _timeStamp;
		private bool _isValid;

		public TagObject(TagElement config)
			: base(config)
		{
			Config = config;
		}

		public TagElement Config { get; }

		public bool Enabled => Config.Enabled;

		public object Value
		{
			get { return _value; }
			set { Set(ref _value, value); }
		}

		public DateTime TimeStamp
		{
			get { return _timeStamp; }
			set { Set(ref _timeStamp, value); }
		}

		/// <summary>
		/// Значение получено последним опросом (false - устройство не ответило).
		/// </summary>
		public bool IsValid
		{
			get { return _isValid; }
			set { Set(ref _isValid, value); }
		}
	}
}
