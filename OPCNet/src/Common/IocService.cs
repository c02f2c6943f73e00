using CommonServiceLocator.NinjectAdapter.Unofficial;
using CommonServiceLocator;
using Ninject;

namespace OPCNet.Common
{
	/// <summary>
	/// Сервис для инжекции объектов (зависимостей)
	/// </summary>
	public sealed class IocService
	{
		private static readonly object SyncObj = new object();

		#region Constructor

		/// <summary>
		/// Creating the kernel also registers it as the global service locator, so ServiceLocator
		/// works only after Instance is first read.
		/// </summary>
		private IocService()
		{
			// setup default kernel
			Kernel = new StandardKernel(new IocDependencyModule());

			// setup the service locator
			var serviceProvider = new NinjectServiceLocator(Kernel);
			ServiceLocator.SetLocatorProvider(() => serviceProvider);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the global kernel.
		/// </summary>
		
		public IKernel Kernel { get; private set; }

		#endregion

		#region Instance

		private static IocService _instance;

		/// <summary>
		/// Gets the singleton instance.
		/// </summary>
		/// <value>The instance.</value>
		public static IocService Instance
		{
			// Double-checked locking builds the kernel once even if several threads ask at the
			// same time.
			get
			{
				if (_instance == null)
				{
					lock (SyncObj)
					{
						if (_instance == null)
						{
							_instance = new IocService();
						}
					}
				}

				return _instance;
			}
		}
		#endregion
	}
}
