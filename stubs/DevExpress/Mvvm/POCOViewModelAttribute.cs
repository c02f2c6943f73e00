// Stand-in for the DevExpress MVVM/XAML surface used by the parts: marks view models made by ViewModelSource.
using System;

namespace DevExpress.Mvvm.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class POCOViewModelAttribute : Attribute
    {
        /// <summary>
        /// The generated view model also implements INotifyPropertyChanging.
        /// </summary>
        public bool ImplementINotifyPropertyChanging { get; set; }

        /// <summary>
        /// Only false (the default: no IDataErrorInfo) is used by the parts.
        /// </summary>
        public bool ImplementIDataErrorInfo { get; set; }
    }
}
