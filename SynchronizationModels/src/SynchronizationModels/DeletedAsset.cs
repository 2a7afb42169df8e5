/*
 * Records when an asset was deleted; the local variant adds integer Id and LocalId for IBaseModel.
 */
using System;
using System.Runtime.Serialization;

namespace SynchronizationModels
{
    [DataContract]
    public class DeletedAsset
    {
        public DeletedAsset()
        {
            // Uses local clock time, not UTC.
            this.DeletionDate = DateTime.Now;
        }

        [DataMember]
        public DateTime DeletionDate { get; set; }
    }

    public class LocalDeletedAsset : DeletedAsset, Telerik.WindowsPhone.Tasks.IBaseModel
    {
        public int Id { get; set; }
        public int LocalId { get; set; }
    }
}
