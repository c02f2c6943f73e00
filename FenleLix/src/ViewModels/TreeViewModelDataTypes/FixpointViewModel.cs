/*
 * Wraps a FixPoint for the tree editor. Two values count as the same type when their point
 * positions match, while equality, hash and text all come from the wrapped FixPoint.
 */
using Configurer.CommonObjects.ValueTypes;
using PluginsCommonAccessLibrary;

namespace FenleLix.ViewModels.TreeViewModelDataTypes
{
    public class FixpointViewModel: ITypableValue
    {
        private readonly FixPoint _fixPoint;


        public FixpointViewModel(FixPoint fixpoint)
        {
            _fixPoint = fixpoint;
        }

        public object Clone()
        {
            return new FixpointViewModel(_fixPoint);
        }

        public bool CompareType(ITypableValue value)
        {
            var compareObj = value as FixpointViewModel;
            // A null or non-fixpoint argument makes the right side null, so the comparison gives
            // false.
            return _fixPoint.PointPosition == compareObj?._fixPoint.PointPosition;

        }
        public object ModelValue => _fixPoint;
        /// <summary>
        /// Zero at the same point position, so the null value still passes CompareType against this
        /// one.
        /// </summary>
        public ITypableValue NullValue => new FixpointViewModel(new FixPoint(0, _fixPoint.PointPosition));
        public FixPoint FixPointModel => _fixPoint;
        #region equals

        public override bool Equals(object obj)
        {
            if (!(obj is FixpointViewModel))
                return false;

            var b = (FixpointViewModel) obj;
            return _fixPoint.Equals(b._fixPoint);
        }

        public override int GetHashCode()
        {
            return _fixPoint.GetHashCode();
        }

        public override string ToString()
        {
            // Only the stored Value is printed; the point position is not applied.
            return _fixPoint.Value.ToString();
        }
        #endregion
    }
}
