// Stand-in for Ninject's module base class: Load declares the bindings with Bind.
using Ninject.Syntax;

namespace Ninject.Modules
{
    public abstract class NinjectModule : INinjectModule
    {
        public IKernel Kernel { get; private set; }

        public void OnLoad(IKernel kernel)
        {
            Kernel = kernel;
            Load();
        }

        public abstract void Load();

        protected IBindingToSyntax<T> Bind<T>()
        {
            return Kernel.Bind<T>();
        }
    }
}
