/*
 * Holds protocol constants shared by the messages: defaults for retries, request pacing and read
 * timeout, frame marker bytes, a symbol range, and frame size limits.
 */
namespace JallaDex
{
    internal static class Jalmenex
    {
        public const ushort NErrHash = 563;

        #region Default settings

        public const int DefaultRetries = 3;
        public const int DefaultWaitToNextRequestMilliseconds = 0;
        public const int DefaultReadTimeout = 1000;
        #endregion

        #region Frame comnmon

        public const byte StartFrameMarker = 35;
        public const byte EndFrameMarker = 13;
        public const byte AsciiSymbolLowRange = (byte)'G';
        public const byte AsciiSymbolHighRange = (byte)'V';

        /// <summary>
        /// Write messages reject data plus index bytes above this limit, so an indexed write
        /// carries at most 13 data bytes.
        /// </summary>
        public const int MaxDataFieldSize = 15;

        public const int MinFrameSize = 6;
        public const int MaxFrameSize = 21;

        #endregion
    }
}
