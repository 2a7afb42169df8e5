/*
 * Result of pushing local changes to the server: AssetMapper lists pair inserted tasks, projects
 * and categories, and modified tasks, with their remote ids, next to the resolved server URL and
 * authorization and operation results.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SynchronizationModels.Outlook
{
    [KnownType(typeof(AssetMapper))]
    [DataContract]
    public class OutlookUpdateDataResult
    {
        public OutlookUpdateDataResult()
        {
            // The result objects start non-null; the mapper lists and ResolvedUrl stay null until
            // set.
            this.AuthorizationResult = new OutlookAuthorizationResult();
            this.OperationResult = new ServiceOperationResult();
        }
            
        [DataMember]
        public IEnumerable<AssetMapper> InsertedTasksMapper { get; set; }
        
        [DataMember]
        public IEnumerable<AssetMapper> InsertedProjectsMapper { get; set; }
        
        [DataMember]
        public IEnumerable<AssetMapper> InsertedCategoriesMapper { get; set; }

        [DataMember]
        public IEnumerable<AssetMapper> ModifiedTasksMapper { get; set; }

        [DataMember]
        public Uri ResolvedUrl { get; set; }

        [DataMember]
        public OutlookAuthorizationResult AuthorizationResult { get; set; }

        [DataMember]
        public ServiceOperationResult OperationResult { get; set; }
    }
}
