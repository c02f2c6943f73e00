using System;
using System.Collections.Generic;
using System.Linq;
using Configurer.CommonObjects.ConfigurationClasses;

namespace Configurer.CommonObjects.Exceptions
{
	/// <summary>
	///     Запись отклонена: значения этих параметров не прошли проверку
	/// </summary>
	public class ParameterErrorValueException : Exception
	{
		public ParameterErrorValueException(IEnumerable<Parameter> parameters)
			: base("Invalid values: " + string.Join(", ", parameters.Select(parameter => parameter.Name)))
		{
		}
	}
}
