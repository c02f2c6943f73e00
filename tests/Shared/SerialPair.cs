using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

/// <summary>
/// A serial line made by socat from two pseudo-terminals. On Linux a port name is a path, so a master
/// that opens port number n ("COM&lt;n&gt;") in the working folder talks to whatever serves DeviceEnd.
/// </summary>
internal sealed class SerialPair : IDisposable
{
    public SerialPair(int number, string folder)
    {
        PortName = "COM" + number;
        DeviceEnd = Path.Combine(folder, "device" + number);
        // Links left by an earlier run would be taken for the new pair.
        File.Delete(PortName);
        File.Delete(DeviceEnd);
        Socat = Process.Start("socat", $"pty,raw,echo=0,link={PortName} pty,raw,echo=0,link={DeviceEnd}");
        for (var i = 0; i < 50 && !(File.Exists(PortName) && File.Exists(DeviceEnd)); i++)
            Thread.Sleep(100);
    }

    public string PortName { get; }

    public string DeviceEnd { get; }

    public Process Socat { get; }

    public void Dispose()
    {
        Socat.Kill();
        Socat.Dispose();
        File.Delete(PortName);
        File.Delete(DeviceEnd);
    }
}
