/*
 * Runs one background thread per line that the subclass's GetLines returns. Each thread loops over
 * its devices, takes pending writes from the shared IOpcRequestQueue and calls Exchange. Exchange
 * opens the protocol lazily, sends writes and reads through Request, and updates device and tag
 * state. Whether the line is open is passed in and out of Exchange, and the protocol is closed in
 * a finally block when the thread ends. Start always calls Stop first, so a restart replaces both
 * the threads and the cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OPCNet.Common.Interfaces;
using OPCNet.Common.TypeData;
using OPCNet.Communication.Logging;
using OPCNet.Communication.Logging.Interfaces;
using OPCNet.Logging;
using OPCNet.Model.Runtime;

namespace OPCNet.Communication
{
	/// <summary>
	/// Опрос устройств узла связи по линиям: на каждой линии - свой поток и свой протокол. Каждое включённое устройство
	/// опрашивается через свою начальную фазу, затем с периодом опроса; между опросами выполняются записи из очереди.
	/// Запрос без ответа повторяется (Retries), между запросами - пауза (RequestsPause).
	/// </summary>
	public abstract class DevicesPollingManager : IDevicesPollingManager
	{
		/// <summary>
		/// Upper bound on one idle wait, so that a write queued while a device waits for its next
		/// poll is picked up within about 100 ms.
		/// </summary>
		private const int MaxWaitMilliseconds = 100;

		private readonly ILoggingComm _loggingComm;
		private readonly ILoggingSys _loggingSys;
		private readonly IOpcRequestQueue _wrapper;
		private readonly string _nodeName;
		/// <summary>
		/// Threads of the current run; Stop joins them and then clears the list.
		/// </summary>
		private readonly List<Thread> _threads = new List<Thread>();
		/// <summary>
		/// Token source of the current run; it is null before the first Start, which is why Stop
		/// uses ?.
		/// </summary>
		private CancellationTokenSource _cancellation;

		protected DevicesPollingManager(ILoggingComm loggingComm, ILoggingSys loggingSys, IFactoryCommunicationProtocol factoryCommunicationProtocol,
			ICollection<ICommunicationDevice> devices, IOpcRequestQueue wrapper, TypeCommunicationProtocol typeProtocol, string nodeName)
		{
			_loggingComm = loggingComm;
			_loggingSys = loggingSys;
			_wrapper = wrapper;
			_nodeName = nodeName;
			FactoryCommunicationProtocol = factoryCommunicationProtocol;
			Devices = devices;
			TypeProtocol = typeProtocol;
			// Every protocol created for this node logs its packets under the node's name.
			PackageLogging = new PackageLogging(loggingComm) { Source = nodeName };
		}

		protected IFactoryCommunicationProtocol FactoryCommunicationProtocol { get; }

		protected ICollection<ICommunicationDevice> Devices { get; }

		protected TypeCommunicationProtocol TypeProtocol { get; }

		protected IPackageLogging PackageLogging { get; }

		public ICommunicationProtocol Protocol { get; protected set; }

		/// <summary>
		/// Линии узла: протокол и устройства, которые опрашиваются через него одно за другим.
		/// </summary>
		protected abstract IEnumerable<(ICommunicationProtocol Protocol, IList<ICommunicationDevice> Devices)> GetLines();

		public void Start()
		{
			Stop();
			_cancellation = new CancellationTokenSource();
			var token = _cancellation.Token;
			// ToList creates all lines, and their protocol instances with them, before any thread
			// starts.
			foreach (var line in GetLines().ToList())
			{
				// Each thread captures its own line and this run's token. Background threads do
				// not keep the process alive.
				var thread = new Thread(() => Poll(line.Protocol, line.Devices, token)) { IsBackground = true, Name = _nodeName };
				_threads.Add(thread);
				thread.Start();
			}
			_loggingSys.Info($"Polling of {_nodeName} started");
		}

		public void Stop()
		{
			// Cancellation is checked between requests and during pauses, not inside a protocol
			// call. A thread in the middle of a request therefore ends only after that call
			// returns or times out, and Join waits for this.
			_cancellation?.Cancel();
			foreach (var thread in _threads)
			{
				thread.Join();
			}
			_threads.Clear();
		}

		private void Poll(ICommunicationProtocol protocol, IList<ICommunicationDevice> devices, CancellationToken token)
		{
			var start = DateTime.Now;
			// Each device's first poll is due at its initial phase after the thread starts; with a
			// phase of 2 s, the first poll comes 2 s after start.
			var nextPoll = devices.ToDictionary(d => d, d => start + d.Config.InitialPhase.ToTimeSpan());
			// Whether this line's protocol is open now. Exchange opens it on first use and returns
			// false after a failure that closed it.
			var opened = false;
			try
			{
				while (!token.IsCancellationRequested)
				{
					// TakeWhile lets a stop request end the pass before the next device, rather
					// than after the whole list.
					foreach (var device in devices.TakeWhile(d => !token.IsCancellationRequested))
					{
						if (!device.Enabled)
						{
							// Disabled devices are skipped without touching the line, and their
							// scheduled time stays as it was.
							device.Status = TypeCommStateDevice.Disabled;
							continue;
						}
						// TryTakeWrite removes this device's oldest pending write if there is one.
						// Either such a write or an elapsed period starts an exchange, and that
						// exchange also reads all of the device's tags.
						if (_wrapper.TryTakeWrite(device, out var tag, out var value) | DateTime.Now >= nextPoll[device])
						{
							opened = Exchange(protocol, device, opened, tag, value, token);
							// The next poll is counted from the end of the exchange, so a write
							// also pushes the device's regular poll back by a full interval.
							nextPoll[device] = DateTime.Now + device.Config.PollingInterval.ToTimeSpan();
						}
					}
					// Sleeps until the earliest due poll, capped at MaxWaitMilliseconds and never
					// below zero. A poll due in 250 ms gives a 100 ms wait, one due in 30 ms gives
					// 30 ms, and an overdue one gives 0. Waiting on the token's handle wakes the
					// thread at once on Stop.
					var wait = nextPoll.Values.Min() - DateTime.Now;
					token.WaitHandle.WaitOne(Math.Max(0, Math.Min(MaxWaitMilliseconds, (int) wait.TotalMilliseconds)));
				}
			}
			finally
			{
				// Runs both on cancellation and on any exception that leaves the loop, so the port
				// or connection is released either way.
				protocol.Close();
			}
		}

		/// <summary>
		/// Взятая из очереди запись (tag не null) и остальные записи устройства, затем опрос его тегов.
		/// Возвращает, открыта ли линия.
		/// </summary>
		private bool Exchange(ICommunicationProtocol protocol, ICommunicationDevice device, bool opened, TagObject tag, object value, CancellationToken token)
		{
			// Start time for TimeCycle, which therefore covers opening, all writes, all reads and
			// every request pause.
			var started = DateTime.Now;
			try
			{
				if (!opened)
				{
					// A failed Open ends up in the catch below like a failed request: the device
					// is marked Error and opened stays false.
					protocol.Open();
					opened = true;
				}
				// The tag passed in from Poll is written first. Each further loop takes the next
				// queued write for the same device, so all pending writes are sent before the read
				// pass.
				for (var write = tag != null; write; write = _wrapper.TryTakeWrite(device, out tag, out value))
				{
					Request(device, token, () => protocol.Write(device, tag, value));
					// Logged only after Request returns, that is, after the write succeeded.
					_loggingComm.Info(_nodeName, $"{tag.FullName} := {value}");
				}
				foreach (var polled in device.TagsList.Where(t => t.Enabled))
				{
					// A tag gets its value, timestamp and validity only when its read succeeds.
					// The first read that fails ends the pass through the catch.
					polled.Value = Request(device, token, () => protocol.Read(device, polled));
					polled.TimeStamp = DateTime.Now;
					polled.IsValid = true;
				}
				// Reached only when every write and read succeeded; StateCode 0 means no error.
				device.StateCode = 0;
				device.Status = TypeCommStateDevice.Ok;
			}
			catch (Exception e)
			{
				// A CommunicationException carries the device's own error code; any other failure
				// is recorded as -1.
				device.StateCode = (e as CommunicationException)?.Code ?? -1;
				device.ErrorCounter++;
				device.Status = TypeCommStateDevice.Error;
				// All tags of the device become invalid, including those read successfully earlier
				// in this pass.
				device.TagsList.ForEach(t => t.IsValid = false);
				_loggingComm.Alert(_nodeName, $"{device.Config.FullName}: {e.Message}");
				// Ответ с ошибкой линию не рвёт; после любого другого сбоя линия открывается заново.
				if (!(e is CommunicationException))
				{
					protocol.Close();
					opened = false;
				}
			}
			// Set after a success and after a failure alike.
			device.TimeLastPoll = DateTime.Now;
			device.TimeCycle = device.TimeLastPoll - started;
			return opened;
		}

		/// <summary>
		/// Calls request until it returns. A failure that is not a CommunicationException is
		/// retried while attempts remain and the run is not cancelled, so Retries = 2 allows up to
		/// three calls. Any other failure, or one on the last attempt, propagates. The finally
		/// block pauses for RequestsPause after every call, successful or not, and the pause ends
		/// early on cancellation.
		/// </summary>
		private static T Request<T>(ICommunicationDevice device, CancellationToken token, Func<T> request)
		{
			for (var attempt = 0; ; attempt++)
			{
				try
				{
					return request();
				}
				catch (Exception e) when (!(e is CommunicationException) && attempt < device.Config.Retries && !token.IsCancellationRequested)
				{
				}
				finally
				{
					token.WaitHandle.WaitOne(device.Config.RequestsPause);
				}
			}
		}

		/// <summary>
		/// Lets a write go through the same retry loop by returning a dummy value.
		/// </summary>
		private static void Request(ICommunicationDevice device, CancellationToken token, Action request)
		{
			Request(device, token, () =>
			{
				request();
				return true;
			});
		}
	}
}
