/*
 * Turns a device-tree Node into a configurable Parameter by reading the node's modificators.
 * GetParameter first builds the communication object from the Modbus register modificator. An enum
 * node then keeps only a converted default value. Any other node gets a default value, minimum and
 * maximum values, a validator built from those bounds, a unit suffix and a preferred display view.
 * When a modificator value is null, a default derived from the type is used, and the suffix text
 * comes from the shared ContainerStringCollection.Strings table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DataValidators;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ValueTypes;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Converters;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Helpers;
using CommonMxCommunication.Interfaces;
using CommonMxCommunication.Validators;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

namespace CommonMxCommunication.Factories
{
    public static class ParameterFactory
    {
        /// <summary>
        /// The caller's attributes list is modified: for non-enum, non-string nodes it receives the
        /// suffix attribute when one exists, then the minimum and maximum attributes. The options
        /// list is a new copy of parentOptions, so the parent's collection is not shared.
        /// </summary>
        public static Parameter GetParameter(string parameterName, ElementType elementType,
            Node node, List<Attribute> attributes,
            AccessRights accessRights,
            IModbusValueConverter conveter, bool isOperative, 
            ParameterCatalogue parent, IEnumerable<IOption> parentOptions)
        {
            var size = node.Property.ValueSize;
            IParametersCommunication paramCommunication = GetParametersCommunication(node.Index, node.Modificators, (int)size, node.Property.ValueType, conveter);
            List<IOption> options = new List<IOption>(parentOptions);
            if (node.Property.ValueType == ValueTypes.Enum)
            {
                // Enum path: the default value is decoded by ValueConverter against the node, not
                // by the supplied converter. No validator, bounds or suffix are attached, and the
                // view is always Default.
                NodeModificator enumOptModificator = node.Modificators.FirstOrDefault(mod => mod.Header == ModificatorsValues.DefaultValue);
                object defValue = ValueConverter.Convert(enumOptModificator.Value, node.Property.ValueType, node);
                return new Parameter(parameterName, accessRights, elementType, attributes, options, paramCommunication, defValue, parent, null, 
                    ElementDesiredView.Default, "", isOperative);
            }
            // Minimum and maximum are computed even for strings, because SelectValidator needs
            // them in its signature. For strings they are only discarded afterwards.
            object defaultValue = GetDefaultValue(node, conveter);
            Attribute minAttr = GetMinValue(node, conveter, elementType);
            Attribute maxAttr = GetMaxValue(node, conveter, elementType);
            // minAttr.Value and maxAttr.Value must be boxed as exactly the type that
            // SelectValidator unboxes for this elementType. For example, unsigned bounds must be
            // ulong, which is why DefaultMinValue returns 0ul.
            IValidator validator = SelectValidator(elementType, (int)size, minAttr.Value, maxAttr.Value);
            if (elementType != ElementType.String)
            {
                Attribute suffixAttribute = CreateSuffixAttribute(node.Modificators);
                if (suffixAttribute != null)
                {
                    attributes.Add(suffixAttribute);
                }
                attributes.Add(minAttr);
                attributes.Add(maxAttr);
            }
            return new Parameter(parameterName, accessRights, elementType, attributes, options, paramCommunication, defaultValue, parent, validator,
                GetDesiredView(node.Modificators, node.Property), GetSuffix(node.Modificators), isOperative);
        }

        /// <summary>
        /// Unboxing casts throw InvalidCastException when a bound is boxed as a different type. The
        /// String case ignores both bounds and limits the text to valueSize, while Enum, Ip and Raw
        /// get no validator (null).
        /// </summary>
        private static IValidator SelectValidator(ElementType valueType, int valueSize, object minValue, object maxValue)
        {
            switch (valueType)
            {
                case ElementType.Float:
                    return new NumericValidator<decimal>((decimal)minValue, (decimal)maxValue);
                case ElementType.Fixpoint:
                    return new NumericValidator<FixPoint>((FixPoint)minValue, (FixPoint)maxValue);
                case ElementType.Unsigned:
                    return new NumericValidator<ulong>((ulong)minValue, (ulong)maxValue);
                case ElementType.Signed:
                    return new NumericValidator<long>((long)minValue, (long)maxValue);
                case ElementType.DateTime:
                case ElementType.DateTimeCodesys:
                    return new NumericValidator<DateTime>((DateTime)minValue, (DateTime)maxValue);
                case ElementType.Time:
                    return new NumericValidator<TimeSpan>((TimeSpan)minValue, (TimeSpan)maxValue);
                case ElementType.String:
                    return new StringValidator(valueSize);
                default:
                    throw new ArgumentOutOfRangeException(nameof(valueType), valueType, null);
                case ElementType.Enum:
                case ElementType.Ip:
                case ElementType.Raw:
                    return null;
            }
        }

        /// <summary>
        /// String values are always shown as Text. Otherwise the first byte of the DesiredView
        /// modificator chooses the view. For example, byte 1 on an Unsigned property gives Hex, but
        /// on a Signed property it gives Default.
        /// </summary>
        private static ElementDesiredView GetDesiredView(IEnumerable<NodeModificator> modificators, NodeProperty property)
        {
            if (property.ValueType == ValueTypes.String)
            {
                return ElementDesiredView.Text;
            }
            NodeModificator desiredViewMod = modificators.FirstOrDefault(mod => mod.Header == ModificatorsValues.DesiredView);
            byte[] desiredViewInBytes = desiredViewMod.Value;
            if (desiredViewInBytes == null)
            {
                return ElementDesiredView.Default;
            }
            switch (desiredViewInBytes[0])
            {
                case 0:
                    return ElementDesiredView.Decimal;
                case 1:
                    if (property.ValueType != ValueTypes.Unsigned)
                    {
                        return ElementDesiredView.Default;
                    }
                    return ElementDesiredView.Hex;
                case 2:
                    if (property.ValueType != ValueTypes.Unsigned)
                    {
                        return ElementDesiredView.Default;
                    }
                    return ElementDesiredView.Binary;
                // Code 4 yields Ip only for an Unsigned property with ValueSize 4. Every other
                // code that is not handled falls back to Default.
                case 4:
                    if (property.ValueType != ValueTypes.Unsigned || property.ValueSize != 4)
                    {
                        return ElementDesiredView.Default;
                    }
                    return ElementDesiredView.Ip;
                default:
                    return ElementDesiredView.Default;
            }
        }

        /// <summary>
        /// Produces a read-only String attribute under the unit-of-measurement descriptor. It
        /// returns null for a blank suffix so that GetParameter can skip it.
        /// </summary>
        private static Attribute CreateSuffixAttribute(IEnumerable<NodeModificator> modificators)
        {
            string suffix = GetSuffix(modificators);
            if (!string.IsNullOrWhiteSpace(suffix))
            {
                return new Attribute(Configurer.CommonObjects.Properties.Descriptor.UnitOfMesurement, suffix,
                    AccessRights.ReadOnly, ElementType.String);
            }
            return null;
        }

        /// <summary>
        /// Any failure, such as a short byte array, a null Strings list or an index past the end of
        /// the list, ends in an empty string through the catch block.
        /// </summary>
        private static string GetSuffix(IEnumerable<NodeModificator> modificators)
        {
            try
            {
                NodeModificator numberModificator = modificators.FirstOrDefault(mod => mod.Header == ModificatorsValues.StringValueNumber);
                byte[] numberOfSuffixInBytes = numberModificator.Value;
                if (numberOfSuffixInBytes == null)
                {
                    return string.Empty;
                }
                // Reads the index in the machine byte order, so on a little-endian host the bytes
                // {0x03,0x00} select Strings[3].
                var number = BitConverter.ToUInt16(numberOfSuffixInBytes, 0);
                if (number > ContainerStringCollection.Strings.Count)
                {
                    return string.Empty;
                }
                return ContainerStringCollection.Strings[BitConverter.ToUInt16(numberOfSuffixInBytes, 0)];
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The default comes from the supplied converter. A null modificator value, or any
        /// exception during conversion, falls back to the protocol default for the value type.
        /// </summary>
        private static object GetDefaultValue(Node node, IModbusValueConverter conveter)
        {
            try
            {
                NodeModificator defaultValueModificator = node.Modificators.FirstOrDefault(mod => mod.Header == ModificatorsValues.DefaultValue);
                if (defaultValueModificator.Value == null)
                {
                    return ProtocolDefaultValues.GetDefaultValue(node.Property.ValueType, conveter);
                }
                return conveter.Convert(defaultValueModificator.Value);
            }
            catch (Exception)
            {
                return ProtocolDefaultValues.GetDefaultValue(node.Property.ValueType, conveter);
            }
        }

        /// <summary>
        /// Unlike GetDefaultValue, this method has no catch block, so a failing conversion
        /// propagates to GetParameter. The attribute name is the localized MaxValue display name.
        /// </summary>
        private static Attribute GetMaxValue(Node node, IModbusValueConverter conveter, ElementType elementType)
        {
            NodeModificator maximumModificator = node.Modificators.FirstOrDefault(mod => mod.Header == ModificatorsValues.MaxValue);
            object value = maximumModificator.Value != null ? conveter.Convert(maximumModificator.Value) : DefaultMaxValue((int)node.Property.ValueSize, elementType);
            return new Attribute(ModificatorsValues.GetModificatorHumanReadableName(ModificatorsValues.MaxValue), value,
                AccessRights.ReadOnly, elementType);
        }

        /// <summary>
        /// Supplies an upper bound derived from the type when the node has no maximum modificator.
        /// Dates add the largest unsigned value of dataSize to the protocol base date, read as
        /// seconds. Types with no case here return null.
        /// </summary>
        private static object DefaultMaxValue(int dataSize, ElementType elementType)
        {
            switch (elementType)
            {
                case ElementType.Signed:
                    return ValueConverter.GetSignedMaxValue(dataSize);
                case ElementType.Fixpoint:
                    return new FixPoint(ValueConverter.GetSignedMaxValue(dataSize), 0);
                case ElementType.Unsigned:
                case ElementType.Enum:
                    return ValueConverter.GetUnsignedMaxValue(dataSize);
                case ElementType.Float:
                    return decimal.MaxValue;
                case ElementType.DateTimeCodesys:
                case ElementType.DateTime:
                    return ProtocolDefaultValues.BaseProtocolDate.AddSeconds(ValueConverter.GetUnsignedMaxValue(dataSize));
                case ElementType.Time:
                    return TimeSpan.FromSeconds(ValueConverter.GetUnsignedMaxValue(dataSize));
                case ElementType.Ip:
                    return System.Net.IPAddress.Parse("255.255.255.254");
                default:
                    return null;
            }
        }

        /// <summary>
        /// Mirrors GetMaxValue for the MinValue modificator and its localized name.
        /// </summary>
        private static Attribute GetMinValue(Node node, IModbusValueConverter conveter, ElementType elementType)
        {
            NodeModificator minimumModificator = node.Modificators.FirstOrDefault(mod => mod.Header == ModificatorsValues.MinValue);
            object value = minimumModificator.Value != null ? conveter.Convert(minimumModificator.Value) : DefaultMinValue((int)node.Property.ValueSize, elementType);
            return new Attribute(ModificatorsValues.GetModificatorHumanReadableName(ModificatorsValues.MinValue), value,
                AccessRights.ReadOnly, elementType);
        }

        private static object DefaultMinValue(int dataSize, ElementType elementType)
        {
            switch (elementType)
            {
                case ElementType.Signed:
                    return ValueConverter.GetSignedMinValue(dataSize);
                case ElementType.Fixpoint:
                    return new FixPoint(ValueConverter.GetSignedMinValue(dataSize), 0);
                case ElementType.Unsigned:
                case ElementType.Enum:
                    // Returns a ulong literal so that the (ulong) unboxing in SelectValidator
                    // succeeds.
                    return 0ul;
                case ElementType.Float:
                    return decimal.MinValue;
                case ElementType.Time:
                    return TimeSpan.Zero;
                case ElementType.DateTime:
                case ElementType.DateTimeCodesys:
                    return ProtocolDefaultValues.BaseProtocolDate;
                case ElementType.Ip:
                    return System.Net.IPAddress.Parse("0.0.0.0");
                default:
                    return null;
            }
        }

        /// <summary>
        /// Without a Modbus register value, the communication object gets a null address and a null
        /// converter. Otherwise the supplied converter is passed through.
        /// </summary>
        private static IParametersCommunication GetParametersCommunication(int index, IEnumerable<NodeModificator> modificators, int valueLength, ValueTypes type, IModbusValueConverter conveter)
        {
            NodeModificator modModificator = modificators.FirstOrDefault(mod => mod.Header == ModificatorsValues.ModbusRegister);
            if (modModificator.Value == null)
            {
                return new ParameterCommunication(index, null, valueLength, type, null);
            }
            // The register address is decoded with the modificator's own size. Convert.ToUInt16
            // throws OverflowException above 65535.
            UnsignedModbusConverter converter = new UnsignedModbusConverter(modModificator.Size);
            ushort modbusAddress = Convert.ToUInt16(converter.Convert(modModificator.Value));
            return new ParameterCommunication(index, modbusAddress, valueLength, type,
                conveter);
        }
    }
}
