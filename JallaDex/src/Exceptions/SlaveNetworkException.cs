namespace JallaDex.Exceptions
{
    using System;
    using JallaDex.Message;

    /// <summary>
    /// Thrown when a slave device answers with an error frame; the frame's code, hash and address
    /// are exposed as properties.
    /// </summary>
    public class SlaveNetworkException : Exception
    {
        private readonly SlaveNetworkExceptionResponse _slaveNetworkExceptionResponse;

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public SlaveNetworkException() { }

        /// <summary>
        /// Создает экземпляр класса с указанным сообщением об ошибке
        /// </summary>
        /// <param name="message">Сообщение об ошибке</param>
        public SlaveNetworkException(string message) : base(message) { }

        /// <summary>
        /// Создает экземпляр класса с указанным сообщением об ошибке и ссылкой на внутреннее исключение, вызвавшее данное исключение
        /// </summary>
        /// <param name="message">Сообщение об ошибке</param>
        /// <param name="innerException">Исключение, вызвавшее данное исключение (если параметр innerException не равен null, текущее исключение создается в блоке catch, обрабатывающем внутреннее исключение)</param>
        public SlaveNetworkException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Создает экземпляр класса с указанным кадром сообщения об ошибке
        /// </summary>
        /// <param name="slaveNetworkExceptionResponse">Кадр сообщения об ошибке</param>
        internal SlaveNetworkException(SlaveNetworkExceptionResponse slaveNetworkExceptionResponse)
        {
            // Only this constructor requires a frame; the message overload accepts null and then
            // reports zeros.
            if (slaveNetworkExceptionResponse == null)
                throw new ArgumentNullException("slaveNetworkExceptionResponse");

            _slaveNetworkExceptionResponse = slaveNetworkExceptionResponse;
        }

        /// <summary>
        /// Создает экземпляр класса с указанным сообщением об ошибке и кадром сообщения об ошибке
        /// </summary>
        /// <param name="message">Сообщение об ошибке</param>
        /// <param name="slaveNetworkExceptionResponse">Кадр сообщения об ошибке</param>
        internal SlaveNetworkException(string message, SlaveNetworkExceptionResponse slaveNetworkExceptionResponse) : base(message)
        {
            _slaveNetworkExceptionResponse = slaveNetworkExceptionResponse;
        }

        /// <summary>
        /// Сообщение об ошибке с информацией о коде сообщения об ошибке, хеш и адресе slave-устройства, не принявшего корректный запрос.
        /// </summary>
        public override string Message
        {
            get
            {
                // The frame's own text is appended on a new line, so logs show both the message
                // and the device's reply.
                string responseDetails = _slaveNetworkExceptionResponse != null ? Environment.NewLine + _slaveNetworkExceptionResponse : String.Empty;
                return base.Message + responseDetails;
            }
        }

        /// <summary>
        /// Код ошибки slave-устройства.
        /// </summary>
        public byte NetworkErrorCode { get { return _slaveNetworkExceptionResponse == null ? (byte)0 : _slaveNetworkExceptionResponse.NetworkErrorCode; } }

        /// <summary>
        /// Хэш переданных имени параметра, который slave-устройство не понимает.
        /// </summary>
        public ushort ParameterHash { get { return _slaveNetworkExceptionResponse == null ? (ushort)0 : _slaveNetworkExceptionResponse.RequestParameterHash ?? 0; } }

        /// <summary>
        /// Адрес slave-устройства, не принявшего корректный запрос.
        /// </summary>
        public int Address { get { return _slaveNetworkExceptionResponse == null ? 0 : _slaveNetworkExceptionResponse.Address; } }
    }
}
