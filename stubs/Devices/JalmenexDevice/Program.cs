// Stand-in for a device that speaks the Jalmenex protocol: it is not the device, it answers as one.
using System;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using JallaDex.Types;

namespace JalmenexDevice
{
    public static class Program
    {
        private const string Usage = "usage: JalmenexDevice tcp <port>|serial <portName> <parameters file> <address> [bits8|bits11]";

        /// <summary>
        /// JalmenexDevice tcp 5020 params.txt 16 | JalmenexDevice serial /tmp/ttyDEV params.txt 16 bits11
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            var addressLength = args.Length > 4 && args[4] == "bits11" ? AddressLengthType.Bits11 : AddressLengthType.Bits8;
            var device = new Device(int.Parse(args[3]), addressLength, ParameterTable.Load(args[2]));
            if (args[0] == "tcp")
            {
                var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[1]));
                listener.Start();
                Console.WriteLine("listening on {0}", listener.LocalEndpoint);
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new System.Threading.Thread(() => { using (client) device.Serve(client.GetStream()); }) { IsBackground = true }.Start();
                }
            }
            using (var port = new SerialPort(args[1], 9600, Parity.None, 8, StopBits.One))
            {
                port.Open();
                Console.WriteLine("listening on {0}", args[1]);
                device.Serve(port.BaseStream);
            }
            return 0;
        }
    }
}
