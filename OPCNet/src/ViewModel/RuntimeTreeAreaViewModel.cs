/*
 * Runtime tree area whose only root is a view model for the given server object, created lazily on
 * first use. The constructor restores collapsed and selected elements by Id and falls back to
 * selecting the root when nothing matches. The search for selected elements runs depth-first over
 * the whole tree. Added selections are forwarded through SendMessageSelectedViewModel, but only
 * while every selected element is a BaseObjectViewModel.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using DevExpress.Xpf.CodeView;
using OPCNet.Model.Configuration;
using OPCNet.Model.Runtime;
using OPCNet.ViewModel.Base;
using OPCNet.ViewModel.TreeObjects;

namespace OPCNet.ViewModel
{
    public class RuntimeTreeAreaViewModel : BaseTreeAreaViewModel
    {
        private readonly string _name;
        private readonly ServerObject _serverObject;
        private List<BaseObjectViewModel> _server;

        public RuntimeTreeAreaViewModel(ConfigurationServer config, 
            ServerObject serverObject, 
            IEnumerable<Guid> initSelectedElements, 
            IEnumerable<Guid> initCollapsedElements)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }
            if (serverObject == null)
            {
                throw new ArgumentNullException("serverObject");
            }
            _name = config.Name;
            _serverObject = serverObject;
            // CollaseTreeElements is handed the collapsed Ids before the selection is restored.
            if (initCollapsedElements != null)
            {
                CollaseTreeElements(initCollapsedElements);
            }
            if (initSelectedElements != null)
            {
                // Ids that match no element are left out without error.
                SelectedElements.AddRange(FindHierarchical(Server.FirstOrDefault(), model => initSelectedElements.Contains(model.Id)));
            }
            // Makes the area start with a selection; First reads Server, which creates the root on
            // first access.
            if (SelectedElements.Count == 0)
            {
                SelectedElements.Add(Server.First());
            }
        }

        protected override void SelectedElementsChanged(IList<ViewModelBase> addElements, IList<ViewModelBase> removeElements)
        {
            // Removals alone send nothing, and neither does a selection mixing in other view model
            // types.
            if (addElements.Any())
            {
                if (SelectedElements.All(e => e is BaseObjectViewModel))
                {
                    SendMessageSelectedViewModel(SelectedElements.Select(e => e as BaseObjectViewModel).ToList());
                }
            }
        }

        public override string Name
        {
            get { return _name; }
            // Assignments are ignored; the name stays the one taken from the configuration.
            set { }
        }

        public List<BaseObjectViewModel> Server
        {
            get { return _server ?? (_server = new List<BaseObjectViewModel>(new [] { new ServerObjectViewModel(_serverObject) }));}
        }

        public override IEnumerable<ViewModelBase> FindElements(Predicate<ITreeObjectViewModel> predicate)
        {
            return FindHierarchical(Server.FirstOrDefault(), predicate);
        }

        /// <summary>
        /// Pre-order search: each element is tested before its children. Take a server root with
        /// one node holding two devices, where the predicate matches the root and the second
        /// device: the result is the root followed by the second device. A null element yields an
        /// empty list.
        /// </summary>
        private IEnumerable<BaseObjectViewModel> FindHierarchical(BaseObjectViewModel element, Predicate<BaseObjectViewModel> predicate)
        {
            var result = new List<BaseObjectViewModel>();
            if (element == null)
            {
                return result;
            }
            if (predicate(element))
            {
                result.Add(element);
            }
            foreach (var childElement in element.ChildObjects)
            {
                result.AddRange(FindHierarchical(childElement, predicate));
            }
            return result;
        }


    }
}
