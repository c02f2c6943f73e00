/*
 * Serializable update settings; automatic update checks are on by default when constructed.
 */
using System.Runtime.Serialization;

namespace OPCNet.ViewModel.Updater
{
    [DataContract]
    public class UpdateInfo
    {
        public UpdateInfo()
        {
            IsAutoCheckEnabled = true;
        }
        [DataMember]
        public bool IsAutoCheckEnabled { get; private set; }
    }
}
