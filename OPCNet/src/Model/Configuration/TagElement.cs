/*
 * Holds a tag's configuration: enabled flag, access rights, protocol data type key and
 * protocol-specific parameters, with each setter going through the base Set. The protocol family
 * is read from the parameters, and AdaptToProtocol keeps the parameters and the type key
 * consistent when the tag moves to another protocol family.
 */
using Newtonsoft.Json;
using OPCNet.Common.TypeData;
using OPCNet.Model.Configuration.Additional;

namespace OPCNet.Model.Configuration
{
	/// <summary>
	/// Тег: значение устройства, которое сервер читает и (если разрешено) пишет.
	/// </summary>
	public class TagElement : BaseElement
	{
		private bool _enabled = true;
		private TypeAccessPermissions _accessPermissions = TypeAccessPermissions.ReadWrite;
		private int _typeDataValue;
		private TagParams _tagParams;

		public bool Enabled
		{
			get { return _enabled; }
			set { Set(ref _enabled, value); }
		}

		public TypeAccessPermissions AccessPermissions
		{
			get { return _accessPermissions; }
			set { Set(ref _accessPermissions, value); }
		}

		/// <summary>
		/// Тип данных: ключ таблицы типов протокола (ITypeValues).
		/// </summary>
		public int TypeDataValue
		{
			get { return _typeDataValue; }
			set { Set(ref _typeDataValue, value); }
		}

		public TagParams TagParams
		{
			get { return _tagParams; }
			set { Set(ref _tagParams, value); }
		}

		/// <summary>
		/// Derived from TagParams and left out of the JSON, so saved files keep only the
		/// parameters; a tag with no parameters counts as Modbus.
		/// </summary>
		[JsonIgnore]
		public TypeFamilyProtocol TypeFamilyProtocol => TagParams?.Family ?? TypeFamilyProtocol.Modbus;

		public override void AdaptToProtocol(TypeFamilyProtocol family)
		{
			// A null TagParams also differs from any family, so a tag without parameters gets
			// fresh ones; the same family leaves its settings untouched.
			if (TagParams?.Family != family)
			{
				TagParams = TagParams.Create(family);
				// The type key indexes the previous protocol's type table, so it is reset to 0
				// rather than carried into a table where it may name another type.
				TypeDataValue = 0;
			}
		}
	}
}
