namespace JallaDex.Types
{
    /// <summary>
    /// The numeric values are the flag bit as sent in the frame, so they must not be renumbered.
    /// </summary>
    public enum RemoteRequestFlagType
    {
        /// <summary>
        /// Запись параметра в slave-устройство
        /// </summary>
        WriteRequestOrResponse = 0,

        /// <summary>
        /// Запрещено в команде чтения устанавливать флаг удаленного запроса равный «0»
        /// </summary>
        ReadRequest = 1
    }
}
