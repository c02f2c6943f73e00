/*
 * Picks the IModbusValueConverter for a node from the parameter's element type, sized by the
 * node's ValueSize. Most converters get only the size. The fixpoint and enum converters also get
 * the node, and the enum one also gets the shared container string collection. The IP and raw
 * converters take neither. Each call makes a new converter.
 */
using System;
using CommonMxCommunication.Converters;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Interfaces;
using Configurer.CommonObjects.ConfigurationClasses;

namespace CommonMxCommunication.Factories
{
    /// <summary>
    /// Picks the converter of a node's value by the parameter's element type and the node's value size.
    /// </summary>
    public static class ConverterFactory
    {
        public static IModbusValueConverter GetConverter(ElementType elementType, Node node)
        {
            // The size is read before the switch, so every type reads node.Property even when its
            // converter ignores the size.
            var size = (int)node.Property.ValueSize;
            switch (elementType)
            {
                case ElementType.Unsigned:
                    return new UnsignedModbusConverter(size);
                case ElementType.Signed:
                    return new SignedModbusConverter(size);
                case ElementType.Float:
                    return new FloatModbusConveter(size);
                case ElementType.Fixpoint:
                    return new FixPointConverter(size, node);
                case ElementType.Enum:
                    return new EnumConverter(node, ContainerStringCollection.Strings);
                case ElementType.String:
                    return new StringConverter(size);
                case ElementType.DateTime:
                    // A date keeps only the day of the same seconds count.
                    return node.Property.ValueType == ValueTypes.Date ? new DateConveter(size) : new DateTimeConveter(size);
                case ElementType.Time:
                    return new TimeConverter(size);
                case ElementType.Ip:
                    return new IpAddressConverter();
                case ElementType.Raw:
                    return new StreamConveter();
                default:
                    // An element type without a case here throws instead of getting a default
                    // converter.
                    throw new ArgumentOutOfRangeException(nameof(elementType), elementType, null);
            }
        }
    }
}
