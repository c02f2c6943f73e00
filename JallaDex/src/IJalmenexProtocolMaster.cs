namespace JallaDex
{
    using System;
    using System.IO.Ports;
    using JallaDex.IO;
    using JallaDex.Log;
    using JallaDex.Types;

    public interface IJalmenexProtocolMaster : IDisposable
    {
        /// <summary>
        /// Отключает логирование
        /// </summary>
        bool DisableLogging { get; set; }

        JalmenexTransport Transport { get; }

        IPackageLogger PackageLogger { get; }

        /// <summary>
        /// Opens the port for this master; the logger is optional and is used for frame tracing.
        /// </summary>
        void OpenSerialPort(int portNumber, int baudRate, Parity parity, int dataBits, StopBits stopBits, IPackageLogger logging = null);
        void CloseSerialPort();

        /// <summary>
        /// Записывает данные в регистр slave-устройства.
        /// </summary>
        /// <param name="address">Адрес</param>
        /// <param name="addressLength">Длина адреса</param>
        /// <param name="parameterName">Строка содержащая имя записываемого параметра</param>
        /// <param name="dataField">15 байт - данные, записываемые в регистр.
        /// <remarks>Уже в метод передачи транспортному уровню добваляются: контрольная сумма, стартовый и конечный байты.</remarks>
        /// </param>
        /// <param name="parameterIndex"></param>
        /// <exception cref="SlaveNetworkException">Slave-устройство не принимает запрос</exception>
        /// <exception cref="JalmenexTransportException">К моменту передачи один или несколько байт отсутствуют в порту</exception>
        /// <exception cref="ArgumentException">size of data or dataField exceeds 15 or size of parameterName exceeds 2</exception>
        void JalmenexWrite(int address, AddressLengthType addressLength, string parameterName, byte[] dataField, ushort? parameterIndex = null);

        /// <summary>
        /// Читает данные из регистра slave-устройства.
        /// </summary>
        /// <param name="address">Адрес</param>
        /// <param name="addressLength">Длина адреса</param>
        /// <param name="parameterName">Строка содержащая имя записываемого параметра</param>
        /// <param name="parameterIndex">Индекса первого элемента в блоке данных, на который накладывается запись/чтение</param>
        /// <returns>Массив байт с данными в соответствующих регистрах</returns>
        /// <exception cref="SlaveNetworkException">Slave-устройство не понимает запрос</exception>
        /// <exception cref="JalmenexTransportException">К моменту передачи один или несколько байт отсутствуют в порту</exception>
        /// <exception cref="ArgumentException">Size of parameterName exceeds 2</exception>
        byte[] JalmenexRead(int address, AddressLengthType addressLength, string parameterName, ushort? parameterIndex = null);
    }
}
