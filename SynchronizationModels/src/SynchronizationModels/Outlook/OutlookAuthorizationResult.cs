/*
 * Service results: a base with an error message and a success flag, and an authorization result
 * that adds the server address, active task count and status.
 */
using System;
using System.Runtime.Serialization;

namespace SynchronizationModels.Outlook
{
    [DataContract]
    public class ServiceOperationResult
    {
        public ServiceOperationResult()
        {
            // Success must be set explicitly by whoever fills the result.
            this.IsOperationSuccess = false;
        }

        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public bool IsOperationSuccess { get; set; }
    }

    [DataContract]
    public class OutlookAuthorizationResult : ServiceOperationResult
    {
        [DataMember]
        public int ActiveTasksCount { get; set; }
        
        [DataMember]
        public Uri ServerUri { get; set; }

        [DataMember]
        public AuthorizationStatus AuthorizationStatus { get; set; }
    }
}
