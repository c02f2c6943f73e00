using System;
using System.Text;

namespace JallaDex.Utility
{
    /// <summary>
    /// Контрольная сумма, хэш имени параметра и ASCII-кодирование кадра (полубайт в букву от 'G' до 'V').
    /// </summary>
    public static class JalmenexUtility
    {
        private const ushort Crc16Polynomial = 0x1021;

        /// <summary>
        /// CRC16 кадра, старший бит первым, начальное значение 0.
        /// </summary>
        public static ushort JalmenexCrc16(byte[] data)
        {
            ushort crc = 0;
            foreach (var b in data)
            {
                crc ^= (ushort)(b << 8);
                for (var i = 0; i < 8; i++)
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ Crc16Polynomial) : (ushort)(crc << 1);
            }
            return crc;
        }

        /// <summary>
        /// Хэш имени параметра - CRC16 его ASCII-байт.
        /// </summary>
        public static ushort GetParmameterNameHash(this string parameterName)
        {
            if (parameterName == null)
                throw new ArgumentNullException("parameterName");
            return JalmenexCrc16(Encoding.ASCII.GetBytes(parameterName));
        }

        /// <summary>
        /// Каждый байт передается двумя символами: старший полубайт, затем младший.
        /// </summary>
        public static byte[] GetAsciiBytes(byte[] data)
        {
            var result = new byte[data.Length * 2];
            for (var i = 0; i < data.Length; i++)
            {
                result[2 * i] = (byte)(Jalmenex.AsciiSymbolLowRange + (data[i] >> 4));
                result[2 * i + 1] = (byte)(Jalmenex.AsciiSymbolLowRange + (data[i] & 15));
            }
            return result;
        }

        /// <summary>
        /// 16-битное значение передается старшим байтом вперед.
        /// </summary>
        public static byte[] GetAsciiBytes(ushort value)
        {
            return GetAsciiBytes(new[] { (byte)(value >> 8), (byte)value });
        }

        /// <summary>
        /// Обратное преобразование; символ вне диапазона 'G'..'V' или нечетная длина - ошибка кадра.
        /// </summary>
        public static byte[] AsciiToBytes(string ascii)
        {
            if (ascii.Length % 2 != 0)
                throw new FormatException(ascii);
            var result = new byte[ascii.Length / 2];
            for (var i = 0; i < ascii.Length; i++)
            {
                var c = ascii[i];
                if (c < Jalmenex.AsciiSymbolLowRange || c > Jalmenex.AsciiSymbolHighRange)
                    throw new FormatException(ascii);
                result[i / 2] = (byte)((result[i / 2] << 4) | (c - Jalmenex.AsciiSymbolLowRange));
            }
            return result;
        }
    }

    public static class Extensions
    {
        /// <summary>
        /// Строка ресурсов библиотеки по имени ключа; null, если ключа нет.
        /// </summary>
        public static string GetResource(string name)
        {
            return Properties.Resources.ResourceManager.GetString(name, Properties.Resources.Culture);
        }
    }
}
