namespace FenleLix.Tools
{
    /// <summary>
    /// Представляет ViewModel, которая имеет возможность запретить закрытие
    /// </summary>
    public interface IAllowCloseViewModel
    {
        /// <summary>
        /// Показывает, разрешено ли закрытие ViewModel
        /// </summary>
        bool AllowClose { get; }
    }
}
