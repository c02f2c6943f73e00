/*
 * Holder of two lists of string triples, a main list and an additional one with its own title. The
 * constructor stores the given lists as they are, and the properties are get-only.
 */
using System;
using System.Collections.Generic;
using Jalmenex.Configuration;

namespace Configurer.CommonObjects.Services
{
	public class DeviceInfo
	{
		public DeviceInfo(IReadOnlyList<Tuple<string, string, string>> mainInfo,
			              IReadOnlyList <Tuple<string, string, string>> additionalInfo, string additionalInfoTitle)
		{
			MainInfo = mainInfo;
			AdditionalInfo = additionalInfo;
			AdditionalInfoTitle = additionalInfoTitle;
		}

		public IReadOnlyList<Tuple<string, string, string>> MainInfo { get; }
		public IReadOnlyList<Tuple<string, string, string>> AdditionalInfo { get; }
		public string AdditionalInfoTitle { get; }
	}
}
