/*
 * Abstracts a port that can be opened and closed, read and written in byte ranges, and have its
 * input buffer discarded, with an open flag and read and write timeouts.
 */
namespace JallaDex.IO
{
    using System;

    public interface IStreamResource : IDisposable
    {
        /// <summary>
        /// Открыть порт.
        /// </summary>
        void Open();

        /// <summary>
        /// Закрыть порт.
        /// </summary>
        void Close();

        bool IsOpened { get; }

        int Read(byte[] buffer, int offset, int count);
        void Write(byte[] buffer, int offset, int count);

        void DiscardInBuffer();

        int ReadTimeout { get; set; }
        int WriteTimeout { get; set; }
    }
}
