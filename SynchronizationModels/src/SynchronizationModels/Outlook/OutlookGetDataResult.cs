/*
 * Result of fetching server changes: a changeset plus separate authorization and operation
 * results.
 */
using System.Runtime.Serialization;
using Telerik.WindowsPhone.Tasks.Models3;

namespace SynchronizationModels.Outlook
{
    [DataContract]
    [KnownType(typeof(AssetMapper))]
    public class OutlookGetDataResult
    {
        public OutlookGetDataResult()
        {
            // Both result objects start non-null with success false, while ChangeSet stays null
            // until assigned.
            this.AuthorizationResult = new OutlookAuthorizationResult();
            this.OperationResult = new ServiceOperationResult();
        }

        [DataMember]
        public SynchronizationChangeset ChangeSet { get; set; }

        [DataMember]
        public OutlookAuthorizationResult AuthorizationResult { get; set; }

        [DataMember]
        public ServiceOperationResult OperationResult { get; set; }
    }
}
