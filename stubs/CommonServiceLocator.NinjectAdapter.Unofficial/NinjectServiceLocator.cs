// Stand-in for the unofficial Ninject adapter of CommonServiceLocator: resolves through a Ninject kernel.
using System;
using System.Collections.Generic;
using Ninject;

namespace CommonServiceLocator.NinjectAdapter.Unofficial
{
    public class NinjectServiceLocator : ServiceLocatorImplBase
    {
        private readonly IKernel _kernel;

        public NinjectServiceLocator(IKernel kernel)
        {
            _kernel = kernel;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            // The kernel has no named bindings, so a key matches none.
            if (key != null)
            {
                throw new InvalidOperationException($"No binding for {serviceType} is named {key}.");
            }

            return _kernel.Get(serviceType);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return _kernel.GetAll(serviceType);
        }
    }
}
