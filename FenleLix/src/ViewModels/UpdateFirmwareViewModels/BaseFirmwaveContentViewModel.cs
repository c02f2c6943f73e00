/*
 * Base for firmware update pages: a subclass calls OnOperationCompleted to raise
 * OperationCompleted for whatever hosts the page.
 */
using System;
using DevExpress.Mvvm;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    public class BaseFirmwaveContentViewModel
    {
        public event EventHandler OperationCompleted;

        protected virtual void OnOperationCompleted()
        {
            OperationCompleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
