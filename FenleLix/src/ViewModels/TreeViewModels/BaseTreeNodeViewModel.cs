/*
 * Shared base for tree node view models. It provides PropertyChanged raised from property lambdas
 * and a ValueChanged event that derived nodes use to pass edits up the tree.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using DevExpress.Mvvm.POCO;

namespace FenleLix.ViewModels.TreeViewModels
{
    public abstract class BaseTreeNodeViewModel : INotifyPropertyChanged
    {
        protected void OnPropertyChanged<T>(Expression<Func<T>> action)
        {
            // The lambda must be a plain property access such as () => IsChanged, which yields
            // "IsChanged". Any other body fails the MemberExpression cast in GetPropertyName with
            // an InvalidCastException.
            OnPropertyChanged(GetPropertyName(action));
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a NullReferenceException.
            var handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler ValueChanged;

        private static string GetPropertyName<T>(Expression<Func<T>> action)
        {
            var expression = (MemberExpression)action.Body;
            return expression.Member.Name;
        }

        protected virtual void OnValueChanged()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
