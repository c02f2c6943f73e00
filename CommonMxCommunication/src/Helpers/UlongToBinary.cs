/*
 * Formats an unsigned value as binary text, left-padded to a byte width and split into 4-bit
 * groups.
 */
using System;
using System.Text;

namespace CommonMxCommunication.Helpers
{
    internal static class UlongToBinary
    {
        internal static string Convert(ulong value, int size)
        {
            string binaryString = System.Convert.ToString((long)value, 2);
            var builder = new StringBuilder(binaryString);

            int regSize = size * 8;
            if (binaryString.Length < regSize)
            {
                builder.Insert(0, "0", regSize - binaryString.Length);
            }

            // Groups are cut from the right end: value 5 with size 1 gives "00000101", then "0000
            // 0101".
            for (int i = builder.Length - 4; i > 0; i -= 4)
            {
                builder.Insert(i, " ");
            }

            return builder.ToString();
        }
    }
}
