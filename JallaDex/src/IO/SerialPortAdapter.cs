using System;
using System.IO.Ports;

namespace JallaDex.IO
{
    /// <summary>
    /// Класс определяет ресурсы ввода/вывода последовательного порта для устройства.
    /// </summary>
    public class SerialPortAdapter : IStreamResource
    {
        #region #. Constructors .#
        /// <summary>
        /// Создает экземпляр SerialPortAdapter.
        /// </summary>
        /// <param name="portNumber">Номер последовательного порта.</param>
        /// <param name="baudRate">Скорость подключения.</param>
        /// <param name="parity">Четность/нечетность данных.</param>
        /// <param name="dataBits">Битов данных.</param>
        /// <param name="stopBits">Стоп битов.</param>
        /// <exception cref="ArgumentException"><paramref name="portNumber"></paramref> Wrong port number.</exception>
        public SerialPortAdapter(int portNumber, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            // Port name is formed as "COM" plus the number, e.g. 3 gives "COM3".
            _serialPort = new SerialPort(string.Format("COM{0}", portNumber), baudRate, parity, dataBits, stopBits)
            {
                NewLine = NewLine
            };
            // One-second read timeout so a silent device produces a TimeoutException and a retry
            // rather than a hang.
            ReadTimeout = Jalmenex.DefaultReadTimeout;
        }

        /// <summary>
        /// Wraps a port configured by the caller; its timeouts are kept as they are and only
        /// NewLine is changed.
        /// </summary>
        public SerialPortAdapter(SerialPort serialPort)
        {
            // Throws NullReferenceException, not ArgumentNullException, on a null port.
            if (serialPort == null)
                throw new NullReferenceException("serialPort");
            _serialPort = serialPort;
            // NewLine affects only SerialPort's line methods; replies are read byte by byte up to
            // CR.
            _serialPort.NewLine = NewLine;
        }
        #endregion

        /// <summary>
        /// Разделитель строк.
        /// </summary>
        private const string NewLine = "\r\n";

        /// <summary>
        /// Объект для последовательного подключения.
        /// </summary>
        private SerialPort _serialPort;

        /// <summary>
        /// Значение, указывающее, срабатывание события превышенного таймаута чтения.
        /// По умолчанию InfiniteTimeout – время таймаута не ограничено.
        /// </summary>
        public int ReadTimeout
        {
            get => _serialPort.ReadTimeout;
            set => _serialPort.ReadTimeout = value;
        }

        /// <summary>
        /// Значение, указывающее, срабатывание события превышенного таймаута записи.
        /// По умолчанию InfiniteTimeout – время таймаута не ограничено.
        /// </summary>
        public int WriteTimeout
        {
            get => _serialPort.WriteTimeout;
            set => _serialPort.WriteTimeout = value;
        }

        #region IStreamResource methods

        public void Open()
        {
            _serialPort.Open();
        }

        public void Close()
        {
            _serialPort.Close();
        }

        /// <summary>
        /// Читает данные из порта в синхронном режиме.
        /// </summary>
        /// <param name="buffer">Буфер для чтения.</param>
        /// <param name="offset">Смещение в буфере.</param>
        /// <param name="count">Количество читаемых байт.</param>
        public int Read(byte[] buffer, int offset, int count)
        {
            return _serialPort.Read(buffer, offset, count);
        }

        /// <summary>
        /// Записывает данные в порт в синхронном режиме.
        /// </summary>
        /// <param name="buffer">Буфер для записи.</param>
        /// <param name="offset">Смещение в буфере.</param>
        /// <param name="count">Количество записывыемых байт.</param>
        public void Write(byte[] buffer, int offset, int count)
        {
            _serialPort.Write(buffer, offset, count);
        }

        // ReSharper disable once ConvertToAutoPropertyWhenPossible
        public bool IsOpened => _serialPort.IsOpen;

        /// <summary>
        /// Discards data from the serial driver's receive buffer.
        /// </summary>
        public void DiscardInBuffer()
        {
            _serialPort.DiscardInBuffer();
        }

        #endregion

        #region IDispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        // ReSharper disable once UnusedParameter.Local
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // The port is disposed, and so closed, only from Dispose(); afterwards every
                    // member that uses it throws.
                    _serialPort?.Dispose();
                    _serialPort = null;
                }
            }
            _disposed = true;
        }
        private bool _disposed;

        #endregion
    }
}
