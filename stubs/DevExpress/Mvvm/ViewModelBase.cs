// Stand-in for the DevExpress MVVM/XAML surface used by the parts: base class of hand-written view models.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace DevExpress.Mvvm
{
    public abstract class ViewModelBase : INotifyPropertyChanged, ISupportServices, ISupportParentViewModel
    {
        private IServiceContainer _serviceContainer;

        public event PropertyChangedEventHandler PropertyChanged;

        IServiceContainer ISupportServices.ServiceContainer => ServiceContainer;

        object ISupportParentViewModel.ParentViewModel { get; set; }

        protected IServiceContainer ServiceContainer => _serviceContainer ?? (_serviceContainer = new ServiceContainer(this));

        protected T GetService<T>() where T : class
        {
            return ServiceContainer.GetService<T>();
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> expression)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyNames.Of(expression)));
        }
    }

    internal static class PropertyNames
    {
        /// <summary>
        /// Name of the property read by a lambda such as () => Name or vm => vm.Name.
        /// </summary>
        public static string Of(LambdaExpression expression)
        {
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
