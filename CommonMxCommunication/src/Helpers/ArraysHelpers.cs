/*
 * Turns raw data into values: a pinned byte array into a marshalled struct, and hex text into
 * bytes.
 */
using System.Linq;
using System.Runtime.InteropServices;

namespace CommonMxCommunication.Helpers
{
    public static class ArraysHelpers
    {
        public static T ByteArrayToStructure<T>(byte[] bytes) where T: struct
        {
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            var structure = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            handle.Free();

            return structure;
        }

        public static byte[] StringToByteArray(this string hex)
        {
            // Parses each pair starting at an even index, so "0AFF" gives {0x0A, 0xFF}; odd-length
            // text throws when Substring runs past the end.
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => System.Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }
    }
}
