/*
 * Sums up whether the tag objects under a group are enabled, as one three-way state for display.
 */
using System.Linq;
using OPCNet.Common.TypeData;
using OPCNet.Model.Runtime;

namespace OPCNet.ViewModel.TreeObjects
{
    public class GroupObjectViewModel : BaseObjectViewModel
    {
        public GroupObjectViewModel(BaseObject treeObject)
            : base(treeObject)
        {
        }

        public TypeTagGroupState TagGroupState
        {
            get
            {
                var tags = Object.FindChildren<TagObject>();
                // A null result, no tags, or no enabled tag all give AllDisable. E.g. three tags
                // with one enabled give Mixed.
                if (tags != null && tags.Count > 0)
                {
                    if (tags.All(t=>t.Enabled))
                    {
                        return TypeTagGroupState.AllEnabled;
                    } if (tags.Any(t=>t.Enabled))
                    {
                        return TypeTagGroupState.Mixed;
                    }
                }
                return TypeTagGroupState.AllDisable;
            }
        }
    }
}
