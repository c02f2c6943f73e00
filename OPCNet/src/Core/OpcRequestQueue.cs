/*
 * Holds pending tag writes in arrival order under one lock. Writes are added at the end, and each
 * polling thread takes only the entries whose tag belongs to its own device.
 */
using System.Collections.Generic;
using System.Linq;
using OPCNet.Communication;
using OPCNet.Model.Runtime;

namespace OPCNet.Core
{
	/// <summary>
	/// Очередь записей в теги; её разбирают потоки опроса, каждый - для своих устройств.
	/// </summary>
	public class OpcRequestQueue : IOpcRequestQueue
	{
		private readonly List<(TagObject Tag, object Value)> _writes = new List<(TagObject, object)>();

		public void Write(TagObject tag, object value)
		{
			lock (_writes)
			{
				_writes.Add((tag, value));
			}
		}

		public bool TryTakeWrite(ICommunicationDevice device, out TagObject tag, out object value)
		{
			lock (_writes)
			{
				// The first match is the oldest write for that device, so one device's writes go
				// out in the order they arrived. Repeated writes to one tag are all kept and all
				// sent.
				var index = _writes.FindIndex(w => w.Tag.FindParent<DeviceObject>() == device);
				tag = index < 0 ? null : _writes[index].Tag;
				value = index < 0 ? null : _writes[index].Value;
				// The entry is removed only when one was found. When none is found, both out
				// values are null and the method returns false.
				if (index >= 0) _writes.RemoveAt(index);
				return index >= 0;
			}
		}
	}
}
