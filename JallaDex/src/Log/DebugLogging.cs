namespace JallaDex.Log
{
    using System;
    using NLog;

    using Log = NLog.ILogger;

    /// <summary>
    /// Класс записи отладочных сообщений в существующий NLog-логгер
    /// </summary>
    internal class DebugLogging : IDebugLogging
    {
        private readonly Log _nLog;

        /// <summary>
        /// Конструктор для записи отладочных сообщений в существующий NLog-логгер
        /// </summary>
        /// <param name="nLog">NLog-логгер</param>
        public DebugLogging(Log nLog)
        {
            // A logger is required because Error calls it without a null check.
            if (nLog == null)
                throw new ArgumentNullException("nLog");

            _nLog = nLog;
        }

        /// <summary>
        /// Отключает логирование
        /// </summary>
        public bool Disable { get; set; }

        /// <summary>
        /// Записывает ошибку в отладочном лог-файле
        /// </summary>
        /// <typeparam name="T">Тип сообщения</typeparam>
        /// <param name="value">Описание ошибки</param>
        public void Error<T>(T value)
        {
            // When Disable is set, errors are dropped silently rather than passed to NLog.
            if (!Disable)
                _nLog.Error(value);
        }
    }
}
