/*
 * Changes the device password over Modbus and tracks the password of the current session.
 * UpdatePassword accepts the change only when the given old password matches
 * CurrentSessionPassword. It encrypts the new password with the old one, writes it to the password
 * file and, once the write completes, stores it as the session password. After deserialization the
 * session password starts out empty again.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Helpers;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Services;
using Modbus.Extensions.Enron;

namespace CommonMxCommunication.Services
{
    [DataContract(IsReference = true)]
    public class PasswordService : IPasswordService, ICommunicationRequiredService
    {
        private const ushort PasswordFileAddress = 0x0010;

        /// <summary>
        /// Code page passed to Encoding.GetEncoding when the new password is turned into bytes.
        /// </summary>
        private const int PasswordAsciiTable = 1251;

        [DataMember]
        private MxDeviceCommunication _mxDeviceCommunication;
        
        public MxDeviceCommunication Communication
        {
            get
            {
                return _mxDeviceCommunication;
            }
            set
            {
                _mxDeviceCommunication = value;
            }
        }

        public string CurrentSessionPassword { get; set; } = string.Empty;

        public PasswordService(MxDeviceCommunication mxDeviceCommunication)
        {
            _mxDeviceCommunication = mxDeviceCommunication;
        }

        public async Task UpdatePassword(string newPassword, string oldPassword)
        {
            // An ordinal string comparison against the session value. A mismatch throws
            // ArgumentException with the message "oldPassword" before any device contact.
            if (oldPassword != CurrentSessionPassword)
            {
                throw new ArgumentException("oldPassword");
            }

            try
            {
                try
                {
                    var modbusMaster = await _mxDeviceCommunication.GetModbusMaster();
                    var newPasswordBytes = Encoding.GetEncoding(PasswordAsciiTable).GetBytes(newPassword);
                    // The key is the old password passed in, not the communication's stored
                    // Password.
                    var encryptedBytes = CryptoHelper.Encrypt(newPasswordBytes, oldPassword, PaddingMode.None);
                    await modbusMaster.WriteCryptedFileAsync(_mxDeviceCommunication.ModbusAddress, PasswordFileAddress, encryptedBytes, CancellationToken.None);
                    // Set only after the write succeeds, so a failed write keeps the previous
                    // session password.
                    CurrentSessionPassword = newPassword;
                }
                finally
                {
                    _mxDeviceCommunication.ReleaseModbusMaster();
                }
            }
            catch (InvalidOperationException ex)
            {
                // Connection failures become DeviceOfflineException, carrying the device address
                // and the original exception.
                throw new DeviceOfflineException(_mxDeviceCommunication.Address, ex);
            }
            catch (System.IO.IOException ex)
            {
                throw new DeviceOfflineException(_mxDeviceCommunication.Address, ex);
            }
        }

        public SecureString CurrentSessionPasswordSecured { get; set; }
        
        public int MaxPasswordLength
        {
            get
            {
                return 64;
            }
        }
        
        public string Name
        {
            get
            {
                return "PasswordService";
            }
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // CurrentSessionPassword is not a data member and deserialization runs no initializer,
            // so it is reset here rather than left null.
            CurrentSessionPassword = string.Empty;
        }
    }
}
