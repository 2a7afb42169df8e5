/*
 * Data contracts that tie a local integer id to a string remote id for one provider, stamped with
 * the last synchronization time, and a deleted-asset record keyed by a string server id.
 */
using System;
using System.Runtime.Serialization;
using Telerik.WindowsPhone.Tasks;

namespace SynchronizationModels
{
    [DataContract]
    public class AssetMapper : IBaseModel
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int LocalId { get; set; }
        
        [DataMember]
        public string RemoteId { get; set; }

        [DataMember]
        public int ProviderId { get; set; }

        [DataMember]
        public DateTime LastSynchronizationDate { get; set; }
    }

    [DataContract]
    public class ServerDeletedAsset : DeletedAsset
    {
        [DataMember]
        public string Id { get; set; }
    }
}
