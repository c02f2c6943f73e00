/*
 * A device status message paired with an error level and compared by value. Two instances are
 * equal when both the level and the message match, and the hash combines the same two fields, with
 * a null message counted as zero.
 */
using System.Runtime.Serialization;

namespace Configurer.CommonObjects.DeviceInfoClasses
{
	[DataContract]
	public class AdditionalStatus
	{
		[DataMember]
		public ErrorLevel ErrorLevel { get; private set; }
		[DataMember]
		public string Message { get; private set; }

		public AdditionalStatus(ErrorLevel level, string message)
		{
			ErrorLevel = level;
			Message = message;
		}

		public override bool Equals(object obj)
		{
			var item = obj as AdditionalStatus;
			if(item == null) { return false; }

			return ErrorLevel == item.ErrorLevel && string.Equals(Message, item.Message);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				return ((int) ErrorLevel*397) ^ (Message != null ? Message.GetHashCode() : 0);
			}
		}
	}
}
