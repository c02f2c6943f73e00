/*
 * Exposes a tag's enabled flag for display. The wrapped object must be a TagObject, or reading
 * Enabled throws.
 */
using OPCNet.Model.Runtime;

namespace OPCNet.ViewModel.TreeObjects
{
    public class TagObjectViewModel : BaseObjectViewModel
    {
        public TagObjectViewModel(BaseObject treeObject)
            : base(treeObject)
        {
        }

        public bool Enabled { get { return ((TagObject)Object).Enabled; } }
    }
}
