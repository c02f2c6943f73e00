/*
 * Wraps a fixed-point model value for the watch layer, exposing its point position and showing the
 * underlying value as text.
 */
using Configurer.CommonObjects.ValueTypes;

using WatchCommonAccessLibrary;

namespace FenleLix.Classes
{
    public class WatchValueFixPoint : IValue
    {
        private FixPoint _modelValue;

        public WatchValueFixPoint(FixPoint fixPoint)
        {
            _modelValue = fixPoint;
        }

        public object ModelValue
        {
            get { return _modelValue; }
            // Any value that is not a FixPoint fails the cast.
            set { _modelValue = (FixPoint)value; }
        }

        public int PointPosition
        {
            get { return _modelValue.PointPosition; }
        }

        public FixPoint FixPointValue { get { return _modelValue; } }

        public override string ToString()
        {
            return _modelValue.Value.ToString();
        }
    }
}
