using System.IO;
using DevExpress.Mvvm;
using Microsoft.Win32;

namespace FenleLix.Service
{
    /// <summary>
    /// Диалог открытия файла для IOpenFileDialogService.
    /// </summary>
    public class OpenFileDialogService : IOpenFileDialogService
    {
        public string Filter { get; set; }

        public FileInfo File { get; private set; }

        public bool ShowDialog()
        {
            var dialog = new OpenFileDialog { Filter = Filter };
            if (dialog.ShowDialog() != true)
            {
                return false;
            }
            File = new FileInfo(dialog.FileName);
            return true;
        }
    }

    /// <summary>
    /// Диалог сохранения файла для ISaveFileDialogService.
    /// </summary>
    public class SaveFileDialogService : ISaveFileDialogService
    {
        public string DefaultFileName { get; set; }

        public string Filter { get; set; }

        public FileInfo File { get; private set; }

        public bool ShowDialog()
        {
            var dialog = new SaveFileDialog { Filter = Filter, FileName = DefaultFileName ?? string.Empty };
            if (dialog.ShowDialog() != true)
            {
                return false;
            }
            File = new FileInfo(dialog.FileName);
            return true;
        }
    }

    /// <summary>
    /// Диалог выбора папки для IFolderBrowserDialogService.
    /// </summary>
    public class FolderBrowserDialogService : IFolderBrowserDialogService
    {
        public string ResultPath { get; private set; }

        public bool ShowDialog()
        {
            var dialog = new OpenFolderDialog();
            if (dialog.ShowDialog() != true)
            {
                return false;
            }
            ResultPath = dialog.FolderName;
            return true;
        }
    }
}
