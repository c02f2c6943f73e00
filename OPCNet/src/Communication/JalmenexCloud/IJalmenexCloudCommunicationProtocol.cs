using System;
using System.Collections.Generic;
using OPCNet.Communication.JalmenexCloud.Model;

namespace OPCNet.Communication.JalmenexCloud
{
	/// <summary>
	/// Облачный сервис для импорта дерева устройства: вход пользователя и устройства учётной записи.
	/// </summary>
	public interface IJalmenexCloudCommunicationProtocol
	{
		/// <summary>
		/// Нужны логин и пароль: их нет или сервис их не принял. Ответ - вызов Authentication.
		/// </summary>
		event EventHandler NeedUserAuth;

		void Authentication(string login, string password);

		/// <summary>
		/// Устройства учётной записи: Id - идентификатор устройства в облаке, ChildNodes - его группы и параметры.
		/// </summary>
		IEnumerable<CloudGroup> GetDevices();
	}
}
