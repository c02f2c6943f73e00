/*
 * Declares building one complex watch value from a configuration parameter.
 */
using Configurer.CommonObjects.ConfigurationClasses;
using WatchCommonAccessLibrary;

namespace FenleLix.Factories
{
    public interface IWatchTypeValueFactory
    {
        IValue CreateComplexValue(Parameter parameter);
    }
}
