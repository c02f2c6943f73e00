/*
 * Holds the open project, the file it lives in and the modules MEF composes in: communications,
 * tree-view plugin factories, a watch and a DHCP controller. NewProject, OpenProject and
 * SaveProject replace or write the project, and each change of Project raises both PropertyChanged
 * and ProjectChanged. Saving and loading share one serializer setup. It first registers every
 * communication module's known types on the current project, so module-specific objects in the
 * project graph can be written and read. IP addresses pass through IpAddressSurrogate in both
 * directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;
using DHCPLibrary;
using PluginsCommonAccessLibrary;
using WatchCommonAccessLibrary;

namespace FenleLix.Models
{
    /// <summary>
    /// Модель приложения: текущий проект, его файл и модули, найденные MEF.
    /// </summary>
    [Export(typeof(MainApplicationModel))]
    public class MainApplicationModel : INotifyPropertyChanged
    {
        private Project _project = new Project();
        private string _projectFilePath;

        /// <summary>
        /// MEF fills this on composition; the initial empty lists keep Communications enumerable
        /// before that happens.
        /// </summary>
        [ImportMany(typeof(ICommunication))]
        private IEnumerable<ICommunication> _onlineCommunications = new List<ICommunication>();

        [ImportMany(typeof(IOfflineCommunication))]
        private IEnumerable<IOfflineCommunication> _offlineCommunications = new List<IOfflineCommunication>();

        /// <summary>
        /// Every communication module: those exported as ICommunication, then the offline ones.
        /// </summary>
        public IEnumerable<ICommunication> Communications => _onlineCommunications.Concat(_offlineCommunications);

        [ImportMany(typeof(ITreeViewModule))]
        public IEnumerable<ITreeViewModule> PluginsFactories { get; set; }

        [Import(typeof(IWatch))]
        public IWatch Watch { get; set; }

        public DhcpController DhcpController { get; } = new DhcpController();

        public Project Project
        {
            get { return _project; }
            private set
            {
                _project = value;
                OnPropertyChanged(nameof(Project));
                // ProjectChanged fires after PropertyChanged, and the new project is already
                // stored when either runs.
                ProjectChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Файл проекта; null, пока новый проект не сохранён.
        /// </summary>
        public string ProjectFilePath
        {
            get { return _projectFilePath; }
            private set
            {
                _projectFilePath = value;
                OnPropertyChanged(nameof(ProjectFilePath));
            }
        }

        public event EventHandler ProjectChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public void NewProject()
        {
            // The path is cleared before the project is replaced, so ProjectChanged handlers
            // already see no file for the new project.
            ProjectFilePath = null;
            Project = new Project();
        }

        /// <summary>
        /// The project takes the file's name and is written with the types of every module.
        /// </summary>
        public void SaveProject(string path)
        {
            // A file named Plant1.xml, for example, names the project Plant1. The name is changed
            // before writing, so it stays changed even if the write then fails.
            Project.ProjectName = Path.GetFileNameWithoutExtension(path);
            // Written whole once serialised, so a failed save leaves the file as it was.
            using (var stream = new MemoryStream())
            {
                CreateSerializer().WriteObject(stream, Project);
                File.WriteAllBytes(path, stream.ToArray());
            }
            // This is reached only after the write succeeded, so a failed save keeps the old path.
            ProjectFilePath = path;
        }

        public void OpenProject(string path)
        {
            Project project;
            using (var stream = File.OpenRead(path))
            {
                // CreateSerializer takes its known types from the current _project plus the
                // modules, not from the project being loaded.
                project = (Project)CreateSerializer().ReadObject(stream);
            }
            // Path and project change only after a complete read and cast, so a failure leaves
            // both as they were.
            ProjectFilePath = path;
            Project = project;
        }

        private DataContractSerializer CreateSerializer()
        {
            foreach (var communication in Communications)
            {
                // Known types accumulate on the current project. The serializer is built from them
                // right after, so any type a module declares is accepted.
                Project.AddKnownTypes(communication.KnownTypes);
            }
            // The surrogate type is added as a known type here and set as the surrogate provider
            // on the next line, so IP addresses are translated by it when writing and reading.
            var serializer = new DataContractSerializer(typeof(Project), _project.GetKnownTypes().Append(typeof(IpAddressSurrogate)));
            serializer.SetSerializationSurrogateProvider(new IpAddressSurrogate());
            return serializer;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
