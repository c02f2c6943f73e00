/*
 * Adapts an EnumValue for editing. Enumerations maps each option's numeric value to its title, and
 * SelectedValue reads and writes the wrapped EnumValue's selection by that key. Clone and
 * NullValue build new EnumValue objects over the same possible-values list; the null value selects
 * an option with value int.MinValue and an empty title. Equality is delegated to EnumValue.Equals.
 */
using System.Collections.Generic;
using System.Linq;
using Configurer.CommonObjects.ValueTypes;
using PluginsCommonAccessLibrary;
using Enum = Configurer.CommonObjects.ValueTypes.Enum;

namespace FenleLix.ViewModels.TreeViewModelDataTypes
{
    public class EnumerationViewModel: IEnumeration
    {
        private readonly EnumValue _enumeration;

        public Dictionary<int, string> Enumerations { get; set; } 

        public EnumerationViewModel(EnumValue enumeration)
        {
            _enumeration = enumeration;
            // ToDictionary throws if two options share the same value.
            Enumerations = enumeration.ElementPossibleValues.ToDictionary(en => en.Value, en => en.Title);
        }

        public object Clone()
        {
            // The copy gets its own EnumValue object holding the current selection, so changing
            // its selection leaves this one unchanged.
            return new EnumerationViewModel(new EnumValue(_enumeration.ElementPossibleValues, _enumeration.SelectedValue, 0));
        }

        public bool CompareType(ITypableValue value)
        {
            if (!(value is EnumerationViewModel))
                return false;
            var compareObj = (EnumerationViewModel)value;
            // Both sides are sorted by key before the comparison, so dictionary order does not
            // matter; keys and titles must both match.
            return Enumerations.OrderBy(en => en.Key).SequenceEqual(compareObj.Enumerations.OrderBy(en => en.Key));
        }

        public object ModelValue => _enumeration;
        public ITypableValue NullValue => new EnumerationViewModel(new EnumValue(_enumeration.ElementPossibleValues, new Enum(string.Empty, int.MinValue), 0));

        public KeyValuePair<int, string> SelectedValue
        {
            get
            {
                return new KeyValuePair<int, string>(_enumeration.SelectedValue.Value, _enumeration.SelectedValue.Title);
            }
            set
            {
                // Picks the option whose value equals the key; when no option has that key,
                // FirstOrDefault's default is stored as the selection.
                _enumeration.SelectedValue = _enumeration.ElementPossibleValues.FirstOrDefault(en => en.Value == value.Key);
            }
        }
        #region equals

        public override bool Equals(object obj)
        {
            var b = obj as EnumerationViewModel;
            if (b == null)
                return false;

            // ModelValue of the other object is its wrapped EnumValue, so two wrappers compare by
            // their EnumValue objects.
            return _enumeration.Equals(b.ModelValue);
        }

        protected bool Equals(EnumerationViewModel other)
        {
            return Equals(_enumeration, other._enumeration);
        }

        public override string ToString()
        {
            return _enumeration.ToString();
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Equal values have the same selected option, so the hash is taken from it alone.
                return (_enumeration != null ? _enumeration.SelectedValue.GetHashCode() : 0) * 397;
            }
        }

        #endregion
    }
}
