/*
 * Attaches option objects to a single node based on its property value. Folders with value 40 are
 * treated as network containers and get communication options on fixed child positions. Value 30
 * gets a time-settings option, and every node gets an AdditionalIdOption carrying its index.
 */
using System;
using System.Collections.Generic;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Interfaces;
using CommonMxCommunication.Properties;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Options;

namespace CommonMxCommunication.Strategies
{
    public class TreeOptionAnalistVersion1 : ITreeOptionAnalist
    {
        public void SetNodeOptions(Node node, List<AdditionalStatus> additionalStatuses)
        {
            if (node.Property.FullValue == 40 && node.IsFolder)
            {
                SetNetworkContainerOptions(node, additionalStatuses);
            }

            if (node.Property.FullValue == 30)
            {
                node.Options.Add(new TimeSettingsOption());
            }

            node.Options.Add(new AdditionalIdOption(node.Index));
        }

        /// <summary>
        /// Expects a fixed shape: a first child with at least seven children and a second child
        /// with at least two. If the shape differs, the index throws and a warning is added.
        /// Options attached before the failure stay in place.
        /// </summary>
        private void SetNetworkContainerOptions(Node node, List<AdditionalStatus> additionalStatuses)
        {
            try
            {
                // Children 0–2 get CommunicationOption and children 3–6 get
                // CommunicationConfigurationOption.
                var netSertingsNode = node.Children[0];

                netSertingsNode.Children[0].Options.Add(new CommunicationOption());
                netSertingsNode.Children[1].Options.Add(new CommunicationOption());
                netSertingsNode.Children[2].Options.Add(new CommunicationOption());

                netSertingsNode.Children[3].Options.Add(new CommunicationConfigurationOption());
                netSertingsNode.Children[4].Options.Add(new CommunicationConfigurationOption());
                netSertingsNode.Children[5].Options.Add(new CommunicationConfigurationOption());
                netSertingsNode.Children[6].Options.Add(new CommunicationConfigurationOption());

                var timeSettingNode = node.Children[1];

                timeSettingNode.Children[0].Options.Add(new CommunicationConfigurationOption());

                // Only checks that the second time-setting child exists, so a missing one yields
                // the warning.
                _ = timeSettingNode.Children[1];
            }
            catch (Exception)
            {
                additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Warning, Resources.TreeOptionsError));
            }
        }
    }

}
