/*
 * Chooses the storage container reader for a container format version. Only version 1 is accepted,
 * and any other version throws VersionException with a localized message.
 */
using System.Collections.Generic;
using CommonMxCommunication.Exceptions;
using CommonMxCommunication.Interfaces;
using CommonMxCommunication.Properties;
using CommonMxCommunication.Strategies;
using Configurer.CommonObjects.DeviceInfoClasses;

namespace CommonMxCommunication.Factories
{
    public static class StorageContainerReaderFacotory
    {
        public static IStorageContainerReaderStrategy GetStorageContainerReader(int version, List<AdditionalStatus> additionalStatuses)
        {
            if (version == 1)
            {
                return new StorageContainerReaderVersion1(additionalStatuses);
            }

            throw new VersionException(Resources.DeviceVersionNotSupportedError);
        }
    }
}
