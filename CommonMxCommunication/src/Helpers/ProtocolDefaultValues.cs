/*
 * Supplies the zero value for each protocol value type, boxed as the .NET type those values use,
 * with both date types defaulting to the protocol's base date.
 */
using System;
using CommonMxCommunication.Converters;
using CommonMxCommunication.DeviceStructs;
using Configurer.CommonObjects.ValueTypes;

namespace CommonMxCommunication.Helpers
{
    public static class ProtocolDefaultValues
    {
        public static readonly DateTime BaseProtocolDate = new DateTime(2000, 1, 1);

        public static object GetDefaultValue(ValueTypes type, CommonMxCommunication.Interfaces.IModbusValueConverter converter)
        {
            switch (type)
            {
                case ValueTypes.Float:
                    return (decimal)0;
                case ValueTypes.Signed:
                    return (long)0;
                case ValueTypes.FixPointFloat:
                    // Only this case uses the converter, which must be a FixPointConverter so the
                    // zero keeps its point position; any other converter makes the cast throw.
                    return new FixPoint(0, ((FixPointConverter) converter).PointPosition);
                case ValueTypes.Unsigned:
                // Stream values share the unsigned default.
                case ValueTypes.Stream:
                    return (ulong)0;
                case ValueTypes.DateTime:
                case ValueTypes.Date:
                    return BaseProtocolDate;
                case ValueTypes.Time:
                    return new TimeSpan();
                case ValueTypes.String:
                    return string.Empty;
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }
    }
}
