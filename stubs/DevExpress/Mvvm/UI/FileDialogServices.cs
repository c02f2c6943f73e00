// Stand-in for the DevExpress MVVM/XAML surface used by the parts: the file and folder dialog services, over the WPF dialogs.
using System.IO;
using Microsoft.Win32;

namespace DevExpress.Mvvm.UI
{
    /// <summary>
    /// Диалог открытия файла для IOpenFileDialogService.
    /// </summary>
    public class OpenFileDialogService : IOpenFileDialogService
    {
        public string Filter { get; set; }

        public bool Multiselect { get; set; }

        public FileInfo File { get; private set; }

        public bool ShowDialog()
        {
            var dialog = new OpenFileDialog { Filter = Filter, Multiselect = Multiselect };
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
