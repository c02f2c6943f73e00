/*
 * Derives enum dimensions from a NodeProperty whose ValueSize counts bits. Both methods throw
 * ArgumentException for any type other than Enum.
 */
using System;
using CommonMxCommunication.DeviceStructs;

namespace CommonMxCommunication.ExtensionMethods
{
    public static class NodePropertyExtensions
    {
        /// <summary>
        /// Number of values that ValueSize bits can represent, for example 3 bits give 2^3 = 8.
        /// </summary>
        public static long EnumSize(this NodeProperty property)
        {
            if (property.ValueType != ValueTypes.Enum)
            {
                throw new ArgumentException($"{typeof(NodeProperty)} of {property.ValueType} in {nameof(EnumSize)}");
            }
            return (long) Math.Pow(2, property.ValueSize);
        }

        /// <summary>
        /// Bytes needed to hold ValueSize bits, rounded up, for example (9 + 7) / 8 = 2.
        /// </summary>
        public static int EnumLength(this NodeProperty property)
        {
            if (property.ValueType != ValueTypes.Enum)
            {
                throw new ArgumentException($"{typeof(NodeProperty)} of {property.ValueType} in {nameof(EnumSize)}");
            }
            return (int) ((property.ValueSize + 7) / 8);
        }
    }
}
