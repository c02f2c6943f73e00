/*
 * Exposes the running application's base folder and the version of the assembly that holds this
 * code.
 */
using System;
using System.Reflection;

namespace OPCNet.Common
{
	/// <summary>
	/// Сведения о запущенном приложении.
	/// </summary>
	public static class AppEnviroment
	{
		public static string ApplicationFolder => AppDomain.CurrentDomain.BaseDirectory;

		public static Version ApplicationVersionStruct => Assembly.GetExecutingAssembly().GetName().Version;
	}
}
