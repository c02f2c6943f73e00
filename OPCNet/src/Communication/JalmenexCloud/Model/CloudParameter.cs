using OPCNet.Common.TypeData;

namespace OPCNet.Communication.JalmenexCloud.Model
{
	/// <summary>
	/// Параметр устройства в облаке; из него импортируется тег.
	/// </summary>
	public class CloudParameter : BaseCloudNode
	{
		public TypeAccessPermissions AccessPermissions { get; set; }

		/// <summary>
		/// Тип данных: ключ JalmenexCloudTypeValues.
		/// </summary>
		public int TypeDataValue { get; set; }
	}
}
