namespace CommonMxCommunication.Helpers
{
	public static class CrcGenerator
	{
		/// <summary>
		/// Reflected CRC over the data, bit by bit, from the given start value; the register is returned as it
		/// ends, with no final inversion.
		/// </summary>
		public static uint Compute(uint polynomial, uint seed, byte[] data)
		{
			var crc = seed;
			foreach (var b in data)
			{
				crc ^= b;
				for (var bit = 0; bit < 8; bit++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ polynomial : crc >> 1;
				}
			}

			return crc;
		}
	}
}
