/*
 * A data-contract settings object whose IsAutoCheckEnabled flag starts true, whether it is built
 * by the constructor or by deserialization.
 */
using System.Runtime.Serialization;

namespace FenleLix.Classes
{
    [DataContract]
    public class UpdateInfo {
        public UpdateInfo() {
            IsAutoCheckEnabled = true;
        }

        /// <summary>
        /// DataContract deserialization does not run the constructor, so this hook sets the default
        /// before stored members are read. A stored false still wins.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context) {
            IsAutoCheckEnabled = true;
        }

        [DataMember]
        public bool IsAutoCheckEnabled { get; private set; }
    }
}
