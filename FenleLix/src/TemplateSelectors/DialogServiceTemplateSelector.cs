/*
 * Chooses a dialog's data template by the type of its view model. An UpdateFirmwareViewModel gets
 * FirmwareTemplate, a DeviceCommunicationViewModel gets DeviceCommunicationTemplate, and any other
 * item, null included, gets null.
 */
using System.Windows;
using System.Windows.Controls;
using FenleLix.ViewModels;
using FenleLix.ViewModels.UpdateFirmwareViewModels;

namespace FenleLix.TemplateSelectors
{
        public class DialogServiceTemplateSelector : DataTemplateSelector
        {
            public DataTemplate FirmwareTemplate { get; set; }
            public DataTemplate DeviceCommunicationTemplate { get; set; }

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                // The checks use 'is', so subclasses of these view models match too.
                if (item is UpdateFirmwareViewModel)
                    return FirmwareTemplate;

                if (item is DeviceCommunicationViewModel)
                    return DeviceCommunicationTemplate;

                return null;
            }
        }
}
