/*
 * Sends one request frame over an IStreamResource and returns the parsed reply, retrying after
 * timeouts and after malformed or mismatched replies. UnicastMessage drives each exchange. Write
 * encodes the message with its CRC between start and end markers and writes it. ReadResponse
 * collects text up to the end marker through StreamResourceUtility.ReadLine and decodes it into
 * bytes. CreateResponse then builds a typed message and checks its CRC, and ValidateResponse
 * compares that message with the request. The raw received line is kept in _tempRxBytes between
 * ReadResponse and CreateResponse, so the reply can carry it for logging. A reply with the
 * network-error hash becomes a SlaveNetworkException and is not retried.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using JallaDex.Exceptions;
using JallaDex.Log;
using JallaDex.Message;
using JallaDex.Properties;
using JallaDex.Types;
using JallaDex.Utility;

namespace JallaDex.IO
{
    #region #. Declarations .#
    /// <summary>
    /// Класс предназначен для низкоуровневого обмена данными пакетами JalmenexMessage с устройством по интерфейсу RS485.
    /// </summary>
    public class JalmenexTransport : IDisposable
    {
        /// <summary>
        /// Leaves StreamResource and Logging null; only the other constructor attaches a stream.
        /// </summary>
        internal JalmenexTransport() { }

        public IPackageLogger Logging { get; private set; }

        /// <summary>
        /// Создает экземпляр JalmenexTransport.
        /// </summary>
        /// <param name="streamResource">Ресурс для ввода/вывода.</param>
        /// <param name="logging">Сервис логирования.</param>
        /// <exception cref="ArgumentException"><paramref name="streamResource"></paramref> is a null reference (Nothing in Visual Basic).</exception>
        internal JalmenexTransport(IStreamResource streamResource, IPackageLogger logging)
        {
            // Logging may be null; every log call in this class goes through ?., so a transport
            // without a logger still works.
            if (streamResource == null)
                throw new ArgumentNullException("streamResource");
            StreamResource = streamResource;
            Logging = logging;
        }

        /// <summary>
        /// Guards the write-then-read pair on the shared stream, so two UnicastMessage calls on one
        /// instance cannot interleave their frames.
        /// </summary>
        private readonly object _syncLock = new object();

        #region Properties

        internal IStreamResource StreamResource { get; private set; }

        /// <summary>
        /// Counts extra attempts after the first one, so a request is sent at most Retries + 1
        /// times.
        /// </summary>
        public int Retries { get; set; } = Jalmenex.DefaultRetries;

        /// <summary>
        /// Both timeouts are stored on the stream resource itself, not in this class.
        /// </summary>
        public int ReadTimeout
        {
            get { return StreamResource.ReadTimeout; }
            set { StreamResource.ReadTimeout = value; }
        }

        public int WriteTimeout
        {
            get { return StreamResource.WriteTimeout; }
            set { StreamResource.WriteTimeout = value; }
        }

        private int _waitToNextRequestMilliseconds;
        public int WaitToNextRequestMilliseconds
        {
            get { return _waitToNextRequestMilliseconds; }
            set
            {
                // Zero means no pause after a successful exchange.
                if (value < 0)
                    throw new ArgumentException(Resources.ArgumentExceptionWaitToNextRequestMilliseconds);
                _waitToNextRequestMilliseconds = value;
            }
        }

        #endregion

        #region #. Public methods .#

        /// <summary>
        /// Очищает содержимое буфера принятых данных.
        /// </summary>
        internal void DiscardInBuffer() { StreamResource.DiscardInBuffer(); }

        #endregion

        #region #. Private static methods .#

        private static void Sleep(int millisecondsTimeout)
        {
            Thread.Sleep(millisecondsTimeout);
        }

        #endregion

        #region #. IDisposable impl. .#

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the stream resource once and nulls it; later calls do nothing because _disposed
        /// is already set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing && StreamResource != null)
                {
                    StreamResource.Dispose();
                    StreamResource = null;
                }
            }
            _disposed = true;
        }
        private bool _disposed;

        #endregion

        #region #. Internal methods .#

        /// <summary>
        /// Each attempt writes the request and reads a reply under the lock, then validates, logs
        /// and pauses outside it. The request is written again on every retry, so the device may
        /// receive the same request more than once.
        /// </summary>
        internal virtual T UnicastMessage<T>(IJalmenexMessage message) where T : IJalmenexMessage, new()
        {
            IJalmenexMessage response = null;
            var attempt = 1;
            var done = false;
            do
            {
                try
                {
                    // An attempt that fails before its reply is read logs no frame, not the last one.
                    response = null;
                    lock (_syncLock)
                    {
                        Write(message);
                        // The first send is logged plainly; resends carry the retry text so the
                        // log shows which frames are repeats.
                        if (attempt == 1)
                        {
                            Logging?.LogWritePackage(message.TransportFrame, TypeMessageLogger.Info);
                        }
                        else
                        {
                            Logging?.LogWritePackage(Resources.Logging_RetriesAfterError, message.TransportFrame, TypeMessageLogger.Info);
                        }
                        bool notSuitable;
                        do
                        {
                            notSuitable = false;
                            // Passes the request's address length and whether it has an index, so
                            // the reply is parsed with the same layout as the request.
                            response = ReadResponse<T>(message.AddressLength, message.ParameterIndex.HasValue);
                            // CreateResponse returns this type whenever the reply's hash is the
                            // network-error hash, whatever T is.
                            var responseEx = response as SlaveNetworkExceptionResponse;
                            if (responseEx != null)
                            {
                                Logging?.LogReadPackage(string.Format(Resources.Logging_ResponseNErr, responseEx.NetworkErrorCode, responseEx), response.TransportFrame, TypeMessageLogger.Error);
                                throw new SlaveNetworkException(responseEx);
                            }
                            if (ShouldRetryResponse(message, response))
                            {
                                notSuitable = true;
                            }

                        } while (notSuitable);
                    }
                    
                    // A mismatched address or hash throws IOException here, which the catch below
                    // treats as retryable.
                    ValidateResponse(message, response);
                    Logging?.LogReadPackage(response.TransportFrame, TypeMessageLogger.Info);
                    if (WaitToNextRequestMilliseconds > 0)
                        Sleep(WaitToNextRequestMilliseconds);
                    done = true;
                }
                catch (SlaveNetworkException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Only these four exception types lead to another attempt; each failure is
                    // logged first, with the last reply frame when one was parsed.
                    if (ex is FormatException || ex is NotImplementedException || ex is TimeoutException || ex is IOException)
                    {
                        if (ex is TimeoutException)
                        {
                            Logging?.LogReadPackage(Resources.Logging_Timeout, TypeMessageLogger.Error);
                        }
                        else if (ex is IOException && ex.Message.ToUpper().Contains("CRC"))
                        {
                            Logging?.LogReadPackage(Resources.Logging_CrcError, response?.TransportFrame, TypeMessageLogger.Error);
                        }
                        else if (ex is IOException)
                        {
                            Logging?.LogReadPackage(Resources.Logging_ResponseNotMatch, response?.TransportFrame, TypeMessageLogger.Error);
                        }
                        else
                        {
                            Logging?.LogReadPackage(Resources.Logging_ResponseException, response?.TransportFrame, TypeMessageLogger.Error);
                        }
                        // attempt is compared before it is incremented. With Retries = 2, failures
                        // on attempts 1 and 2 give 1 > 2 and 2 > 2, both false, so the loop goes
                        // on. A failure on attempt 3 gives 3 > 2 and rethrows.
                        if (attempt++ > Retries)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        // Any other exception type leaves at once, without logging or retry.
                        throw;
                    }
                }
            } while (!done);

            // The cast holds because a reply that gets this far was built as T; a network-error
            // reply has already been thrown.
            return (T)response;
        }

        /// <summary>
        /// A reply must carry the same parameter hash and address as the request; request types
        /// that implement IJalmenexMessageRequest add their own checks.
        /// </summary>
        internal void ValidateResponse(IJalmenexMessage request, IJalmenexMessage response)
        {
            // The hash is compared first, so a reply for another parameter is reported as a hash
            // mismatch even if its address also differs.
            if (request.ParameterHash != response.ParameterHash)
                throw new IOException(string.Format(Resources.IOException_ResponseUnexpectedParameterHash, request.ParameterHash, response.ParameterHash));
            var requestAddress = request.Address;
            var responseAddress = response.Address;
            if (requestAddress != responseAddress)
                throw new IOException(string.Format(Resources.IOException_ResponseUnexpectedAddress, responseAddress, requestAddress));
            // Request types that do not implement IJalmenexMessageRequest get only the hash and
            // address checks.
            var message = request as IJalmenexMessageRequest;
            message?.ValidateResponse(response);
        }

        /// <summary>
        /// Проверяет, следует ли повторить чтение ответа.
        /// </summary>
        /// <param name="request">Запрос.</param>
        /// <param name="response">Ответ.</param>
        /// <returns>true, если следует повторить чтение; в противном случае — false.</returns>
        internal bool ShouldRetryResponse(IJalmenexMessage request, IJalmenexMessage response)
        {
            if (request.ParameterHash != response.ParameterHash)
                return false;
            return false;
        }

        internal void Write(IJalmenexMessage message)
        {
            // Drops unread input first, so bytes from an earlier, late reply are not taken as the
            // reply to this request.
            DiscardInBuffer();
            // Stores the exact bytes sent on the message, which the log calls in UnicastMessage
            // then use.
            message.TransportFrame = BuildMessageFrame(message);
            StreamResource.Write(message.TransportFrame, 0, message.TransportFrame.Length);
        }

        internal IJalmenexMessage CreateResponse<T>(AddressLengthType addressType, bool indexed, byte[] frame) where T : IJalmenexMessage, new()
        {
            // Bytes 2 and 3 of the decoded frame hold the parameter hash, high byte first. Reverse
            // puts them in the order BitConverter reads on a little-endian machine, so 0x12, 0x34
            // gives 0x1234.
            var parameterHash = BitConverter.ToUInt16((frame.Skip(2).Take(2)).Reverse().ToArray(), 0);
            IJalmenexMessage response;
            if (parameterHash == Jalmenex.NErrHash)
                response = JalmenexMessageFactory.CreateJalmenexMessage<SlaveNetworkExceptionResponse>(addressType, indexed, frame);
            else
                response = JalmenexMessageFactory.CreateJalmenexMessage<T>(addressType, indexed, frame);
            // Depends on _tempRxBytes from the preceding ReadResponse call, so CreateResponse must
            // run right after it, as ReadResponse<T> does.
            response.TransportFrame = _tempRxBytes;
            ushort calcCrc;
            ushort respCrc;
            // A failed check throws IOException; UnicastMessage recognises it as a CRC error by
            // the exception message.
            if (!ChecksumsMatch(response, frame, out calcCrc, out respCrc))
                throw new IOException(string.Format(Resources.IOException_Crc, calcCrc, respCrc));
            return response;
        }

        internal bool ChecksumsMatch(IJalmenexMessage message, byte[] messageFrame, out ushort calcCrc, out ushort respCrc)
        {
            // The CRC is computed over the frame rebuilt from the parsed fields, not over the
            // received bytes.
            calcCrc = JalmenexUtility.JalmenexCrc16(message.MessageFrame);
            // The received CRC is the last two bytes of the decoded frame, high byte first.
            respCrc = BitConverter.ToUInt16(messageFrame.Skip(messageFrame.Length - 2).Take(2).Reverse().ToArray(), 0);
            return calcCrc == respCrc;
        }

        internal byte[] BuildMessageFrame(IJalmenexMessage message)
        {
            var messageFrame = message.MessageFrame;
            var asciiMessageFrame = JalmenexUtility.GetAsciiBytes(messageFrame);
            var asciiCrc = JalmenexUtility.GetAsciiBytes(JalmenexUtility.JalmenexCrc16(messageFrame));
            // Capacity is the two marker bytes plus the encoded body and the encoded CRC.
            var ms = new MemoryStream(2 + asciiMessageFrame.Length + asciiCrc.Length);
            ms.WriteByte(Jalmenex.StartFrameMarker);
            ms.Write(asciiMessageFrame, 0, asciiMessageFrame.Length);
            ms.Write(asciiCrc, 0, asciiCrc.Length);
            ms.WriteByte(Jalmenex.EndFrameMarker);
            return ms.ToArray();
        }
        #endregion

        #region #. Response reding .#

        internal IJalmenexMessage ReadResponse<T>(AddressLengthType addressLength, bool indexed) where T : IJalmenexMessage, new()
        {
            // Reading and parsing are kept together so _tempRxBytes still belongs to this reply
            // when CreateResponse uses it.
            var frame = ReadResponse();
            return CreateResponse<T>(addressLength, indexed, frame);
        }

        /// <summary>
        /// Holds the last received line with its start and end markers restored; it is overwritten
        /// by each read.
        /// </summary>
        private byte[] _tempRxBytes;
        internal byte[] ReadResponse()
        {
            var startMarker = Encoding.UTF8.GetString(new byte[] { Jalmenex.StartFrameMarker });
            var readLine = StreamResourceUtility.ReadLine(StreamResource);
            // Only the first start marker counts; everything before it in the line is discarded.
            var index = readLine.IndexOf(startMarker, StringComparison.InvariantCulture);
            if (index == -1)
                throw new IOException(Resources.IOException_StartMarkerFrameNotFound);
            readLine = readLine.Substring(index + 1);
            // Rebuilds the frame as it appeared on the wire, for logging, from the text after the
            // start marker.
            _tempRxBytes = Encoding.UTF8.GetBytes(startMarker + readLine + Encoding.UTF8.GetString(new byte[] { Jalmenex.EndFrameMarker }));
            var asciiFrame = JalmenexUtility.AsciiToBytes(readLine);
            // The size check applies to the decoded bytes, not to the received text.
            if ((asciiFrame.Length < Jalmenex.MinFrameSize) || (asciiFrame.Length > Jalmenex.MaxFrameSize))
                throw new IOException(string.Format(Resources.IOException_FrameSizeOutOfRange, Jalmenex.MinFrameSize, Jalmenex.MaxFrameSize));
            return asciiFrame;
        }

        #endregion

    }

    /// <summary>
    /// Reads the stream one byte at a time until the accumulated text ends with the end marker.
    /// </summary>
    internal static class StreamResourceUtility
    {
        /// <summary>
        /// Читает данные из входного потока до определнного разделителя строк.
        /// </summary>
        /// <returns>Строка.</returns>
        internal static string ReadLine(IStreamResource stream)
        {
            var sb = new StringBuilder();
            var buffer = new byte[1];
            var endMarker = Encoding.UTF8.GetString(new byte[] { Jalmenex.EndFrameMarker });
            do
            {
                // Zero bytes read means the peer has closed the connection.
                if (stream.Read(buffer, 0, 1) == 0)
                    throw new IOException(Resources.IOException_NoConnected);
                // Each byte is decoded separately, and its first character is appended.
                sb.Append(Encoding.UTF8.GetChars(buffer).First());
            } while (!sb.ToString().EndsWith(endMarker));

            // Returns the line without its end marker. Any bytes before the start marker are still
            // included and are removed later by ReadResponse.
            return sb.ToString().Substring(0, sb.Length - endMarker.Length);
        }
    }
    #endregion
}
