/*
 * A server-level tree item whose extra text puts the number of tags in the wrapped object's tag
 * list into a localized title.
 */
using OPCNet.Localization;
using OPCNet.Model.Runtime;

namespace OPCNet.ViewModel.TreeObjects
{
    public class ServerObjectViewModel : BaseObjectViewModel
    {
        public ServerObjectViewModel(BaseObject treeObject)
            : base(treeObject)
        {
        }

        public string CountTagInfo { get { return string.Format(AppResources.OPCNet_UI_TitleConfigAdditAppInfo, Object.TagsList.Count); } }
    }
}
