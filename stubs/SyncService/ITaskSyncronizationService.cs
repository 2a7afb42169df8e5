// Stand-in for the contract of the Tasks synchronization web service: the operations of the app's
// generated ITaskSyncronizationService, synchronous, with the same names, parameter names and data
// contracts. The default namespace (http://tempuri.org/) gives the Actions the client sends.
using System.ServiceModel;
using SynchronizationModels.Outlook;
using Telerik.WindowsPhone.Tasks.Models3;

namespace SyncService
{
    [ServiceContract]
    public interface ITaskSyncronizationService
    {
        [OperationContract]
        OutlookAuthorizationResult Outlook_AuthorizeUser(OutlookConnectionInfo connectionInfo);

        [OperationContract]
        OutlookGetDataResult Outlook_GetServerChanges(OutlookConnectionInfo connectionInfo, string syncState);

        [OperationContract]
        OutlookUpdateDataResult Outlook_UpdateServerData(SynchronizationChangeset localChangeset, OutlookConnectionInfo connectionInfo);
    }
}
