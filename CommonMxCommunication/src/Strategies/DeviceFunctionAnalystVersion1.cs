/*
 * Decides which services a parsed device exposes and registers them in the communication's
 * AvailableServices, keyed by interface type name. A protocol-info service is registered first,
 * from the device's container ids. Then every folder node is scanned: a folder whose property
 * value is 30 yields a time service bound to that node, and 32 yields an archive service. If
 * creating a service throws, a warning is added to the status list and logged, and the scan goes
 * on with the next folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonMxCommunication.Communications;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Interfaces;
using CommonMxCommunication.Properties;
using CommonMxCommunication.Services;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Services;
using Jalmenex.Common.Tools.Logging;

namespace CommonMxCommunication.Strategies
{
    public class DeviceFunctionAnalystVersion1 : IDeviceFunctionAnalyst
    {
        public void ServiceAnalysys(MxProtocolDevice device, MxDeviceCommunication communication,
            List<AdditionalStatus> additionalStatuses)
        {
            // Indexer assignment replaces an existing entry under the same key, so if several
            // folders match, the last one visited is the service that stays registered.
            communication.AvailableServices[typeof(IProtocolInfoService).Name] =
                CreateProtocolInfoService(device.DeviceContainers);

            foreach (var node in device.AllNodesFlatten.Where(node => node.IsFolder))
            {
                try
                {
                    if (node.Property.FullValue == 30)
                        communication.AvailableServices[typeof(ITimeService).Name] = new TimeService(communication, node);

                    if (node.Property.FullValue == 32)
                        communication.AvailableServices[typeof(IArchiveService).Name] = new ArchiveService(communication);
                }
                catch (Exception ex)
                {
                    // One warning is added per failing node, so several failures produce several
                    // identical entries.
                    additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Warning, Resources.ServiceCreationError));

                    JalmenexLogging.LogInfoException(typeof(DeviceFunctionAnalystVersion1), nameof(ServiceAnalysys),
                        node?.Name, ex);
                }
            }
        }

        private ProtocolInfoService CreateProtocolInfoService(IEnumerable<int> deviceContainers)
        {
            List<Tuple<string, string>> properties = new List<Tuple<string, string>>();

            // Reuses the sequence if it is already a list, so the two Contains calls below do not
            // enumerate it twice.
            var containers = deviceContainers as IList<int> ?? deviceContainers.ToList();

            // Both containers 400 and 4352 must be present for the Modbus TCP entry; otherwise the
            // service is created with an empty property list.
            if (containers.Contains(400) && containers.Contains(4352))
            {
                properties.Add(new Tuple<string, string>(Resources.Protocol, Resources.ModbusTcp));
            }

            return new ProtocolInfoService(properties);
        }
    }
}
