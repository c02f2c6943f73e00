namespace OPCNet.Communication.JalmenexCloud
{
	/// <summary>
	/// Учётная запись, которую пользователь ввёл по запросу NeedUserAuth.
	/// </summary>
	public class UserAuthParam
	{
		public string Login { get; set; }

		public string Pasword { get; set; }
	}
}
