/*
 * Turns four device bytes into an IPAddress and back, reversing the byte order both ways so the
 * device's last byte becomes the first octet. ValueType always reports unsigned 32.
 */
using System;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;

namespace CommonMxCommunication.Converters
{
    [DataContract]
	public class IpAddressConverter : BaseSimpleTypeConverter
	{
	    public override object Convert(byte[] rawValue)
	    {
	        return new IPAddress(rawValue.Reverse().ToArray());
	    }

	    public override byte[] ConvertBack(object value)
	    {
	        return ((IPAddress)value).GetAddressBytes().Reverse().ToArray();
	    }

	    public override string ValueType
	    {
            get { return $"{Properties.Resources.UnsignedValueType} 32"; }
	    }
	}
}
