/*
 * Progress page that is indeterminate when no Progress<int> is passed; otherwise each reported
 * value is copied into Progress.
 */
using System;
using DevExpress.Mvvm.DataAnnotations;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    [POCOViewModel]
    public class FirmwareProgressViewModel : BaseFirmwaveContentViewModel
    {
        public virtual int Progress { get; set; }

        public bool IsIndeterminate { get; }

        public FirmwareProgressViewModel(Progress<int> progress=null)
        {
            IsIndeterminate = progress == null;
            ProgressReporter = progress;

            if (IsIndeterminate) return;

            // Progress<int> raises ProgressChanged on the synchronization context it was created
            // on, so Progress is updated there.
            progress.ProgressChanged += (sender, i) => Progress = i;
        }

        public IProgress<int> ProgressReporter { get; }
    }
}
