// Stand-in for the maker's string, method, address and retry helpers called by the parts.
using System;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Jalmenex.Common.Tools.Extensions
{
    public static class ExtensionsClass
    {
        /// <summary>
        /// Name of the calling method, filled in by the compiler.
        /// </summary>
        public static string GetCurrentMethodName([CallerMemberName] string methodName = "") => methodName;

        /// <summary>
        /// Replaces every occurrence of each of the given characters with the replacement text.
        /// </summary>
        public static string ReplaceAll(this string text, char[] characters, string replacement)
        {
            foreach (var character in characters)
            {
                text = text.Replace(character.ToString(), replacement);
            }

            return text;
        }

        /// <summary>
        /// The IPv4 address as a number, first octet highest: 192.168.0.1 gives 0xC0A80001.
        /// </summary>
        public static uint ToUint(this IPAddress address) =>
            BitConverter.ToUInt32(address.GetAddressBytes().Reverse().ToArray(), 0);

        public static IPAddress ChangeLastOctet(this IPAddress address, byte lastOctet)
        {
            var bytes = address.GetAddressBytes();
            bytes[bytes.Length - 1] = lastOctet;
            return new IPAddress(bytes);
        }
    }

    public static class Retry
    {
        /// <summary>
        /// Runs the action up to the given number of attempts, waiting the interval between them;
        /// the last failure is thrown.
        /// </summary>
        public static async Task<T> Do<T>(Func<Task<T>> action, TimeSpan interval, int attempts)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    return await action();
                }
                catch (Exception) when (attempt < attempts)
                {
                    await Task.Delay(interval);
                }
            }
        }
    }
}
