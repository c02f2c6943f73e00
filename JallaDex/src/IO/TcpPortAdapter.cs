/*
 * Provides an IStreamResource over a TCP connection to a fixed endpoint and reconnects after
 * failures. The constructor only stores the endpoint; Open makes the first connection. Read and
 * Write use the current client. On an error they reconnect and then rethrow; with no client they
 * reconnect and throw IOException, so the caller's next attempt can use the new connection.
 * Connect runs SetConnecting on a task and waits for it. SetConnecting stores a new client only if
 * it connected within _connectionTimeout.
 */
using System;
using System.IO;
using System.Net;
using JallaDex.Properties;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace JallaDex.IO
{
    /// <summary>
    /// Класс определяет ресурсы ввода/вывода TCP-подключения для устройства.
    /// </summary>
    public class TcpPortAdapter : IStreamResource
    {
        #region #. Constructors .#
        /// <summary>
        /// Создает экземпляр TcpPortAdapter.
        /// </summary>
        /// <param name="address">IPv4 or IPv6 address.</param>
        /// <param name="port">Port.</param>
        /// <param name="connectionTimeout">Таймаут</param>
        /// <exception cref="ArgumentException"><paramref name="address"></paramref> Wrong address.</exception>
        /// <exception cref="ArgumentException"><paramref name="port"></paramref> Wrong port (&lt; 0 || > 65535).</exception>
        public TcpPortAdapter(string address, int port, int connectionTimeout)
        {
            // IPAddress.Parse throws FormatException for text that is not an IP address, and
            // IPEndPoint rejects ports outside 0..65535.
            var ipAddress = IPAddress.Parse(address);
            _endPoint = new IPEndPoint(ipAddress, port);
            _connectionTimeout = connectionTimeout;
            // Replaces the 500 ms field default with the library default; no client exists yet, so
            // only the field changes.
            ReadTimeout = Jalmenex.DefaultReadTimeout;
        }
        #endregion

        /// <summary>
        /// Null before Open, after Close, and after a connect that failed or timed out.
        /// </summary>
        private TcpClient _tcpClient;
        private readonly IPEndPoint _endPoint;
        private readonly int _connectionTimeout;

        /// <summary>
        /// Timeouts are kept here so every client created later by SetConnecting gets the current
        /// values.
        /// </summary>
        private int _readTimeout = 500;
        public int ReadTimeout
        {
            get { return _readTimeout; }
            set
            {
                _readTimeout = value;
                if (_tcpClient != null)
                    _tcpClient.ReceiveTimeout = _readTimeout;
            }
        }
        private int _writeTimeout = 10000;
        public int WriteTimeout
        {
            get { return _writeTimeout; }
            set
            {
                _writeTimeout = value;
                if (_tcpClient != null)
                    _tcpClient.SendTimeout = _writeTimeout;
            }
        }

        /// <summary>
        /// Записывает данные в порт в синхронном режиме.
        /// </summary>
        /// <param name="buffer">Буфер для записи.</param>
        /// <param name="offset">Смещение в буфере.</param>
        /// <param name="size">Количество записывыемых байт.</param>
        /// <exception cref="IOException">Ошибки ввода/вывода.</exception>
        public void Write(byte[] buffer, int offset, int size)
        {
            // Reads the field once, so a Connect or Close that nulls it during the call does not
            // change which client is used.
            var client = _tcpClient;
            if (client != null)
            {
                try
                {
                    client.GetStream().Write(buffer, offset, size);
                }
                catch (Exception)
                {
                    // Reconnects before rethrowing, so the failure still reaches the caller and
                    // the next call uses the new client.
                    Connect();
                    throw;
                }
            }
            else
            {
                // With no client it tries to connect but still fails this call, because nothing
                // was sent.
                Connect();
                throw new IOException(Resources.IOException_NoConnected);
            }
        }

        /// <summary>
        /// Читает данные из порта в синхронном режиме.
        /// </summary>
        /// <param name="buffer">Буфер для чтения.</param>
        /// <param name="offset">Смещение в буфере.</param>
        /// <param name="size">Количество читаемых байт.</param>
        /// <returns>Количество прочитанных байт.</returns>
        /// <exception cref="IOException">Ошибки ввода/вывода.</exception>
        public int Read(byte[] buffer, int offset, int size)
        {
            var client = _tcpClient;
            int count;
            if (client != null)
            {
                try
                {
                    // Returns 0 when the peer has closed the connection;
                    // StreamResourceUtility.ReadLine turns that into an IOException.
                    count = client.GetStream().Read(buffer, offset, size);
                }
                catch (Exception)
                {
                    Connect();
                    throw;
                }
            }
            else
            {
                Connect();
                throw new IOException(Resources.IOException_NoConnected);
            }
            return count;
        }

        /// <summary>
        /// Discards data from the receive buffer.
        /// </summary>
        public void DiscardInBuffer()
        {
            var client = _tcpClient;
            if (client != null)
            {
                try
                {
                    // Nothing to discard on a closed client; all errors while draining are
                    // ignored.
                    if (!client.Connected)
                        return;
                    NetworkStream stream = client.GetStream();
                    int num;
                    // Reads and drops whatever Available reports until it reports zero.
                    while ((num = client.Available) > 0)
                    {
                        //Just read'em all
                        stream.Read(new byte[num], 0, num);
                    }
                }
                catch
                {
                }
            }
        }

        #region IDispose
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                    Close();
                _disposed = true;
            }
        }
        private bool _disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        public void Open()
        {
            Connect();
        }

        public void Close()
        {
            var client = _tcpClient;
            // The field is cleared before closing, so concurrent Read and Write calls take the
            // no-client branch.
            _tcpClient = null;
            try
            {
                client?.Close();
                client?.GetStream().Close();
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// False when there is no client.
        /// </summary>
        public bool IsOpened => _tcpClient?.Connected ?? false;

        public object Instance => _tcpClient;

        public string GetPortName() => _endPoint?.ToString();

        private readonly object _syncConnect = new object();
        private readonly object _syncConnecting = new object();

        /// <summary>
        /// Holds _syncConnect so only one reconnect runs at a time; a failed connect leaves
        /// _tcpClient null.
        /// </summary>
        private void Connect()
        {
            lock (_syncConnect)
            {
                try
                {
                    var client = _tcpClient;
                    _tcpClient = null;
                    // Blocks until SetConnecting finishes, which takes at most about
                    // _connectionTimeout.
                    Task.Factory.StartNew(SetConnecting).Wait();
                    // The old client is closed only after the new attempt, whether or not that
                    // attempt succeeded.
                    client?.Close();
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }

        private void SetConnecting()
        {
            lock (_syncConnecting)
            {
                try
                {
                    var client = new TcpClient();
                    client.ReceiveTimeout = _readTimeout;
                    client.SendTimeout = _writeTimeout;
                    // Waits at most _connectionTimeout ms. If the connect is still pending the
                    // client is closed, which ends the connect, and is not stored.
                    Task.Factory.StartNew(() => { client.Connect(_endPoint.Address, _endPoint.Port); }).Wait(_connectionTimeout);
                    // A refused connection faults the task and Wait throws, which the catch
                    // ignores, so _tcpClient stays null.
                    if (client.Connected)
                        _tcpClient = client;
                    else
                        client.Close();
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }
    }
}
