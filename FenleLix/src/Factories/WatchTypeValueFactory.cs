/*
 * Chooses the watch-list representation of a parameter's value. Bit-mask parameters come first,
 * then FixPoint and EnumValue get dedicated wrappers, and any other value becomes a SimpleValue.
 */
using System;
using System.Collections.Generic;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ValueTypes;
using FenleLix.Classes;
using WatchCommonAccessLibrary;

namespace FenleLix.Factories
{
    public class WatchTypeValueFactory : IWatchTypeValueFactory
    {
        /// <summary>
        /// Keyed by exact runtime type. Each entry casts the boxed value back to its type before
        /// wrapping it.
        /// </summary>
        private readonly Dictionary<Type, Func<object, IValue>> _typesLinker =
            new Dictionary<Type, Func<object, IValue>>
            {
                {typeof(FixPoint), x => new WatchValueFixPoint((FixPoint) x)},
                {typeof(EnumValue), x => new WatchValueEnum((EnumValue) x)}
            };

        public IValue CreateComplexValue(Parameter parameter)
        {
            // Desired view is checked before the value type, so a bit-mask parameter is wrapped as
            // a bit mask whatever its value type is.
            if (parameter.DesiredView == ElementDesiredView.BitMask)
            {
                return new WatchValueBitMask(parameter);
            }
            // A null Value throws here on GetType. The lookup runs before the SimpleValue
            // fallback.
            if (_typesLinker.ContainsKey(parameter.Value.GetType()))
            {
                return _typesLinker[parameter.Value.GetType()](parameter.Value);
            }
            return new SimpleValue(parameter.Value);
        }
    }
}
