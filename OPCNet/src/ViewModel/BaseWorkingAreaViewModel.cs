using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace OPCNet.ViewModel
{
    /// <summary>
    /// Рабочая область: показывает выбранные в дереве элементы.
    /// </summary>
    public abstract class BaseWorkingAreaViewModel : ViewModelBase, IDisposable
    {
        public abstract IList<ViewModelBase> SelectedElements { get; set; }

        public abstract string CurrentObjectTitle { get; }

        public void Dispose()
        {
            Disposing();
        }

        /// <summary>
        /// Отписывает область от сообщений о выборе.
        /// </summary>
        protected virtual void Disposing()
        {
            Cleanup();
        }
    }
}
