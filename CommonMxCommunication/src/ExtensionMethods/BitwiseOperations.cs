using System;

namespace CommonMxCommunication.ExtensionMethods
{
    public static class BitwiseOperations
    {
        /// <summary>
        /// Masks all but the low numberOfBits bits. Example: 0xFF with 3 bits gives 0x07. A value
        /// of 8 keeps the whole byte.
        /// </summary>
        public static byte GetLowestNbits(this byte value, int numberOfBits)
        {
            if (numberOfBits > 8)
            {
                throw new ArgumentOutOfRangeException();
            }

            var mask = (1 << numberOfBits) - 1;
            return (byte)(value & mask);
        }

        /// <summary>
        /// Extracts bit range from byte. For example, byte 11111111 value with bits (0, 8) results in 11111111 value.
        /// </summary>
        /// <param name="value">Byte to use.</param>
        /// <param name="lowest">Lowest bit to use (Started from 0).</param>
        /// <param name="highest">Bit after the highest bit to use (Started from 0).</param>
        /// <returns>Value with selected bit range.</returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static int ValueFromRange(this byte value, byte lowest, byte highest)
        {
            // The result keeps its bit positions and is not shifted down. Example: 0b1011_0110
            // with (2, 5) gives 0b0001_0100.
            if (lowest > 8 || highest > 8 || lowest >= highest)
            {
                throw new ArgumentOutOfRangeException();
            }
            var res = 0;
            for (var i = lowest; i < highest; i++)
            {
                res |= 1 << i;
            }

            return res & value;
        }

        public static int ValueFromRange(this int value, byte lowest, byte highest)
        {
            // With highest equal to 32, the last loop step computes 1 << 31, which sets the sign
            // bit.
            if (lowest > 32 || highest > 32 || lowest >= highest)
            {
                throw new ArgumentOutOfRangeException();
            }

            var res = 0;
            for (var i = lowest; i < highest; i++)
            {
                res |= 1 << i;
            }

            return res & value;
        }

        public static int ValueFromRange(this short value, byte lowest, byte highest)
        {
            // The short is sign-extended before masking; only bits inside the range stay in the
            // result.
            if (lowest > 16 || highest > 16 || lowest >= highest)
            {
                throw new ArgumentOutOfRangeException();
            }

            var res = 0;
            for (var i = lowest; i < highest; i++)
            {
                res |= 1 << i;
            }

            return res & value;
        }
    }
}
