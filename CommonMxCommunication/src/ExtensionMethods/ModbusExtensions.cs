/*
 * Converts between byte arrays and 16-bit Modbus registers and swaps bytes or words inside
 * registers. Input with an odd byte count is padded with one trailing zero byte before it is
 * paired.
 */
using System;
using System.Linq;

namespace CommonMxCommunication.ExtensionMethods
{
    public static class ModbusExtensions
    {
        /// <summary>
        /// Swaps each pair of bytes, so {1,2,3} becomes {2,1,0,3}. When the length is even, the
        /// caller's own array is swapped in place and then returned. When it is odd, a padded copy
        /// is swapped instead.
        /// </summary>
        public static byte[] ModbusByteSwapping(this byte[] value)
        {
            if (value.Length % 2 != 0)
            {
                var valueToConvert = value.ToList();
                valueToConvert.Add(0);
                value = valueToConvert.ToArray();
            }
            for (int i = 0; i < value.Length; i += 2)
            {
                byte temp = value[i];
                value[i] = value[i + 1];
                value[i + 1] = temp;
            }
            return value;
        }

        /// <summary>
        /// Packs every two bytes into one ushort in the machine byte order. On a little-endian host
        /// {0x01,0x02,0x03} is padded and gives {0x0201, 0x0003}.
        /// </summary>
        public static ushort[] ToModbusUshorts(this byte[] value)
        {
            if (value.Length % 2 != 0)
            {
                value = value.Concat(new byte[1]).ToArray();
            }
            ushort[] modbusRegisters = new ushort[value.Length / 2];
            for (int i = 0; i < modbusRegisters.Length; i++)
            {
                modbusRegisters[i] = BitConverter.ToUInt16(value, i * 2);
            }
            return modbusRegisters;
        }

        /// <summary>
        /// Writes out two bytes per register in the machine byte order, reversing ToModbusUshorts
        /// except for any padding byte.
        /// </summary>
        public static byte[] FromModbusUshorts(this ushort[] value)
        {
            byte[] result = new byte[0];
            for (int i = 0; i < value.Length; i++)
            {
                result = result.Concat(BitConverter.GetBytes(value[i])).ToArray();
            }
            return result;
        }

        /// <summary>
        /// Swaps adjacent registers in place. An array of zero or one register is left as it is,
        /// and any other odd count throws ArgumentException.
        /// </summary>
        private static void WordSwap(ushort[] registers)
        {
            if (registers.Length == 0 || registers.Length == 1)
            {
                return;
            }
            if (registers.Length % 2 != 0)
            {
                throw new ArgumentException("The number of registers is not a multiple of 2");
            }
            for (int i = 0; i < registers.Length; i += 2)
            {
                ushort firstValue = registers[i];
                registers[i] = registers[i + 1];
                registers[i + 1] = firstValue;
            }
        }
    }
}
