/*
 * Parameter holds one configurable value with its type, access rights, attributes, options,
 * communication settings and an optional validator, and it raises ValueChanged and StatusChanged.
 * User edits go through the Value setter, which validates the value, sets ErrorStatus or
 * EditedStatus and marks IsChanged. Values read from a device go through UpdateValueFromDevice,
 * which validates but clears IsChanged and any earlier status. The status is not serialised and is
 * rebuilt from IsValueError after loading. ParameterTypeEquality compares two parameters by shape,
 * and Clone copies one without its parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.DataValidators;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.ValueTypes;
using Jalmenex.Configuration;

namespace Configurer.CommonObjects.ConfigurationClasses
{
	/// <summary>
	///     Class, описывающий параметр, который попадает в конфигурацию
	///     Параметры, которые необходимо конфигурировать, разделённые на группы и описанные этим классом
	/// </summary>
	[DataContract(IsReference = true)]
	public class Parameter : ICloneable
	{
		#region Private fields

		[DataMember]
		private object _value;

		private bool _isValueError;
		[DataMember]
		private readonly IValidator _validator;
		/// <summary>
		/// The status is left out of serialisation; OnDeserialized restores only an ErrorStatus.
		/// </summary>
		private IStatus _status;

		#endregion

		public Parameter(string name,
						 AccessRights readWriteRights,
						 ElementType parameterType,
						 IEnumerable<Attribute> attributes,
						 IEnumerable<IOption> options,
						 IParametersCommunication comParams,
						 object value,
						 ParameterCatalogue parent,
						 IValidator validator = null,
						 ElementDesiredView desiredView = ElementDesiredView.Default,
						 string suffix = "",
						 bool isOperative = false,
						 Guid? id = default(Guid?))
		{
			AccessRights = readWriteRights;
			ParameterType = parameterType;
			DesiredView = desiredView;
			Name = name;
			Suffix = suffix;
			CommunicationParameters = comParams;
			// Options are copied into a new list, so later changes to the caller's sequence are
			// not seen here; Attributes keeps the caller's sequence.
			Options = new List<IOption>(options);
			Attributes = attributes;
			_value = value;
			_validator = validator;
			IsOperative = isOperative;
			Parent = parent;
			// A missing or empty id gets a fresh Guid. Clone passes its own Id, so a copy keeps
			// the same identity.
			Id = (id == null || id == Guid.Empty) ? Guid.NewGuid() : id.Value;
		}

		#region Properties

		/// <summary>
		///     Атрибуты параметра
		/// </summary>
		[DataMember]
		public IEnumerable<Attribute> Attributes { get; private set; }

		/// <summary>
		///     Это операитивный параметр?
		/// </summary>
		[DataMember]		
		public bool IsOperative { get; private set; }

		/// <summary>
		///     Права доступа к параметру
		/// </summary>
		[DataMember]		
		public AccessRights AccessRights { get; private set; }

		/// <summary>
		///     Тип параметра
		/// </summary>
		[DataMember]		
		public ElementType ParameterType { get; private set; }

		/// <summary>
		///     Желаемая форма отображения параметра
		/// </summary>
		[DataMember]		
		public ElementDesiredView DesiredView { get; private set; }

		/// <summary>
		///     Имя параметра
		/// </summary>
		[DataMember]
		public string Name { get; private set; }

		/// <summary>
		/// Суффикс имени
		/// </summary>
		[DataMember]		
		public string Suffix { get; private set; }

		/// <summary>
		///  Родительская папка
		/// </summary>
		[DataMember]		
		public ParameterCatalogue Parent { get; private set; }

		/// <summary>
		/// Значение параметра
		/// </summary>
		public object Value
		{
			get { return _value; }
			set
			{
				// This uses object.Equals, so assigning an equal value changes nothing and raises
				// no event; for example, a new EnumValue with the same list and selection counts
				// as equal.
				if(!Equals(_value, value))
				{
					_value = value;
					OnValueChanged();

					// Without a validator, IsValueError and ErrorText keep their earlier values,
					// so an older error still leads to ErrorStatus.
					if(_validator != null)
					{
						IsValueError = !_validator.Validate(value);
						ErrorText = _validator.LastErrorMessage;
					}

					if(IsValueError)
					{
						Status = new ErrorStatus();
					}
					else
					{
						Status = new EditedStatus();
						// IsChanged is set only for a valid edit; a rejected value is stored but
						// does not count as a change.
						IsChanged = true;
					}
				}
			}
		}
				
		/// <summary>
		/// Ошибка в значении параметра?
		/// </summary>
		[DataMember]		
		public bool IsValueError
		{
			get { return _isValueError; }
			set
			{
				// Clearing the flag also clears ErrorText, so setting it to false leaves no stale
				// message.
				_isValueError = value;
				if(!value)
				{
					ErrorText = string.Empty;
				}
			}
		}

		/// <summary>
		/// Текст ошибки значания параметра 
		/// </summary>
		[DataMember]		
		public string ErrorText { get; private set; }
		
		/// <summary>
		///     Коммуникационные параметры
		/// </summary>
		[DataMember]		
		public IParametersCommunication CommunicationParameters { get; private set; }

		/// <summary>
		///     Уникальный идентификатор параметра
		/// </summary>
		[DataMember]		
		public Guid Id { get; private set; }

		/// <summary>
		///     Список выбранных опций параметра
		/// </summary>
		[DataMember]		
		public IEnumerable<IOption> Options { get; private set; }

		/// <summary>
		///     Полное имя параметра
		/// </summary>
		public string FullName
		{
			// Joins the parent's full name and this name with a dot. When the parent's full name
			// is empty, TrimStart drops the leading dot, so "" and "Speed" give "Speed".
			get { return String.Format("{0}.{1}", Parent.FullName, Name).TrimStart('.'); }
		}

		/// <summary>
		///     Изменён ли параметр относительно последнего сохранения
		/// </summary>
		public bool IsChanged { get; set; }

		/// <summary>
		/// Текущий статус параметра
		/// </summary>
		[IgnoreDataMember]
		public IStatus Status
		{
			get
			{
				return _status;
			}
			set
			{
				_status = value;
				OnStatusChanged();
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Stores a value read from the device outside the edit path: IsChanged becomes false and
		/// any earlier status is dropped, while validation still runs.
		/// </summary>
		public void UpdateValueFromDevice(object value)
		{
			var valueHaveChanged = !Equals(_value, value);
			_value = value;
			var status = _status;
			// The old status is cleared through the field, so no event fires here; the event is
			// raised further down if a status was removed or an error text remains.
			_status = null;
			IsChanged = false;

			if(_validator != null)
			{
				IsValueError = !_validator.Validate(value);
				ErrorText = _validator.LastErrorMessage;
				if(IsValueError)
				{
					Status = new ErrorStatus();
				}
			}

			if(status != null || !string.IsNullOrEmpty(ErrorText))
			{
				OnStatusChanged();
			}

			if(valueHaveChanged)
			{
				OnValueChanged();
			}
		}

		/// <summary>
		/// Checks that two parameters share a shape rather than a value: equal communication
		/// settings, type, attribute count and validator, and for enums the same number of options.
		/// </summary>
		public bool ParameterTypeEquality(Parameter otherParameter)
		{
			bool communicationTypeEquality = CommunicationParameters.Equals(otherParameter.CommunicationParameters);
			bool parameterTypeEquality = ParameterType == otherParameter.ParameterType;
			if(parameterTypeEquality && ParameterType == ElementType.Enum)
			{
				var enumValueThis = (Value as EnumValue);
				var enumValueOther = (otherParameter.Value as EnumValue);
				// If neither value is an EnumValue, both counts are null and compare as equal.
				parameterTypeEquality = enumValueThis?.ElementPossibleValues.Count == enumValueOther?.ElementPossibleValues.Count;
			}

			bool parameterAttributesCountEquality =
				Attributes.Count() == otherParameter.Attributes.Count();

			bool parameterValidatorsEquality = 
				_validator?.Equals(otherParameter._validator) ?? otherParameter._validator == null;

			return communicationTypeEquality && parameterTypeEquality && 
			       parameterAttributesCountEquality && parameterValidatorsEquality;
		}

		#region Events

		[field: NonSerialized]
		public event EventHandler StatusChanged;

		public void OnStatusChanged()
		{
			StatusChanged?.Invoke(this, new EventArgs());
		}

		[field: NonSerialized]
		public event EventHandler ValueChanged;

		public void OnValueChanged()
		{
			ValueChanged?.Invoke(this, new EventArgs());
		}
		#endregion

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			// Only the error state survives loading; an edited status is not restored.
			if(IsValueError)
			{
				Status = new ErrorStatus();
			}
		}
		#endregion

		public override string ToString()
		{
			return $"{Name} -> {base.ToString()}";
		}

		public object Clone()
		{
			// The copy has no parent and shares the Attributes, validator, communication settings
			// and value object. Its status, error flag, IsChanged and event handlers start empty.
			return new Parameter(Name, AccessRights, ParameterType, Attributes, Options, CommunicationParameters, Value, null, _validator, DesiredView, Suffix, IsOperative, Id);
		}
	}
}
