/*
 * A validator that accepts every value, including null, and never sets LastErrorMessage, so it
 * stays null.
 */
using System;
using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace Configurer.CommonObjects.DataValidators
{
	[DataContract]
	public class LinkedValueValidator : IValidator
	{
		[IgnoreDataMember]
		private Random _rand = new Random();

		public bool Validate(object value)
		{
			return true;
		}

		public string LastErrorMessage { get; private set; }
	}
}
