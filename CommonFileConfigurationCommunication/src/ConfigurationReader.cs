/*
 * Builds a DeviceConfiguration from an XML file in one walk down from the root device element. The
 * device attributes fix the protocol and the address length, and the protocol flag is passed
 * through every catalogue to each parameter, where it picks either a Jalmenex place or a Modbus
 * place. Each parameter gets its type, a default size, a start value, new option instances, a
 * validator with read-only min and max attributes, and a converter chosen from its type and size.
 * Number, Value and Enum are the shared parsers. A malformed value, an unknown option, an unknown
 * enum name or an unknown register stops the whole read with an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Communications.JalmenexConverters;
using CommonFileConfigurationCommunication.Helpers;
using CommonFileConfigurationCommunication.Options;
using CommonFileConfigurationCommunication.Properties;
using CommonMxCommunication.Converters;
using CommonMxCommunication.Interfaces;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DataValidators;
using Configurer.CommonObjects.Interfaces;
using Jalmenex.Common.ModbusConfigurations.Communications;
using JallaDex.Types;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

namespace CommonFileConfigurationCommunication
{
    /// <summary>
    /// Reads a device configuration file. The file is XML: a device element (model, version,
    /// protocol ModbusRtu or Jalmenex, addressLength 8 or 11, firmware catalogue) holding nested
    /// catalogue elements (name, access) with parameter elements: name, type (Unsigned, Signed, Float,
    /// String, DateTime), size in bytes, access, value, min, max, view, suffix, options (OnlineCheck,
    /// ConflictCheck, Time, Info), and its place: register (holding, input, coil, discrete), address,
    /// count, littleEndian, littleEndianWords on Modbus; hash, index, channel on Jalmenex.
    /// </summary>
    public static class ConfigurationReader
    {
        /// <summary>
        /// Each name maps to a factory, so every parameter gets its own option instances; a name
        /// missing from this table makes the dictionary lookup throw.
        /// </summary>
        private static readonly Dictionary<string, Func<IOption>> OptionsByName = new Dictionary<string, Func<IOption>>
        {
            { "OnlineCheck", () => new OnlineCheckOption() },
            { "ConflictCheck", () => new ConflictCheckOption() },
            { "Time", () => new TimeServiceOption() },
            { "Info", () => new DeviceInfoOption() }
        };

        /// <summary>
        /// profileId is the identity hash that the device of this configuration answers with.
        /// </summary>
        public static void ReadMetaData(string path, out string profileId, out string model, out string version)
        {
            // The whole file is parsed even though only these three values are wanted.
            var configuration = ReadConfiguration(path);
            profileId = configuration.IdentityHash;
            model = configuration.Model;
            version = configuration.Version;
        }

        public static DeviceConfiguration ReadConfiguration(string path)
        {
            var device = XDocument.Load(path).Root;
            // Only the exact text Jalmenex selects that protocol; any other value, or none, reads
            // the file as Modbus.
            var isJalmenex = (string)device.Attribute("protocol") == "Jalmenex";
            // Only 11 gives 11-bit addresses; a missing attribute or any other number gives 8
            // bits.
            var addressLength = (int?)device.Attribute("addressLength") == 11 ? AddressLengthType.Bits11 : AddressLengthType.Bits8;
            var model = (string)device.Attribute("model");
            return new DeviceConfiguration(model, (string)device.Attribute("version"), isJalmenex, addressLength,
                (string)device.Attribute("firmware"), ReadCatalogue(device, model, null, 0, isJalmenex));
        }

        private static ParameterCatalogue ReadCatalogue(XElement element, string name, ParameterCatalogue parent, int index, bool isJalmenex)
        {
            // Catalogues carry no options, and their access is ReadWrite when the attribute is
            // absent.
            var catalogue = new ParameterCatalogue(name, new List<ParameterCatalogue>(), new List<Parameter>(), parent,
                Enumerable.Empty<IOption>(), Enum<AccessRights>(element, "access", AccessRights.ReadWrite), index);
            foreach (var child in element.Elements("catalogue"))
            {
                // The count before adding is the new child's position among its siblings, so the
                // third sub-catalogue gets index 2. Sub-catalogues are read before the parameters
                // of the same element.
                catalogue.SubCatalogues.Add(ReadCatalogue(child, (string)child.Attribute("name"), catalogue, catalogue.SubCatalogues.Count, isJalmenex));
            }

            foreach (var child in element.Elements("parameter"))
            {
                catalogue.Parameters.Add(ReadParameter(child, catalogue, isJalmenex));
            }

            return catalogue;
        }

        private static Parameter ReadParameter(XElement element, ParameterCatalogue parent, bool isJalmenex)
        {
            var name = (string)element.Attribute("name");
            var type = Enum(element, "type", ElementType.Unsigned);
            // Without a size attribute, a string takes 16 bytes, a signed or unsigned integer
            // takes 2, and a float or a date takes 4.
            var size = (int?)element.Attribute("size") ?? (type == ElementType.String ? 16 : type == ElementType.Signed || type == ElementType.Unsigned ? 2 : 4);
            var value = Value(type, (string)element.Attribute("value"));
            // Options are a space-separated list of names from the table above. Repeated spaces
            // are dropped, and an empty or missing attribute gives no options.
            var options = ((string)element.Attribute("options") ?? string.Empty)
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(option => OptionsByName[option]()).ToList();

            IValidator validator = null;
            var attributes = new List<Attribute>();
            // min and max are parsed with the parameter's own type, so for an Unsigned parameter
            // they are boxed ulong values that the casts below unbox as they are.
            object min = Value(type, (string)element.Attribute("min"));
            object max = Value(type, (string)element.Attribute("max"));
            // DateTime and any other type without a case here get no validator.
            switch (type)
            {
                case ElementType.Unsigned:
                    // A missing bound falls back to the range of the size: an Unsigned parameter
                    // of size 2 runs from 0 up to GetUnsignedMaxValue(2).
                    validator = new NumericValidator<ulong>((ulong)(min ?? 0UL), (ulong)(max ?? IntegersLimitValues.GetUnsignedMaxValue(size)));
                    break;
                case ElementType.Signed:
                    validator = new NumericValidator<long>((long)(min ?? IntegersLimitValues.GetSignedMinValue(size)), (long)(max ?? IntegersLimitValues.GetSignedMaxValue(size)));
                    break;
                case ElementType.Float:
                    // Float bounds default to the full decimal range.
                    validator = new NumericValidator<decimal>((decimal)(min ?? decimal.MinValue), (decimal)(max ?? decimal.MaxValue));
                    break;
                case ElementType.String:
                    validator = new BaseStringValidator(size);
                    break;
            }

            // Only a numeric validator's limits are shown. The attributes hold the bounds actually
            // in force, defaults included.
            if (validator is BaseNumericValidator limits)
            {
                attributes.Add(new Attribute(Resources.MinValue, limits.MinValue, AccessRights.ReadOnly, type));
                attributes.Add(new Attribute(Resources.MaxValue, limits.MaxValue, AccessRights.ReadOnly, type));
            }

            // A null place means the parameter is never exchanged with the device.
            var communication = isJalmenex ? JalmenexCommunication(element, type, size) : ModbusCommunication(element, type, size);
            // A parameter without a value attribute starts at its type's zero: 0 for numbers,
            // empty text for strings, and 1 January 2000 for dates. The view defaults to Default
            // and the suffix to empty text.
            return new Parameter(name, Enum(element, "access", AccessRights.ReadWrite), type, attributes, options, communication,
                value ?? Value(type, string.Empty), parent, validator, Enum(element, "view", ElementDesiredView.Default), (string)element.Attribute("suffix") ?? string.Empty);
        }

        /// <summary>
        /// A parameter with no register is kept in the configuration only.
        /// </summary>
        private static IParametersCommunication ModbusCommunication(XElement element, ElementType type, int size)
        {
            var register = (string)element.Attribute("register");
            if (register == null)
            {
                return null;
            }

            // Once a register is given, an address is required: a missing attribute makes Number
            // return null, and the cast then throws. Hex text such as 0x10 gives 16.
            var address = (ushort)Number((string)element.Attribute("address"));
            var bits = register == "coil" || register == "discrete";
            // Coils and discrete inputs default to one bit. Registers default to enough 16-bit
            // words for the size, rounding up: size 4 gives (4+1)/2 = 2, size 1 gives 1, and a
            // 16-byte string gives 8.
            var count = (ushort)(Number((string)element.Attribute("count")) ?? (bits ? 1 : (size + 1) / 2));
            // The byte and word order flags reach only the holding and input register
            // communications; coils and discrete inputs do not take them.
            var isLittleEndian = (bool?)element.Attribute("littleEndian") ?? false;
            var isLittleEndianWords = (bool?)element.Attribute("littleEndianWords") ?? false;
            IModbusValueConverter converter;
            // Unsigned, and any type not listed, share the unsigned converter.
            switch (type)
            {
                case ElementType.Signed:
                    converter = new SignedModbusConverter(size);
                    break;
                case ElementType.Float:
                    converter = new FloatModbusConveter(size);
                    break;
                case ElementType.String:
                    converter = new StringConverter(size);
                    break;
                case ElementType.DateTime:
                    converter = new DateTimeConveter(size);
                    break;
                default:
                    converter = new UnsignedModbusConverter(size);
                    break;
            }

            // The register text is matched exactly, case included; any other text is rejected with
            // the parameter's name and the text.
            switch (register)
            {
                case "holding":
                    return new ModbusHoldingRegistryCommunication(address, count, converter, isLittleEndian, isLittleEndianWords);
                case "input":
                    return new ModbusInputRegistersCommunication(address, count, converter, isLittleEndian, isLittleEndianWords);
                case "coil":
                    return new ModbusCoilsCommunication(address, count, converter);
                case "discrete":
                    return new ModbusDiscreteInputsCommunication(address, count, converter);
                default:
                    throw new InvalidDataException($"{Resources.ParameterConstructionError} {element.Attribute("name")}: {register}");
            }
        }

        private static IParametersCommunication JalmenexCommunication(XElement element, ElementType type, int size)
        {
            // Without a hash, the parameter has no place on a Jalmenex device.
            var hash = (string)element.Attribute("hash");
            if (hash == null)
            {
                return null;
            }

            IJalmenexValueConverter converter;
            switch (type)
            {
                case ElementType.Float:
                    converter = new JalmenexFloatConverter(size);
                    break;
                case ElementType.String:
                    converter = new JalmenexStringConverter();
                    break;
                case ElementType.DateTime:
                    converter = new ClkFrmConverter();
                    break;
                default:
                    // Unsigned, and any type not listed, share the integer converter, which is
                    // told by the flag whether the value is signed.
                    converter = new JalmenexIntegerConverter(size, type == ElementType.Signed);
                    break;
            }

            // The channel defaults to 0. The index is read as an int and then narrowed to ushort,
            // and it stays null when absent.
            return new JalmenexParameterCommunication(hash, (int?)element.Attribute("channel") ?? 0, (ushort?)(int?)element.Attribute("index"), converter);
        }

        /// <summary>
        /// A value of the parameter's type, in invariant culture; an empty text gives the type's zero,
        /// and no text gives null.
        /// </summary>
        private static object Value(ElementType type, string text)
        {
            // Keeping null apart from empty lets callers apply their own defaults to a missing
            // min, max or value, while an empty attribute gives a real zero.
            if (text == null)
            {
                return null;
            }

            var empty = text.Length == 0;
            switch (type)
            {
                case ElementType.Unsigned:
                    // Unsigned text may be hex through Number, so 0xFF gives 255; Signed and Float
                    // take decimal text only.
                    return empty ? 0UL : (ulong)Number(text);
                case ElementType.Signed:
                    return empty ? 0L : long.Parse(text, CultureInfo.InvariantCulture);
                case ElementType.Float:
                    return empty ? 0m : decimal.Parse(text, CultureInfo.InvariantCulture);
                case ElementType.DateTime:
                    // An empty date becomes midnight on 1 January 2000; other text is parsed in
                    // invariant culture.
                    return empty ? new DateTime(2000, 1, 1) : DateTime.Parse(text, CultureInfo.InvariantCulture);
                case ElementType.String:
                    return text;
                default:
                    // Any type without a case here stops the read, whichever caller passed it.
                    throw new InvalidDataException($"{Resources.ParameterConstructionError} {type}");
            }
        }

        /// <summary>
        /// Decimal, or hexadecimal after 0x.
        /// </summary>
        private static long? Number(string text)
        {
            if (text == null)
            {
                return null;
            }

            // The prefix is matched in any case, so 0x1A and 0X1A both give 26. Hex text takes no
            // sign, while decimal text may be negative.
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? long.Parse(text.Substring(2), NumberStyles.HexNumber)
                : long.Parse(text, CultureInfo.InvariantCulture);
        }

        private static T Enum<T>(XElement element, string attribute, T defaultValue) where T : struct
        {
            var text = (string)element.Attribute(attribute);
            // Parsing is case-sensitive and also accepts numeric text; an unknown name throws and
            // stops the read.
            return text == null ? defaultValue : (T)System.Enum.Parse(typeof(T), text);
        }
    }
}
