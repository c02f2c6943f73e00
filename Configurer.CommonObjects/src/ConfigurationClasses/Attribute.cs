using System.Runtime.Serialization;
using Configurer.CommonObjects.Properties;

namespace Configurer.CommonObjects.ConfigurationClasses
{
	/// <summary>
	///     Атрибут
	/// </summary>
	[DataContract]
	public sealed class Attribute
	{
		#region Private fields

		/// <summary>
		/// The value is serialised under the name Value through this field, so loading does not go
		/// through the setter and does not set IsChanged.
		/// </summary>
		[DataMember(Name = "Value")]
		private object _value;

		[DataMember(IsRequired = false)]
		private object _attributeDefaultValue;

		[DataMember(IsRequired = false)]
		private object _attributeMaxValue;

		[DataMember(IsRequired = false)]
		private object _attributeMinValue;
		#endregion

		public Attribute(string name, object value, AccessRights readWriteRights, ElementType attributeType)
		{
			Name = name;
			_value = value;
			AccessRights = readWriteRights;
			AttributeType = attributeType;
		}

		/// <summary>
		///     Права доступа
		/// </summary>
		[DataMember]
		public AccessRights AccessRights { get; private set; }

		/// <summary>
		///     Тип атрибута
		/// </summary>
		[DataMember]
		public ElementType AttributeType { get; private set; }

		/// <summary>
		///     Название атриубта
		/// </summary>
		[DataMember]
		public string Name { get; private set; }

		/// <summary>
		///     Значение атрибута
		/// </summary>
		public object Value
		{
			get { return _value; }
			set
			{
				// Any assignment, even of the same value, marks the attribute as changed; the
				// constructor and loading set the field and do not.
				_value = value;

				IsChanged = true;
			}
		}
		#region Methods

		/// <summary>
		///     Метод проверяет корректность параметров, возвращает последнее сообщение об ошибке, '' - если всё хорошо
		/// </summary>
		public string CheckForErrors()
		{
			// Always returns an empty string, meaning no error.
			return string.Empty;
		}
		#endregion

		/// <summary>
		///     Изменён ли атрибут относительно последнего сохранения
		/// </summary>
		public bool IsChanged { get; private set; }
	}
}
