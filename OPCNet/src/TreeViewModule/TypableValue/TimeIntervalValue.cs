/*
 * Time interval value whose number is edited as text and whose unit is chosen from an enumeration
 * keyed by the integer values of TypeTimeInterval. Each change builds a new TimeInterval that
 * keeps the other part and replaces the held one. The model value is that TimeInterval itself.
 */
using System.Collections.Generic;
using OPCNet.Common.TypeData;
using OPCNet.Model.Base;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.BaseValueTypes;

namespace OPCNet.TreeViewModule.TypableValue
{
    /// <summary>
    /// Промежуток времени: число редактируется текстом, единица выбирается из перечня TypeTimeInterval.
    /// </summary>
    public class TimeIntervalValue : IEnumeration, ITextValue
    {
        private TimeInterval _interval;

        public TimeIntervalValue(TimeInterval interval, Dictionary<int, string> enumerations)
        {
            _interval = interval;
            Enumerations = enumerations;
        }

        public Dictionary<int, string> Enumerations { get; }

        public KeyValuePair<int, string> SelectedValue
        {
            // The unit's integer value must be a key of the table, or the indexer throws
            // KeyNotFoundException.
            get { return new KeyValuePair<int, string>((int) _interval.TypeInterval, Enumerations[(int) _interval.TypeInterval]); }
            // Keeps the number and changes only the unit, e.g. 5 with another unit chosen stays 5
            // in that unit.
            set { _interval = new TimeInterval(_interval.NumberInterval, (TypeTimeInterval) value.Key); }
        }

        public object ModelValue => _interval;

        public ITypableValue NullValue => new TimeIntervalValue(new TimeInterval(0, TypeTimeInterval.Millisecond), Enumerations);

        public bool CompareType(ITypableValue value)
        {
            // Any time interval counts as the same type, whatever its unit table.
            return value is TimeIntervalValue;
        }

        public ITypableValue FromText(string text)
        {
            // Keeps the unit and replaces the number; int.Parse throws FormatException on text
            // that is not a whole number, e.g. "abc".
            return new TimeIntervalValue(new TimeInterval(int.Parse(text), _interval.TypeInterval), Enumerations);
        }

        public object Clone()
        {
            return new TimeIntervalValue(_interval, Enumerations);
        }

        public override bool Equals(object obj)
        {
            return obj is TimeIntervalValue other && other._interval.NumberInterval == _interval.NumberInterval && other._interval.TypeInterval == _interval.TypeInterval;
        }

        public override int GetHashCode()
        {
            return _interval.NumberInterval;
        }

        public override string ToString()
        {
            // Only the number becomes text; the unit is shown through the enumeration.
            return _interval.NumberInterval.ToString();
        }
    }
}
