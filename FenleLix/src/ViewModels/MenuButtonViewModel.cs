#region Usings 

using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Ribbon;
using System;
using System.Windows.Input;
using Jalmenex.Common.Tools.Logging;
using Jalmenex.UI.Framework.Converters;

#endregion

namespace FenleLix.ViewModels
{
    /// <summary>
    /// Класс модели вида кнопки главного меню.
    /// </summary>
    [POCOViewModel(ImplementINotifyPropertyChanging = true)]
    public class MenuButtonViewModel
    {
        /// <summary>
        /// Ключ горячих клавиш
        /// </summary>
        public virtual string KeyGesture { get; set; }

        /// <summary>
        /// Заголовок кнопки.
        /// </summary>
        public virtual string Title { get; set; }

        /// <summary>
        /// Доступность кнопки
        /// </summary>
        public virtual bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Видимость кнопки.
        /// </summary>
        public virtual bool IsVisible { get; set; }

        /// <summary>
        /// Текст подсказки.
        /// </summary>
        public virtual string Tooltip { get; set; }

        /// <summary>
        /// Текст подсказки для доступной кнопки
        /// </summary>
        public string EnabledTooltip { get; set; }

        /// <summary>
        /// Текст подсказки для недоступной кнопки
        /// </summary>
        public string DisabledTooltip { get; set; }
        /// <summary>
        /// Команда привязанная к кнопки.
        /// </summary>
        public virtual IDelegateCommand Command { get; set; }

        /// <summary>
        /// Параметры передающиеся команды, привязанной к кнопке.
        /// </summary>
        public virtual object CommandParameter { get; set; }

        /// <summary>
        /// Изображение кнопки.
        /// </summary>
        public virtual System.Drawing.Bitmap SmallImageBitmap { get; set; }

        /// <summary>
        /// A fresh ImageSource is converted from the bitmap on every read; null when there is no
        /// bitmap.
        /// </summary>
        public virtual System.Windows.Media.ImageSource SmallImageSource {
            get
            {
                if(SmallImageBitmap == null) {  return null; }
                return new BitmapToImageSourceConverter().Convert(SmallImageBitmap, null, null,System.Globalization.CultureInfo.CurrentCulture) as System.Windows.Media.ImageSource;

            }
        }

        public virtual System.Drawing.Bitmap LargeImageBitmap { get; set; }

        /// <summary>
        /// Not virtual, so unlike SmallImageSource it does not get the POCO change notices.
        /// </summary>
        public System.Windows.Media.ImageSource LargeImageSource
        {
            get
            {
                if (LargeImageBitmap == null) { return null; }
                return new BitmapToImageSourceConverter().Convert(LargeImageBitmap, null, null, System.Globalization.CultureInfo.CurrentCulture) as System.Windows.Media.ImageSource;

            }
        }
        /// <summary>
        /// Keeps the tooltip in step with whether the command can run with the button's parameter.
        /// </summary>
        protected void CommandOnCanExecuteChanged(object sender, EventArgs eventArgs) {
            Tooltip = Command.CanExecute(CommandParameter) ? EnabledTooltip: DisabledTooltip; }

        /// <summary>
        /// Called through the POCO ImplementINotifyPropertyChanging naming convention before
        /// Command changes; it unhooks the old command and hooks the new one so only one stays
        /// subscribed. A null new value throws.
        /// </summary>
        protected void OnCommandChanging(IDelegateCommand newValue)
        {
            if (Command != null) { Command.CanExecuteChanged -= CommandOnCanExecuteChanged; }
            newValue.CanExecuteChanged += CommandOnCanExecuteChanged;
        }
    }
}
