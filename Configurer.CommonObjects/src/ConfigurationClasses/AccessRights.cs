namespace Configurer.CommonObjects.ConfigurationClasses
{
	/// <summary>
	///     Права доступа к параметру, атрибуту или каталогу
	/// </summary>
	public enum AccessRights
	{
		/// <summary>
		/// No access at all.
		/// </summary>
		Deny,
		ReadOnly,
		WriteOnly,
		ReadWrite,
		/// <summary>
		/// Readable; writing needs the device password.
		/// </summary>
		ReadWriteByPassword,
		Hidden,
		/// <summary>
		/// Shown only through another element that it depends on.
		/// </summary>
		Dependent,
		OperatorWrite,
		ManufacturerWrite,
		TuningRead,
		TuningReadTuningWrite
	}
}
