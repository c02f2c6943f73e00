namespace JallaDex.Types
{
    /// <summary>
    /// Chooses how many bits of the frame carry the slave address.
    /// </summary>
    public enum AddressLengthType
    {
        /// <summary>
        /// Максимальный размер адреса slave-устройства - 256
        /// </summary>
        Bits8 = 0,

        /// <summary>
        /// Максимальный размер адреса slave-устройства - 2048
        /// </summary>
        Bits11 = 1
    }
}
