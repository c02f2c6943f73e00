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
            // At 8 bytes the double result cannot be cast back to long exactly, so the constant is
            // returned instead.
            if (byteCount >= 8)
            {
                return long.MaxValue;
            }

            // For 2 bytes: 2^15 - 1 = 32767.
            return (long)(Math.Pow(2, byteCount * 8 - 1) - 1);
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
            // At 8 bytes 2^64 - 1 cannot be held exactly in a double, so the constant is returned
            // instead.
            if (byteCount >= 8)
            {
                return ulong.MaxValue;
            }

            // For 2 bytes: 2^16 - 1 = 65535.
            return (ulong) (Math.Pow(2, byteCount * 8) - 1);
        }
    }
}
