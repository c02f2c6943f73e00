/*
 * Holds a bit-mask value for the watch view, together with the number of bits needed to show the
 * parameter's MaxValue.
 */
using System;
using System.Linq;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Properties;
using Configurer.CommonObjects.ValueTypes;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

namespace FenleLix.Classes {
    public class WatchValueBitMask : WatchCommonAccessLibrary.IValue {
        public WatchValueBitMask(Parameter parameter) {
            // If MaxValue cannot be converted to ulong (text that is no number, a negative value,
            // or one too large), both ModelValue and MaxLength fall back to 0.
            try {
                ModelValue = parameter.Value;
                var maxAttr = parameter.Attributes.FirstOrDefault(atr => atr.Name == Descriptor.MaxValue);
                var maxValue = maxAttr?.Value;
                // NumberOfBits gives floor(log2(max)) + 1. For example, max 255 gives 8 bits and
                // 256 gives 9. A parameter without a MaxValue attribute gets 0.
                MaxLength = maxValue != null ? this.NumberOfBits(Convert.ToUInt64(maxValue)): 0;
            } catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException) {
                ModelValue = 0;
                MaxLength = 0;
            }
        }

        public WatchValueBitMask(int value, int length) {
            // The bits of the number are kept, so a negative int stands for a mask with bit 31 set.
            ModelValue = (ulong)(uint)value;
            MaxLength = length;
        }

        public object ModelValue { get; set; }

        public int MaxLength { get; }

        int NumberOfBits(UInt64 i) {
            return (int)Math.Truncate(Math.Log(i, 2) + 1);
        }

       
    }
}
