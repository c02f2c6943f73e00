/*
 * Holds an asynchronous command together with a name, an error message and an error title, all set
 * once in the constructor and read-only after that.
 */
using System;
using System.Threading.Tasks;

namespace Configurer.CommonObjects.Services
{ 
	public class AdditionalUpdateServiceCommand
	{
		public AdditionalUpdateServiceCommand(Func<Task> command, string commandName, string errorMessage, string errorTitle)
		{
			Command = command;
			CommandName = commandName;
			ErrorMessage = errorMessage;
			ErrorTitle = errorTitle;
		}

		public Func<Task> Command { get; }
		public string CommandName { get; }
		public string ErrorMessage { get; }
		public string ErrorTitle { get; }
	}
}
