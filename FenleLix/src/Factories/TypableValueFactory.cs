/*
 * Wraps a parameter or attribute value in an ITypableValue, choosing the wrapper type by
 * reflection. Bit-mask parameters are chosen by their desired view and built from value,
 * attributes and name. Everything else is chosen by the runtime type of the value and built from
 * the value alone.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ValueTypes;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.BaseValueTypes;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

namespace FenleLix.Factories
{
    public class TypableValueFactory : ITypableValueFactory
    {
        /// <summary>
        /// Maps a value's runtime type to the wrapper type. The exact type is looked up, so
        /// subclasses of a listed type do not match.
        /// </summary>
        private readonly Dictionary<Type, Type> _typesLinker;
        private readonly Dictionary<ElementDesiredView, Type> _desiredViewCases;

        public ITypableValue CreateITypableValue(Parameter parameter)
        {
            try
            {
                // Only the BitMask case goes through _desiredViewCases. It calls the
                // three-argument constructor (value, attributes, name).
                if (parameter.DesiredView == ElementDesiredView.BitMask)
                {
                    return (ITypableValue)Activator.CreateInstance(_desiredViewCases[parameter.DesiredView], parameter.Value, parameter.Attributes, parameter.Name);
                }
                // For example, a parameter whose Value is a long yields NumericValue<long> built
                // with that value.
                return (ITypableValue)Activator.CreateInstance(_typesLinker[parameter.Value.GetType()], parameter.Value);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public ITypableValue CreateITypableValue(Attribute attribute)
        {
            // This overload has no catch: an unmapped value type raises KeyNotFoundException, and
            // a null Value fails on GetType.
            return (ITypableValue)Activator.CreateInstance(_typesLinker[attribute.Value.GetType()], attribute.Value);
        }

        public TypableValueFactory()
        {
            _typesLinker = new Dictionary<Type, Type>
            {
                {typeof (long), typeof (NumericValue<long>)},
                {typeof (ulong), typeof (NumericValue<ulong>)},
                {typeof (DateTime), typeof (NumericValue<DateTime>)},
                {typeof (TimeSpan), typeof (NumericValue<TimeSpan>)},
                {typeof (decimal), typeof (NumericValue<decimal> )},
                {typeof (IPAddress), typeof (IpValue)},
                {typeof (string), typeof (StringValue)},
                {typeof (FixPoint), typeof (ViewModels.TreeViewModelDataTypes.FixpointViewModel)},
                {typeof (EnumValue), typeof (ViewModels.TreeViewModelDataTypes.EnumerationViewModel)}
            };
            _desiredViewCases = new Dictionary<ElementDesiredView, Type>
            {
                 {ElementDesiredView.BitMask, typeof (ViewModels.TreeViewModelDataTypes.BitMaskViewModel)},
                 {ElementDesiredView.Ip, typeof (IpValue)},
                 {ElementDesiredView.Bool, typeof (StringValue)},
                 {ElementDesiredView.Hex, typeof (StringValue)},
                 {ElementDesiredView.Date, typeof (NumericValue<ulong>)}
            };
        }
    }
}
