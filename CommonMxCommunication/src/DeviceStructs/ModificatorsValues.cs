/*
 * Maps the header codes of node modificators to the fixed length of their value and to a localized
 * display name. Headers 0x00 to 0x0C carry an entry in both lookups. Headers 0x80 to 0x82 and 0x90
 * (node names) and 0x06 to 0x08 (default, maximum and minimum value) only have display names, so
 * asking for their length throws. ParameterFactory uses these constants to pick modificators out
 * of a node and to name its minimum and maximum attributes.
 */
using System;

namespace CommonMxCommunication.DeviceStructs
{
    public static class ModificatorsValues
    {
        /// <summary>
        /// The node-name headers sit at 0x80 and above, outside the 0x00 to 0x0C range that the
        /// other headers use.
        /// </summary>
        public const int NodeNameDeafult = 0x80;
        
        public const int NodeNameEn = 0x81;
        
        public const int NodeNameRu = 0x82;
        
        public const int NodeNameEmbedView = 0x90;
        
        /// <summary>
        /// Default, maximum and minimum headers have no entry in GetModificatorLenght.
        /// ParameterFactory passes their values to a converter instead of reading a fixed width.
        /// </summary>
        public const int DefaultValue = 0x06;

        public const int MaxValue = 0x08;

        public const int MinValue = 0x07;

        /// <summary>
        /// From here on, each header code is paired with a constant holding the fixed value length
        /// that GetModificatorLenght returns for it.
        /// </summary>
        public const int AccessRights = 0x00;

        public const int AccessRightsLenght = 1;

        public const int JalmenexHashName = 0x01;

        public const int JalmenexHashNameLenght = 4;

        public const int ParameterIndex = 0x02;

        public const int ParameterIndexLenght = 2;

        public const int ModbusRegister = 0x03;

        public const int ModbusRegisterLenght = 2;

        public const int Password = 0x04;

        public const int PasswordLenght = 2;

        public const int FixPointPosition = 0x05;

        public const int FixPointPositionLenght = 1;

        public const int DesiredView = 0x09;

        public const int DesiredViewLenght = 1;

        /// <summary>
        /// The length of 2 matches the two bytes that ParameterFactory.GetSuffix reads as a UInt16
        /// index into ContainerStringCollection.Strings.
        /// </summary>
        public const int StringValueNumber = 0x0A;

        public const int StringValueNumberLenght = 2;

        public const int CodesysChannel = 0x0B;

        public const int CodesysChannelLenght = 1;

        public const int ConfigAccessRights = 0x0C;

        public const int ConfigAccessRightsLength = 2;


        /// <summary>
        /// Returns the fixed value length for a fixed-size header, for example 4 for
        /// JalmenexHashName (0x01). Any header without a length constant throws
        /// ArgumentOutOfRangeException, and that includes the node-name, default, maximum and
        /// minimum headers.
        /// </summary>
        public static int GetModificatorLenght(int header)
        {
            switch (header)
            {
                case AccessRights:
                    return AccessRightsLenght;
                case JalmenexHashName:
                    return JalmenexHashNameLenght;
                case ParameterIndex:
                    return ParameterIndexLenght;
                case ModbusRegister:
                    return ModbusRegisterLenght;
                case Password:
                    return PasswordLenght;
                case FixPointPosition:
                    return FixPointPositionLenght;
                case DesiredView:
                    return DesiredViewLenght;
                case StringValueNumber:
                    return StringValueNumberLenght;
                case CodesysChannel:
                    return CodesysChannelLenght;
                case ConfigAccessRights:
                    return ConfigAccessRightsLength;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Covers every header in this class. Node-name headers and fixed-size headers resolve to
        /// strings from this assembly's resources. Default, maximum and minimum resolve to
        /// descriptor strings from Configurer.CommonObjects. An unknown code throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string GetModificatorHumanReadableName(int header)
        {
            switch (header)
            {
                case NodeNameDeafult:
                    return Properties.Resources.NodeNameDeafultModificator;
                case NodeNameEn:
                    return Properties.Resources.NodeNameEnModificator;
                case NodeNameRu:
                    return Properties.Resources.NodeNameRuModificator;
                case NodeNameEmbedView:
                    return Properties.Resources.NodeNameEmbedViewModificator;
                case DefaultValue:
                    return Configurer.CommonObjects.Properties.Descriptor.DefaultValue;
                case MaxValue:
                    return Configurer.CommonObjects.Properties.Descriptor.MaxValue;
                case MinValue:
                    return Configurer.CommonObjects.Properties.Descriptor.MinValue;
                case AccessRights:
                    return Properties.Resources.AccessRightsModificator;
                case JalmenexHashName:
                    return Properties.Resources.JalmenexHashNameModificator;
                case ParameterIndex:
                    return Properties.Resources.ParameterIndexModificator;
                case ModbusRegister:
                    return Properties.Resources.ModbusRegisterModificator;
                case Password:
                    return Properties.Resources.PasswordModificator;
                case FixPointPosition:
                    return Properties.Resources.FixPointPositionModificator;
                case DesiredView:
                    return Properties.Resources.PreferedViewModificator;
                case StringValueNumber:
                    return Properties.Resources.StringValueNumberModificator;
                case CodesysChannel:
                    return Properties.Resources.CodesysChannelModificator;
                case ConfigAccessRights:
                    return Properties.Resources.ConfigAccessRightsModificator;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
