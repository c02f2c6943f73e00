// Stand-in for the DevExpress MVVM/XAML surface used by the parts: POCO view models made by ViewModelSource.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Castle.DynamicProxy;

namespace DevExpress.Mvvm.POCO
{
    /// <summary>
    /// Makes a POCO view model: an instance of a generated subclass of T whose virtual
    /// auto-properties notify (INotifyPropertyChanged, and INotifyPropertyChanging when the
    /// POCOViewModel attribute asks for it) and call On{Name}Changing / On{Name}Changed when their
    /// value changes; whose virtual get-only properties of an interface type named *Service return
    /// the service from its own ServiceContainer; which implements ISupportParentViewModel and
    /// ISupportServices; and whose public parameterless void or Task methods are bindable as
    /// {Name}Command.
    /// </summary>
    public static class ViewModelSource
    {
        public static T Create<T>() where T : class
        {
            var constructor = typeof(T).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                Type.EmptyTypes, null);
            return (T)Create(typeof(T), constructor, Enumerable.Empty<Expression>(), null);
        }

        /// <summary>
        /// Takes a constructor call, optionally with member assignments, as in
        /// () => new T(args) { Property = value }.
        /// </summary>
        public static T Create<T>(Expression<Func<T>> constructorExpression) where T : class
        {
            var body = constructorExpression.Body;
            var init = body as MemberInitExpression;
            var newExpression = init?.NewExpression ?? (NewExpression)body;
            return (T)Create(newExpression.Type, newExpression.Constructor, newExpression.Arguments, init?.Bindings);
        }

        private static object Create(Type type, ConstructorInfo constructor, IEnumerable<Expression> arguments,
            IEnumerable<MemberBinding> bindings)
        {
            var info = PocoTypeInfo.Get(type);
            var parameterTypes = new[] { typeof(IInterceptor[]) }
                .Concat(constructor.GetParameters().Select(parameter => parameter.ParameterType));
            var proxyConstructor = info.ProxyType.GetConstructors()
                .First(c => c.GetParameters().Select(parameter => parameter.ParameterType).SequenceEqual(parameterTypes));

            var interceptors = Expression.Constant(new IInterceptor[] { new PocoInterceptor(info) });
            Expression body = Expression.New(proxyConstructor, new Expression[] { interceptors }.Concat(arguments));
            if (bindings != null)
            {
                body = Expression.MemberInit((NewExpression)body, bindings);
            }

            return Expression.Lambda<Func<object>>(body).Compile(preferInterpretation: true)();
        }
    }

    public static class POCOViewModelExtensions
    {
        /// <summary>
        /// Raises PropertyChanged for the property read by the expression. An object not made by
        /// ViewModelSource has no generated PropertyChanged, so nothing is raised for it.
        /// </summary>
        public static void RaisePropertyChanged<T, TProperty>(this T viewModel, Expression<Func<T, TProperty>> propertyExpression)
        {
            PocoInterceptor.Of(viewModel)?.RaisePropertyChanged(viewModel, PropertyNames.Of(propertyExpression));
        }

        /// <summary>
        /// Looks the service up in the view model's ServiceContainer (and so in its parents).
        /// </summary>
        public static T GetService<T>(this object viewModel) where T : class
        {
            return ((ISupportServices)viewModel).ServiceContainer.GetService<T>();
        }
    }
}
