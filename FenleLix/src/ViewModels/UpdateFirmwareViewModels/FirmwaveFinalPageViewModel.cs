/*
 * Final page showing a closing message and one view model for each additional service command.
 * Each command view model gets this page as its parent, so it can find services through this
 * page's container.
 */
using System.Collections.Generic;
using System.Linq;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    [POCOViewModel]
    public class FirmwaveFinalPageViewModel : BaseFirmwaveContentViewModel, ISupportParentViewModel
    {
        public string FinalMessage { get; }

        public IEnumerable<AdditionalUpdateServiceCommandViewModel> Commands { get; }

        public FirmwaveFinalPageViewModel(object parentVm, string finalMessage, IEnumerable<AdditionalUpdateServiceCommand> commands)
        {
            ParentViewModel = parentVm;
            FinalMessage = finalMessage;
            // Select is lazy, so every enumeration of Commands builds new command view models
            // through ViewModelSource.Create.
            Commands = commands.Select(com => ViewModelSource.Create(() => new AdditionalUpdateServiceCommandViewModel(this, com)));
        }
        #region services
        public object ParentViewModel { get; set; }

        private IServiceContainer _serviceContainer = null;
        public IServiceContainer ServiceContainer => _serviceContainer ?? (_serviceContainer = new ServiceContainer(this));

        public virtual INotificationService NotificationService => ServiceContainer.GetService<INotificationService>(ServiceSearchMode.PreferLocal);
        #endregion
    }
}
