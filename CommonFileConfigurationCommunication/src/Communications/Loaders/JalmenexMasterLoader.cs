using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using JallaDex;
using JallaDex.Types;

namespace CommonFileConfigurationCommunication.Communications.Loaders
{
	/// <summary>
	/// Reaches a Jalmenex device through the protocol master on the device's serial port. The port is
	/// opened for each exchange and closed after it, so other devices on the line can use it between.
	/// </summary>
	[DataContract(IsReference = true)]
	public class JalmenexMasterLoader : IFirmwareLoader
	{
		/// <summary>
		/// The device takes its firmware as blocks written to this parameter, the block number being the index.
		/// </summary>
		public const string FirmwareParameterName = "FirM";

		/// <summary>
		/// Bytes of firmware in one frame, which must also carry the name hash and the index; the last
		/// block is padded with zeros.
		/// </summary>
		public const int FirmwareBlockSize = 8;

		private static readonly object PortSync = new object();

		/// <summary>
		/// An OwenSerialPortDeviceCommunicationSettings gives the address length; other settings mean 8 bits.
		/// </summary>
		[DataMember]
		public SerialPortDeviceCommunicationSettings CommunicationSettings { get; set; }

		/// <summary>
		/// A channel of a device with several channels answers at the device address plus its index.
		/// </summary>
		public Task<byte[]> ReadData(string parameterHash, int channelIndex, ushort? parameterIndex)
		{
			return Task.Run(() => Exchange((master, address, length) => master.JalmenexRead(address + channelIndex, length, parameterHash, parameterIndex)));
		}

		public Task WriteData(byte[] data, string parameterHash, int channelIndex, ushort? parameterIndex)
		{
			return Task.Run(() => Exchange((master, address, length) =>
			{
				master.JalmenexWrite(address + channelIndex, length, parameterHash, data, parameterIndex);
				return data;
			}));
		}

		public Task<bool> UpdateFirmware(string firmwarePath, IProgress<int> progress)
		{
			return Task.Run(() =>
			{
				var firmware = File.ReadAllBytes(firmwarePath);
				var blocks = (firmware.Length + FirmwareBlockSize - 1) / FirmwareBlockSize;
				return Exchange((master, address, length) =>
				{
					for (var i = 0; i < blocks; i++)
					{
						var block = new byte[FirmwareBlockSize];
						Array.Copy(firmware, i * FirmwareBlockSize, block, 0, Math.Min(FirmwareBlockSize, firmware.Length - i * FirmwareBlockSize));
						master.JalmenexWrite(address, length, FirmwareParameterName, block, (ushort)i);
						progress?.Report((i + 1) * 100 / blocks);
					}

					return true;
				});
			});
		}

		/// <summary>
		/// The master opens ports by number, so the port name must be COM followed by it.
		/// </summary>
		private T Exchange<T>(Func<JalmenexProtocolMaster, int, AddressLengthType, T> exchange)
		{
			var settings = CommunicationSettings;
			var addressLength = (settings as OwenSerialPortDeviceCommunicationSettings)?.AddressLengthType ?? AddressLengthType.Bits8;
			lock (PortSync)
			{
				using (var master = new JalmenexProtocolMaster())
				{
					master.OpenSerialPort(int.Parse(settings.SerialPort.Substring("COM".Length)), settings.BaudRate, settings.Parity, settings.DataBits, settings.StopBits);
					return exchange(master, int.Parse(settings.Address), addressLength);
				}
			}
		}
	}
}
