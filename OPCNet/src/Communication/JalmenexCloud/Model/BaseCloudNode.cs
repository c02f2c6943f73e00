namespace OPCNet.Communication.JalmenexCloud.Model
{
	/// <summary>
	/// Узел дерева устройства в облаке: группа или параметр.
	/// </summary>
	public abstract class BaseCloudNode
	{
		/// <summary>
		/// Идентификатор в облаке (устройства - DeviceJalmenexCloudParams.ExtId, параметра - TagJalmenexCloudParams.ExtId).
		/// </summary>
		public int Id { get; set; }

		public string Name { get; set; }
	}
}
