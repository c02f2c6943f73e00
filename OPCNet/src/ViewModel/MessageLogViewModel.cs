/*
 * Shows the communication log, either in full or filtered to alert messages. It starts from the
 * messages already logged and grows through the MessageAdded event. Additions are posted to the
 * context captured at construction, because the event comes from polling threads. Clear empties
 * only this view's copy and records the clearing in the system log. Dispose must be called to
 * detach from the logger.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using OPCNet.Communication.Logging.Interfaces;
using OPCNet.Logging;

namespace OPCNet.ViewModel
{
    /// <summary>
    /// Окно сообщений журнала обмена: все сообщения или только тревоги. Новые сообщения приходят из потоков опроса
    /// и добавляются в потоке, где окно создано.
    /// </summary>
    public class MessageLogViewModel : ViewModelBase, IDisposable
    {
        private readonly ILoggingComm _loggingComm;
        private readonly ILoggingSys _loggingSys;
        private readonly bool _isAlert;
        /// <summary>
        /// Null when created without a context; MessageAdded then adds on the calling thread.
        /// </summary>
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public MessageLogViewModel(ILoggingComm loggingComm, ILoggingSys loggingSys, bool isAlert)
        {
            _loggingComm = loggingComm;
            _loggingSys = loggingSys;
            _isAlert = isAlert;
            Messages = new ObservableCollection<LogCommMessage>(loggingComm.Messages.Where(Shown));
            loggingComm.MessageAdded += MessageAdded;
            ClearCommand = new RelayCommand(() =>
            {
                Messages.Clear();
                _loggingSys.Trace(_isAlert ? "Alert log cleared" : "Message log cleared");
            });
        }

        public ObservableCollection<LogCommMessage> Messages { get; }

        public ICommand ClearCommand { get; }

        private bool Shown(LogCommMessage message)
        {
            // The full log shows every message; the alert log shows only messages flagged IsAlert.
            return !_isAlert || message.IsAlert;
        }

        private void MessageAdded(object sender, LogCommMessage message)
        {
            if (!Shown(message)) return;
            if (_context == null)
            {
                Messages.Add(message);
            }
            else
            {
                // The filter runs on the logging thread, and only shown messages are queued to the
                // owning thread.
                _context.Post(_ => Messages.Add(message), null);
            }
        }

        public void Dispose()
        {
            _loggingComm.MessageAdded -= MessageAdded;
        }
    }
}
