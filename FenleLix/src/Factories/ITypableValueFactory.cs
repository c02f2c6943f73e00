/*
 * Declares the creation of typable values from either a configuration parameter or an attribute,
 * one overload per source.
 */
using Configurer.CommonObjects.ConfigurationClasses;
using PluginsCommonAccessLibrary;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

namespace FenleLix.Factories
{
    public interface ITypableValueFactory
    {
        ITypableValue CreateITypableValue(Parameter parameter);

        ITypableValue CreateITypableValue(Attribute attribute);
    }
}
