using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace OPCNet.Tests
{
    /// <summary>
    /// Starting the device and cloud stand-ins the suites run against, and waiting for what the polling makes of them.
    /// </summary>
    internal static class StandIns
    {
        /// <summary>
        /// A TCP port on this machine that nothing listens on now.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The Modbus device stand-in (tcp, serial or ascii on the line given) serving registers.txt from a new folder,
        /// once it says it listens.
        /// </summary>
        public static Process StartModbusDevice(string mode, string line, string registers)
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(folder, "registers.txt"), registers);
            var device = Process.Start(new ProcessStartInfo("dotnet", $"ModbusDevice.dll {mode} {line} {folder}") { RedirectStandardOutput = true });
            Assert.StartsWith("listening", device.StandardOutput.ReadLine());
            return device;
        }

        public static void Wait(Func<bool> condition)
        {
            for (var i = 0; i < 150 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }
    }
}
