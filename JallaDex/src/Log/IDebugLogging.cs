namespace JallaDex.Log
{
    /// <summary>
    /// Error sink that callers can switch off at run time through Disable.
    /// </summary>
    public interface IDebugLogging
    {
        /// <summary>
        /// Отключает логирование
        /// </summary>
        bool Disable { get; set; }

        /// <summary>
        /// Записывает ошибку в отладочном лог-файле
        /// </summary>
        /// <typeparam name="T">Тип сообщения</typeparam>
        /// <param name="value">Описание ошибки</param>
        void Error<T>(T value);
    }
}
