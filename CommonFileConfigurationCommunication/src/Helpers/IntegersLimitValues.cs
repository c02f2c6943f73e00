using System;

namespace CommonFileConfigurationCommunication.Helpers
{
    /// <summary>
    /// Класс предельных значений для целочисленных типов размером от 1 до 8 байт.
    /// </summary>
    /// <remarks>
    /// В терминах C++ - класс для совместимости типов по этой статье
    /// https://en.cppreference.com/w/cpp/language/implicit_conversion
    ///  </remarks>
    class IntegersLimitValues
    {
        /// <summary>
        /// Получение максимального значения для знакового числа
        /// </summary>
        /// <param name="byteCount">Количество байт</param>
        /// <returns>Максимальное значение</returns>
        public static long GetSignedMaxValue(int byteCount)
        {
            // At 8 bytes the shift would run past the sign bit, so the constant is returned instead.
            if (byteCount >= 8)
            {
                return long.MaxValue;
            }

            // For 2 bytes: 2^15 - 1 = 32767.
            return (1L << (byteCount * 8 - 1)) - 1;
        }



        /// <summary>
        /// Получение минимального значения для знакового числа
        /// </summary>
        /// <param name="byteCount">Количество байт</param>
        /// <returns>Минимальное значение</returns> 
        public static long GetSignedMinValue(int byteCount)
        {
            // For 2 bytes: -2^15 = -32768; at 8 bytes -2^63 is exact in a double, so no special
            // case is needed.
            return (long)(-Math.Pow(2, byteCount * 8 - 1));
        }


        /// <summary>
        /// Получение максимального значения для беззнакового числа
        /// </summary>
        /// <param name="byteCount">Количество байт</param>
        /// <returns> Максимальное значение</returns> 
        public static ulong GetUnsignedMaxValue(int byteCount)
        {
            // At 8 bytes the shift would wrap to 1 << 0, so the constant is returned instead.
            if (byteCount >= 8)
            {
                return ulong.MaxValue;
            }

            // For 2 bytes: 2^16 - 1 = 65535.
            return (1UL << (byteCount * 8)) - 1;
        }
    }
}
