using System.ServiceModel;

namespace Telerik.WindowsPhone.Tasks.SynchronizationService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName = "SynchronizationService.ITaskSyncronizationService")]
    public interface ITaskSyncronizationService
    {
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/ITaskSyncronizationService/Outlook_AuthorizeUser", ReplyAction="http://tempuri.org/ITaskSyncronizationService/Outlook_AuthorizeUserResponse")]
        System.IAsyncResult BeginOutlook_AuthorizeUser(SynchronizationModels.Outlook.OutlookConnectionInfo connectionInfo, System.AsyncCallback callback, object asyncState);
    
        SynchronizationModels.Outlook.OutlookAuthorizationResult EndOutlook_AuthorizeUser(System.IAsyncResult result);

        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SynchronizationModels.Outlook.OutlookAuthorizationResult))]
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/ITaskSyncronizationService/Outlook_GetServerChanges", ReplyAction="http://tempuri.org/ITaskSyncronizationService/Outlook_GetServerChangesResponse")]
        System.IAsyncResult BeginOutlook_GetServerChanges(SynchronizationModels.Outlook.OutlookConnectionInfo connectionInfo, string syncState, System.AsyncCallback callback, object asyncState);
    
        SynchronizationModels.Outlook.OutlookGetDataResult EndOutlook_GetServerChanges(System.IAsyncResult result);

        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SynchronizationModels.Outlook.OutlookAuthorizationResult))]
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/ITaskSyncronizationService/Outlook_UpdateServerData", ReplyAction="http://tempuri.org/ITaskSyncronizationService/Outlook_UpdateServerDataResponse")]
        System.IAsyncResult BeginOutlook_UpdateServerData(Telerik.WindowsPhone.Tasks.Models3.SynchronizationChangeset localChangeset, SynchronizationModels.Outlook.OutlookConnectionInfo connectionInfo, System.AsyncCallback callback, object asyncState);
    
        SynchronizationModels.Outlook.OutlookUpdateDataResult EndOutlook_UpdateServerData(System.IAsyncResult result);
    }
}
