/*
 * Declares the Ninject bindings the application resolves: settings, logging, configuration and
 * device storages, dialog services, view models, factories and licensing services. Bindings marked
 * InSingletonScope yield one shared instance per kernel, and the others give a new instance on
 * each resolve. The tree view module is not bound to a class but loaded from MEF exports found in
 * the working directory.
 */
using System.IO;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using Ninject.Modules;
using OPCNet.Common.Concrete;
using OPCNet.Common.Interfaces;
using OPCNet.Communication;
using OPCNet.Communication.Logging;
using OPCNet.Communication.Logging.Interfaces;
using OPCNet.Communication.JalmenexCloud;
using OPCNet.Configuration.AppSettings;
using PluginsCommonAccessLibrary;

namespace OPCNet.Common
{
	///<summary>
	/// Модуль для декларативной инжекции зависимостей 
	///</summary>
	internal class IocDependencyModule : NinjectModule
	{
		#region Overriden methods

		/// <summary>
		/// Loads the module into the kernel.
		/// </summary>
		public override void Load()
		{
			//
			// services
			//
			Bind<OPCNet.Common.Interfaces.IAppSettings>().To<AppSettings>().InSingletonScope();

			// The factory runs on the first resolve only, and singleton scope keeps its result for
			// the kernel's lifetime.
			Bind<OPCNet.Logging.ILoggingSys>().ToMethod((x) => { return OPCNet.Logging.LoggingSysFactory.GetInstance(); }).InSingletonScope();

			Bind<ILoggingComm>().ToMethod((x) => { return OPCNet.Communication.Logging.LoggingCommFactory.GetInstance(); }).InSingletonScope();

			// Transient, so each resolve creates a new storage. Every one gets the CFG folder
			// under the application folder as its constructor argument.
			Bind<OPCNet.Configuration.Configurations.IConfigurationStorage>().To<OPCNet.Configuration.Configurations.ConfigurationCryptoFileStorage>()
			.WithConstructorArgument(Path.Combine(AppEnviroment.ApplicationFolder, "CFG"));
			Bind<OPCNet.Configuration.Configurations.IConfiguratorManager>().To<OPCNet.Configuration.Configurations.ConfiguratorManager>().InSingletonScope();

			Bind<OPCNet.Configuration.Devices.IStandartDevicesStorage>().To<OPCNet.Configuration.Devices.StandartDevicesFileStorage>();
			Bind<OPCNet.Configuration.Devices.ICodesysDevicesStorage>().To<OPCNet.Configuration.Devices.CodesysDevicesStorage>();
			Bind<OPCNet.Configuration.Devices.IStandartDevicesManager>().To<OPCNet.Configuration.Devices.StandartDeviceManager>().InSingletonScope();

			Bind<IMessageBoxService>().To<DXMessageBoxService>();
			// Multiselect is set to false on each created service, so the open dialog returns one
			// file.
			Bind<IOpenFileDialogService>().To<OpenFileDialogService>().WithPropertyValue("Multiselect", false);
			Bind<ISaveFileDialogService>().To<SaveFileDialogService>();			
			Bind<OPCNet.Core.ServerCore>().ToSelf().InSingletonScope();
			Bind<IJalmenexCloudCommunicationProtocol>().To<JalmenexCloudCommunicationProtocol>();

			//
			// managers
			//
			Bind<OPCNet.ViewModel.MainViewModel>().ToSelf();

			Bind<IUndoManager>().To<UndoManager>().InSingletonScope();
			// Singleton scope means the plugin directory is scanned once, on the first request for
			// ITreeViewModule.
			Bind<ITreeViewModule>().ToMethod(ctx => LoadPlugin()).InSingletonScope();

			Bind<IFactoryCommunicationProtocol>().To<FactoryCommunicationProtocol>().InSingletonScope();
			Bind<IFactoryDevicesPollingManager>().To<FactoryDevicesPollingManager>().InSingletonScope();

			Bind<OPCNet.ViewModel.AdditionalActions.Factory.IFactoryAdditionalActions>().To<OPCNet.ViewModel.AdditionalActions.Factory.FactoryAdditionalActions>().InSingletonScope();
			Bind<OPCNet.ViewModel.AdditionalActions.Factory.IFactoryAdditionalActionParameters>().To<OPCNet.ViewModel.AdditionalActions.Factory.FactoryAdditionalActionParameters>().InSingletonScope();
			Bind<OPCNet.ViewModel.AdditionalActions.AdditionalActionsAreaViewModel>().ToSelf();

		    // A single clipboard instance is shared by every consumer of ICopyPasteManager.
		    Bind<ICopyPasteManager>().To<CopyPasteManager>().InSingletonScope();
		    // For serial number licensing
		    Bind<IPackageLogging>().To<PackageLogging>();
		    Bind<OPCNet.Licensing.ILicenseService>().To<OPCNet.Licensing.LicenseService>();
		    Bind<OPCNet.Licensing.SerialNumberService.ISerialNumberService>().To<OPCNet.Licensing.SerialNumberService.SerialNumberService>();
        }

		
		#endregion

		#region Private methods

		/// <summary>
		/// Looks in the current working directory, which need not be the application folder used
		/// for CFG above.
		/// </summary>
		private ITreeViewModule LoadPlugin()
		{
			using (var aggregateCatalog = new System.ComponentModel.Composition.Hosting.AggregateCatalog())
			{
				aggregateCatalog.Catalogs.Add(new System.ComponentModel.Composition.Hosting.DirectoryCatalog("."));
				var compositionContainer = new System.ComponentModel.Composition.Hosting.CompositionContainer(aggregateCatalog);

				// GetExportedValue throws when the catalog holds no export of ITreeViewModule, or
				// more than one.
				return compositionContainer.GetExportedValue<ITreeViewModule>();
			}
		}

		#endregion
	}
}
