/*
 * Creates T with its parameterless constructor and fills it from a received frame; parse errors
 * from Initialize propagate.
 */
using JallaDex.Types;

namespace JallaDex.Message
{
    public static class JalmenexMessageFactory
    {
        public static T CreateJalmenexMessage<T>(AddressLengthType addressType, bool indexed, byte[] frame) where T : IJalmenexMessage, new()
        {
            var message = new T();
            message.Initialize(addressType, indexed, frame);
            return message;
        }
    }
}
