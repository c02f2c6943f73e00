namespace FenleLix.Tools
{
    /// <summary>
    /// How devices are looked up on the network.
    /// </summary>
    public enum NetworkSearchMode
    {
        /// <summary>
        /// Сканирование
        /// </summary>
        Scan,

        /// <summary>
        /// Поиск устройства по серийному номеру
        /// </summary>
        Find
    }
}
