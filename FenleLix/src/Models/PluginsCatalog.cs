using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;

namespace FenleLix.Models
{
    /// <summary>
    /// Каталог MEF программы: её собственная сборка и сборки модулей, лежащие рядом с ней.
    /// </summary>
    public static class PluginsCatalog
    {
        /// <summary>
        /// The plug-in assemblies: the communications (MX over Modbus, file-configured devices,
        /// offline), the tree-view module and the watch.
        /// </summary>
        public static IReadOnlyList<string> PluginFiles { get; } = new[]
        {
            "CommonMxCommunication.dll",
            "FileConfigurationCommunication.dll",
            "OfflineCommunication.dll",
            "PluginsCommonAccessLibrary.dll",
            "WatchCommonAccessLibrary.dll"
        };

        public static AggregateCatalog Create(string folder)
        {
            var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(MainApplicationModel).Assembly));
            foreach (var file in PluginFiles)
            {
                catalog.Catalogs.Add(new AssemblyCatalog(Path.Combine(folder, file)));
            }
            return catalog;
        }
    }
}
