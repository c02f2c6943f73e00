/*
 * Carries the outcome of reading or writing parameters: which parameters were updated, which
 * failed, an overall status and a message.
 */
using System.Collections.Generic;
using System.Linq;
using Configurer.CommonObjects.ConfigurationClasses;

namespace Configurer.CommonObjects.CommunicationClasses
{
	/// <summary>
	///     Результат чтения или записи параметров
	/// </summary>
	public class ReadWriteResult
	{
		/// <summary>
		/// The short form means full success: no failed parameters, Success status and an empty
		/// message.
		/// </summary>
		public ReadWriteResult(IEnumerable<Parameter> updatedParameters)
			: this(updatedParameters, Enumerable.Empty<Parameter>(), ReadWriteStatus.Success, string.Empty)
		{
		}

		public ReadWriteResult(IEnumerable<Parameter> updatedParameters, IEnumerable<Parameter> failedParameters, ReadWriteStatus status, string message)
		{
			// ToList copies both sequences, so later changes to a lazy or mutable source do not
			// reach the result; a null sequence throws here.
			UpdatedParameters = updatedParameters.ToList();
			FailedParameters = failedParameters.ToList();
			Status = status;
			Message = message;
		}

		public IReadOnlyList<Parameter> UpdatedParameters { get; }
		public IReadOnlyList<Parameter> FailedParameters { get; }
		public ReadWriteStatus Status { get; }

		/// <summary>
		/// Why parameters failed; empty on success.
		/// </summary>
		public string Message { get; }
	}
}
