/*
 * Reads and writes watched parameter values for one device. It turns the device's results and
 * errors into per-watch error text, user notifications, and online or conflict messages on the
 * default messenger. Both operations block on the device task, unwrap an AggregateException to its
 * first inner exception, and let the outer catches sort it by type. Failures are reported to the
 * watches and the user through the dispatcher and the injected notification service. Instances
 * compare equal by the device Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using FenleLix.Messages;
using FenleLix.ViewModels;
using Jalmenex.Common.Tools.Logging;
using WatchCommonAccessLibrary;
using Parameter = Configurer.CommonObjects.ConfigurationClasses.Parameter;
using WatchValueEnum = FenleLix.Classes.WatchValueEnum;
using FenleLix.Properties;
using Configurer.CommonObjects.ValueTypes;

namespace FenleLix.Classes
{
    public class WatchCommunication : IWatchableCommunication, IEquatable<IWatchableCommunication>
    {
        private readonly Device _device;
        private readonly INotificationService _notificationService;

        /// <summary>
        /// Copied from the device at construction; equality and hashing rest on it alone.
        /// </summary>
        public Guid Id { get; }

        public WatchCommunication(Device device, INotificationService notificationService)
        {
            Id = device.Id;
            _device = device;
            _notificationService = notificationService;
        }

        #region Properties

        /// <summary>
        /// Read from the device on every access, so it follows whatever communication object the
        /// device holds at call time.
        /// </summary>
        private IDeviceCommunication _communication
        {
            get
            {
                return _device.DeviceCommunication;
            }
        }
        #endregion

        #region Operations

        /// <summary>
        /// Only Watchable items reach the device; other IWatchable items are touched only by the
        /// offline and conflict handlers, which mark every item.
        /// </summary>
        public void Read(IEnumerable<IWatchable> watchables)
        {
            var watchablesArray = watchables as IWatchable[] ?? watchables.ToArray();

            try
            {
                try
                {
                    // Keys the watches by parameter so results can be mapped back; if two watches
                    // share a parameter, the later one wins and only it gets the result.
                    var paramWatchMap = new Dictionary<Parameter, Watchable>();

                    watchablesArray.OfType<Watchable>().ForEach(watch => paramWatchMap[watch.Parameter] = watch);
                    // Parameters without communication settings are left out of the request and
                    // keep their current error text.
                    var result = _communication.UpdateParameters(paramWatchMap.Keys.Where(param => param.CommunicationParameters != null));

                    // Blocks the caller until the device answers; faults surface here as an
                    // AggregateException.
                    result.Wait();

                    foreach (var failParam in result.Result.FailedParameters)
                    {
                        var watch = paramWatchMap[failParam];

                        // Error text for failures is set asynchronously on the UI thread, while
                        // errors are cleared below on the calling thread.
                        Application.Current.Dispatcher.BeginInvoke(
                            new Action(() =>
                            {
                                watch.ErrorMessage = MainResources.ReadParameterError;
                            }));
                    }
                    foreach (var updatedParameter in result.Result.UpdatedParameters)
                    {
                        paramWatchMap[updatedParameter].ErrorMessage = null;
                    }

                    // Reached only when the request completed, so the device is reported online
                    // even if some parameters failed.
                    Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(_communication.Address, true));
                }
                catch (AggregateException e)
                {
                    // The first inner exception is rethrown so the outer handlers can react to
                    // offline or conflict errors; an aggregate with no inner exceptions is only
                    // logged.
                    var innEx = e.InnerExceptions.FirstOrDefault();
                    if (innEx != null)
                        throw innEx;
                    JalmenexLogging.LogDebugMessage(typeof(WatchCommunication), "Read", "", e.Message, e.StackTrace);
                }
            }
            catch (DeviceOfflineException ex)
            {
                watchablesArray.ForEach(watch => watch.ErrorMessage = MainResources.ReadParameterError);
                Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(ex.DeviceAddress, false));
            }
            catch (DeviceConflictException ex)
            {
                watchablesArray.ForEach(watch => watch.ErrorMessage = MainResources.ReadParameterError);
                Messenger.Default.Send(new DeviceConflictStatusChangeMessage(ex.DeviceAddress));
                // A conflict still means the device answered, so it is reported online as well.
                Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(ex.DeviceAddress, true));
            }
            catch (Exception e)
            {
                // Any other error is logged with the watch names, one per line, and the device is
                // still reported online.
                Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(_communication.Address, true));
                JalmenexLogging.LogErrorException(typeof(WatchCommunication), "Read", String.Join(Environment.NewLine, watchablesArray.Select(watch => watch.Name)), e, "");
            }

        }

        /// <summary>
        /// Each Watchable's parameter is cloned and given the model value from its ValueToWrite.
        /// Values the parameter flags as invalid are reported to the user and left out of the
        /// write.
        /// </summary>
        public void Write(IEnumerable<IWatchable> watchables)
        {
            try
            {
                try
                {
                    var watchableParams = watchables.OfType<Watchable>().Select(watch =>
                                                                                {
                                                                                    var res = (Parameter)watch.Parameter.Clone();
                                                                                    res.Value = watch.ValueToWrite.ModelValue;
                                                                                    return res;
                                                                                }).Where(par => par != null).ToList();

                    // One notification per invalid value, shown synchronously on the UI thread
                    // with the parameter's error text.
                    foreach (var parameter in watchableParams.Where(par => par.IsValueError))
                    {
                        Application.Current.Dispatcher.Invoke(() => _notificationService.CreateCustomNotification(new NotificationViewModel(MainResources.ValueChangeFailed,
                                                                                              parameter.ErrorText, false))
                                                                .ShowAsync());
                    }

                    var parametersToWrite = watchableParams.Where(param => param.CommunicationParameters != null)
                                                          .Where(par => !par.IsValueError)
                                                          .ToList();
                    // With nothing valid and addressable to send, the method ends without
                    // contacting the device.
                    if (!parametersToWrite.Any())
                        return;

                    var task = _communication.WriteParameters(parametersToWrite);
                    task.Wait();

                    // Each failed parameter produces its own notification, all with the same
                    // overall result message.
                    foreach (var parameter in task.Result.FailedParameters)
                    {
                        Application.Current.Dispatcher.Invoke(() => _notificationService.CreateCustomNotification(new NotificationViewModel(MainResources.ValueChangeFailed, task.Result.Message, false))
                                                               .ShowAsync());
                    }
                }
                catch (AggregateException ex)
                {
                    throw ex.InnerExceptions.First();
                }
            }
            catch (DeviceOfflineException ex)
            {
                Application.Current.Dispatcher.Invoke(() => _notificationService.CreateCustomNotification(new NotificationViewModel(MainResources.ValueChangeFailed,
                                                                                      MainResources.NotificationDeviceOfflineMessage, false))
                                                        .ShowAsync());
                Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(ex.DeviceAddress, false));
            }
            catch (DeviceConflictException ex)
            {
                Application.Current.Dispatcher.Invoke(() => _notificationService.CreateCustomNotification(new NotificationViewModel(MainResources.ValueChangeFailed,
                                                                                      MainResources.NotificationConflictMessage, false))
                                                        .ShowAsync());
                Messenger.Default.Send(new DeviceConflictStatusChangeMessage(ex.DeviceAddress));

            }
            catch (Exception ex)
            {
                // Errors not covered above are logged with the watch names and produce no
                // notification or messenger message.
                JalmenexLogging.LogErrorException(typeof(WatchCommunication), "Write", String.Join(Environment.NewLine, watchables.Select(watch => watch.Name)), ex, "");
            }
        }

        /// <summary>
        /// True only for another WatchCommunication with the same Id; null or any other
        /// implementation compares unequal.
        /// </summary>
        public bool Equals(IWatchableCommunication other)
        {
            return Id.Equals((other as WatchCommunication)?.Id);
        }
        #endregion

        public override bool Equals(object obj)
        {
            return Equals(obj as IWatchableCommunication);
        }
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
