/*
 * Wraps an enumeration model value for the watch layer, exposing its possible values and passing
 * the selected value straight through to the model.
 */
using System.Collections.Generic;

using Configurer.CommonObjects.ValueTypes;

using WatchCommonAccessLibrary;

namespace FenleLix.Classes
{
    public class WatchValueEnum : IValue
    {
        private EnumValue _modelValue;

        public WatchValueEnum(EnumValue enumValue)
        {
            _modelValue = enumValue;
        }

        /// <summary>
        /// Takes the other wrapper's model value and sets the given selection on it.
        /// </summary>
        public WatchValueEnum(WatchValueEnum enumValue, Enum selectedValue)
        {
            _modelValue = (EnumValue)enumValue.ModelValue;
            _modelValue.SelectedValue = selectedValue;
        }

        public object ModelValue
        {
            get { return _modelValue; }
            // Accepts only an EnumValue; any other type fails the cast.
            set { _modelValue = (EnumValue)value; }
        }

        public IReadOnlyList<Enum> ElementPossibleValues
        {
            get { return _modelValue.ElementPossibleValues; }
        }

        public Enum SelectedValue
        {
            get { return _modelValue.SelectedValue; }
            set { _modelValue.SelectedValue = value; }
        }
    }
}
