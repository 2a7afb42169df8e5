namespace Telerik.WindowsPhone.Tasks.SynchronizationService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class TaskSyncronizationServiceClient : System.ServiceModel.ClientBase<ITaskSyncronizationService>, ITaskSyncronizationService {
        
        private System.ServiceModel.ClientBase<ITaskSyncronizationService>.BeginOperationDelegate onBeginOutlook_AuthorizeUserDelegate;
        
        private System.ServiceModel.ClientBase<ITaskSyncronizationService>.EndOperationDelegate onEndOutlook_AuthorizeUserDelegate;
        
        private System.Threading.SendOrPostCallback onOutlook_AuthorizeUserCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ITaskSyncronizationService>.BeginOperationDelegate onBeginOutlook_GetServerChangesDelegate;
        
        private System.ServiceModel.ClientBase<ITaskSyncronizationService>.EndOperationDelegate onEndOutlook_GetServerChangesDelegate;
        
        private System.Threading.SendOrPostCallback onOutlook_GetServerChangesCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ITaskSyncronizationService>.BeginOperationDelegate onBeginOutlook_UpdateServerDataDelegate;
        
        private System.ServiceModel.ClientBase<ITaskSyncronizationService>.EndOperationDelegate onEndOutlook_UpdateServerDataDelegate;
        
        private System.Threading.SendOrPostCallback onOutlook_UpdateServerDataCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ITaskSyncronizationService>.BeginOperationDelegate onBeginOpenDelegate;
        
        private System.ServiceModel.ClientBase<ITaskSyncronizationService>.EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private System.ServiceModel.ClientBase<ITaskSyncronizationService>.BeginOperationDelegate onBeginCloseDelegate;
        
        private System.ServiceModel.ClientBase<ITaskSyncronizationService>.EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;
        
        // .NET's WCF client reads no configuration file, so the endpoint is read from the
        // ServiceReferences.ClientConfig that the app embeds.
        private static readonly System.Xml.Linq.XElement ServiceModelConfig = System.Xml.Linq.XDocument.Load(typeof(TaskSyncronizationServiceClient).Assembly.GetManifestResourceStream("/ServiceReferences.ClientConfig")).Root.Element("system.serviceModel");
        
        public TaskSyncronizationServiceClient() : 
                base(new System.ServiceModel.BasicHttpBinding() {
                            MaxBufferSize = (int)ServiceModelConfig.Element("bindings").Element("basicHttpBinding").Element("binding").Attribute("maxBufferSize"),
                            MaxReceivedMessageSize = (long)ServiceModelConfig.Element("bindings").Element("basicHttpBinding").Element("binding").Attribute("maxReceivedMessageSize")}, new System.ServiceModel.EndpointAddress((string)ServiceModelConfig.Element("client").Element("endpoint").Attribute("address"))) {
        }
        
        public TaskSyncronizationServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Net.CookieContainer CookieContainer {
            get {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    return httpCookieContainerManager.CookieContainer;
                }
                else {
                    return null;
                }
            }
            set {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    httpCookieContainerManager.CookieContainer = value;
                }
                else {
                    throw new System.InvalidOperationException("Unable to set the CookieContainer. Please make sure the binding contains an HttpC" +
                            "ookieContainerBindingElement.");
                }
            }
        }
        
        public event System.EventHandler<Outlook_AuthorizeUserCompletedEventArgs> Outlook_AuthorizeUserCompleted;
        
        public event System.EventHandler<Outlook_GetServerChangesCompletedEventArgs> Outlook_GetServerChangesCompleted;
        
        public event System.EventHandler<Outlook_UpdateServerDataCompletedEventArgs> Outlook_UpdateServerDataCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ITaskSyncronizationService.BeginOutlook_AuthorizeUser(SynchronizationModels.Outlook.OutlookConnectionInfo connectionInfo, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginOutlook_AuthorizeUser(connectionInfo, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SynchronizationModels.Outlook.OutlookAuthorizationResult ITaskSyncronizationService.EndOutlook_AuthorizeUser(System.IAsyncResult result) {
            return base.Channel.EndOutlook_AuthorizeUser(result);
        }
        
        private System.IAsyncResult OnBeginOutlook_AuthorizeUser(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SynchronizationModels.Outlook.OutlookConnectionInfo connectionInfo = ((SynchronizationModels.Outlook.OutlookConnectionInfo)(inValues[0]));
            return ((ITaskSyncronizationService)(this)).BeginOutlook_AuthorizeUser(connectionInfo, callback, asyncState);
        }
        
        private object[] OnEndOutlook_AuthorizeUser(System.IAsyncResult result) {
            SynchronizationModels.Outlook.OutlookAuthorizationResult retVal = ((ITaskSyncronizationService)(this)).EndOutlook_AuthorizeUser(result);
            return new object[] {
                    retVal};
        }
        
        private void OnOutlook_AuthorizeUserCompleted(object state) {
            if ((this.Outlook_AuthorizeUserCompleted != null)) {
                System.ServiceModel.ClientBase<ITaskSyncronizationService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ITaskSyncronizationService>.InvokeAsyncCompletedEventArgs)(state));
                this.Outlook_AuthorizeUserCompleted(this, new Outlook_AuthorizeUserCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void Outlook_AuthorizeUserAsync(SynchronizationModels.Outlook.OutlookConnectionInfo connectionInfo) {
            this.Outlook_AuthorizeUserAsync(connectionInfo, null);
        }
        
        public void Outlook_AuthorizeUserAsync(SynchronizationModels.Outlook.OutlookConnectionInfo connectionInfo, object userState) {
            if ((this.onBeginOutlook_AuthorizeUserDelegate == null)) {
                this.onBeginOutlook_AuthorizeUserDelegate = new System.ServiceModel.ClientBase<ITaskSyncronizationService>.BeginOperationDelegate(this.OnBeginOutlook_AuthorizeUser);
            }
            if ((this.onEndOutlook_AuthorizeUserDelegate == null)) {
                this.onEndOutlook_AuthorizeUserDelegate = new System.ServiceModel.ClientBase<ITaskSyncronizationService>.EndOperationDelegate(this.OnEndOutlook_AuthorizeUser);
            }
            if ((this.onOutlook_AuthorizeUserCompletedDelegate == null)) {
                this.onOutlook_AuthorizeUserCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOutlook_AuthorizeUserCompleted);
            }
            base.InvokeAsync(this.onBeginOutlook_AuthorizeUserDelegate, new object[] {
                        connectionInfo}, this.onEndOutlook_AuthorizeUserDelegate, this.onOutlook_AuthorizeUserCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ITaskSyncronizationService.BeginOutlook_GetServerChanges(SynchronizationModels.Outlook.OutlookConnectionInfo connectionInfo, string syncState, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginOutlook_GetServerChanges(connectionInfo, syncState, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SynchronizationModels.Outlook.OutlookGetDataResult ITaskSyncronizationService.EndOutlook_GetServerChanges(System.IAsyncResult result) {
            return base.Channel.EndOutlook_GetServerChanges(result);
        }
        
        private System.IAsyncResult OnBeginOutlook_GetServerChanges(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SynchronizationModels.Outlook.OutlookConnectionInfo connectionInfo = ((SynchronizationModels.Outlook.OutlookConnectionInfo)(inValues[0]));
            string syncState = ((string)(inValues[1]));
            return ((ITaskSyncronizationService)(this)).BeginOutlook_GetServerChanges(connectionInfo, syncState, callback, asyncState);
        }
        
        private object[] OnEndOutlook_GetServerChanges(System.IAsyncResult result) {
            SynchronizationModels.Outlook.OutlookGetDataResult retVal = ((ITaskSyncronizationService)(this)).EndOutlook_GetServerChanges(result);
            return new object[] {
                    retVal};
        }
        
        private void OnOutlook_GetServerChangesCompleted(object state) {
            if ((this.Outlook_GetServerChangesCompleted != null)) {
                System.ServiceModel.ClientBase<ITaskSyncronizationService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ITaskSyncronizationService>.InvokeAsyncCompletedEventArgs)(state));
                this.Outlook_GetServerChangesCompleted(this, new Outlook_GetServerChangesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void Outlook_GetServerChangesAsync(SynchronizationModels.Outlook.OutlookConnectionInfo connectionInfo, string syncState) {
            this.Outlook_GetServerChangesAsync(connectionInfo, syncState, null);
        }
        
        public void Outlook_GetServerChangesAsync(SynchronizationModels.Outlook.OutlookConnectionInfo connectionInfo, string syncState, object userState) {
            if ((this.onBeginOutlook_GetServerChangesDelegate == null)) {
                this.onBeginOutlook_GetServerChangesDelegate = new System.ServiceModel.ClientBase<ITaskSyncronizationService>.BeginOperationDelegate(this.OnBeginOutlook_GetServerChanges);
            }
            if ((this.onEndOutlook_GetServerChangesDelegate == null)) {
                this.onEndOutlook_GetServerChangesDelegate = new System.ServiceModel.ClientBase<ITaskSyncronizationService>.EndOperationDelegate(this.OnEndOutlook_GetServerChanges);
            }
            if ((this.onOutlook_GetServerChangesCompletedDelegate == null)) {
                this.onOutlook_GetServerChangesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOutlook_GetServerChangesCompleted);
            }
            base.InvokeAsync(this.onBeginOutlook_GetServerChangesDelegate, new object[] {
                        connectionInfo,
                        syncState}, this.onEndOutlook_GetServerChangesDelegate, this.onOutlook_GetServerChangesCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ITaskSyncronizationService.BeginOutlook_UpdateServerData(Telerik.WindowsPhone.Tasks.Models3.SynchronizationChangeset localChangeset, SynchronizationModels.Outlook.OutlookConnectionInfo connectionInfo, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginOutlook_UpdateServerData(localChangeset, connectionInfo, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SynchronizationModels.Outlook.OutlookUpdateDataResult ITaskSyncronizationService.EndOutlook_UpdateServerData(System.IAsyncResult result) {
            return base.Channel.EndOutlook_UpdateServerData(result);
        }
        
        private System.IAsyncResult OnBeginOutlook_UpdateServerData(object[] inValues, System.AsyncCallback callback, object asyncState) {
            Telerik.WindowsPhone.Tasks.Models3.SynchronizationChangeset localChangeset = ((Telerik.WindowsPhone.Tasks.Models3.SynchronizationChangeset)(inValues[0]));
            SynchronizationModels.Outlook.OutlookConnectionInfo connectionInfo = ((SynchronizationModels.Outlook.OutlookConnectionInfo)(inValues[1]));
            return ((ITaskSyncronizationService)(this)).BeginOutlook_UpdateServerData(localChangeset, connectionInfo, callback, asyncState);
        }
        
        private object[] OnEndOutlook_UpdateServerData(System.IAsyncResult result) {
            SynchronizationModels.Outlook.OutlookUpdateDataResult retVal = ((ITaskSyncronizationService)(this)).EndOutlook_UpdateServerData(result);
            return new object[] {
                    retVal};
        }
        
        private void OnOutlook_UpdateServerDataCompleted(object state) {
            if ((this.Outlook_UpdateServerDataCompleted != null)) {
                System.ServiceModel.ClientBase<ITaskSyncronizationService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ITaskSyncronizationService>.InvokeAsyncCompletedEventArgs)(state));
                this.Outlook_UpdateServerDataCompleted(this, new Outlook_UpdateServerDataCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void Outlook_UpdateServerDataAsync(Telerik.WindowsPhone.Tasks.Models3.SynchronizationChangeset localChangeset, SynchronizationModels.Outlook.OutlookConnectionInfo connectionInfo) {
            this.Outlook_UpdateServerDataAsync(localChangeset, connectionInfo, null);
        }
        
        public void Outlook_UpdateServerDataAsync(Telerik.WindowsPhone.Tasks.Models3.SynchronizationChangeset localChangeset, SynchronizationModels.Outlook.OutlookConnectionInfo connectionInfo, object userState) {
            if ((this.onBeginOutlook_UpdateServerDataDelegate == null)) {
                this.onBeginOutlook_UpdateServerDataDelegate = new System.ServiceModel.ClientBase<ITaskSyncronizationService>.BeginOperationDelegate(this.OnBeginOutlook_UpdateServerData);
            }
            if ((this.onEndOutlook_UpdateServerDataDelegate == null)) {
                this.onEndOutlook_UpdateServerDataDelegate = new System.ServiceModel.ClientBase<ITaskSyncronizationService>.EndOperationDelegate(this.OnEndOutlook_UpdateServerData);
            }
            if ((this.onOutlook_UpdateServerDataCompletedDelegate == null)) {
                this.onOutlook_UpdateServerDataCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOutlook_UpdateServerDataCompleted);
            }
            base.InvokeAsync(this.onBeginOutlook_UpdateServerDataDelegate, new object[] {
                        localChangeset,
                        connectionInfo}, this.onEndOutlook_UpdateServerDataDelegate, this.onOutlook_UpdateServerDataCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginOpen(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(callback, asyncState);
        }
        
        private object[] OnEndOpen(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndOpen(result);
            return null;
        }
        
        private void OnOpenCompleted(object state) {
            if ((this.OpenCompleted != null)) {
                System.ServiceModel.ClientBase<ITaskSyncronizationService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ITaskSyncronizationService>.InvokeAsyncCompletedEventArgs)(state));
                this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void OpenAsync() {
            this.OpenAsync(null);
        }
        
        public void OpenAsync(object userState) {
            if ((this.onBeginOpenDelegate == null)) {
                this.onBeginOpenDelegate = new System.ServiceModel.ClientBase<ITaskSyncronizationService>.BeginOperationDelegate(this.OnBeginOpen);
            }
            if ((this.onEndOpenDelegate == null)) {
                this.onEndOpenDelegate = new System.ServiceModel.ClientBase<ITaskSyncronizationService>.EndOperationDelegate(this.OnEndOpen);
            }
            if ((this.onOpenCompletedDelegate == null)) {
                this.onOpenCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOpenCompleted);
            }
            base.InvokeAsync(this.onBeginOpenDelegate, null, this.onEndOpenDelegate, this.onOpenCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginClose(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginClose(callback, asyncState);
        }
        
        private object[] OnEndClose(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndClose(result);
            return null;
        }
        
        private void OnCloseCompleted(object state) {
            if ((this.CloseCompleted != null)) {
                System.ServiceModel.ClientBase<ITaskSyncronizationService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<ITaskSyncronizationService>.InvokeAsyncCompletedEventArgs)(state));
                this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CloseAsync() {
            this.CloseAsync(null);
        }
        
        public void CloseAsync(object userState) {
            if ((this.onBeginCloseDelegate == null)) {
                this.onBeginCloseDelegate = new System.ServiceModel.ClientBase<ITaskSyncronizationService>.BeginOperationDelegate(this.OnBeginClose);
            }
            if ((this.onEndCloseDelegate == null)) {
                this.onEndCloseDelegate = new System.ServiceModel.ClientBase<ITaskSyncronizationService>.EndOperationDelegate(this.OnEndClose);
            }
            if ((this.onCloseCompletedDelegate == null)) {
                this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
            }
            base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
        }

        protected override ITaskSyncronizationService CreateChannel() {
            return new TaskSyncronizationServiceClientChannel(this);
        }
        
        private class TaskSyncronizationServiceClientChannel : System.ServiceModel.ClientBase<ITaskSyncronizationService>.ChannelBase<ITaskSyncronizationService>, ITaskSyncronizationService {
            
            public TaskSyncronizationServiceClientChannel(System.ServiceModel.ClientBase<ITaskSyncronizationService> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginOutlook_AuthorizeUser(SynchronizationModels.Outlook.OutlookConnectionInfo connectionInfo, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = connectionInfo;
                System.IAsyncResult _result = base.BeginInvoke("Outlook_AuthorizeUser", _args, callback, asyncState);
                return _result;
            }
            
            public SynchronizationModels.Outlook.OutlookAuthorizationResult EndOutlook_AuthorizeUser(System.IAsyncResult result) {
                object[] _args = new object[0];
                SynchronizationModels.Outlook.OutlookAuthorizationResult _result = ((SynchronizationModels.Outlook.OutlookAuthorizationResult)(base.EndInvoke("Outlook_AuthorizeUser", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginOutlook_GetServerChanges(SynchronizationModels.Outlook.OutlookConnectionInfo connectionInfo, string syncState, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = connectionInfo;
                _args[1] = syncState;
                System.IAsyncResult _result = base.BeginInvoke("Outlook_GetServerChanges", _args, callback, asyncState);
                return _result;
            }
            
            public SynchronizationModels.Outlook.OutlookGetDataResult EndOutlook_GetServerChanges(System.IAsyncResult result) {
                object[] _args = new object[0];
                SynchronizationModels.Outlook.OutlookGetDataResult _result = ((SynchronizationModels.Outlook.OutlookGetDataResult)(base.EndInvoke("Outlook_GetServerChanges", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginOutlook_UpdateServerData(Telerik.WindowsPhone.Tasks.Models3.SynchronizationChangeset localChangeset, SynchronizationModels.Outlook.OutlookConnectionInfo connectionInfo, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = localChangeset;
                _args[1] = connectionInfo;
                System.IAsyncResult _result = base.BeginInvoke("Outlook_UpdateServerData", _args, callback, asyncState);
                return _result;
            }
            
            public SynchronizationModels.Outlook.OutlookUpdateDataResult EndOutlook_UpdateServerData(System.IAsyncResult result) {
                object[] _args = new object[0];
                SynchronizationModels.Outlook.OutlookUpdateDataResult _result = ((SynchronizationModels.Outlook.OutlookUpdateDataResult)(base.EndInvoke("Outlook_UpdateServerData", _args, result)));
                return _result;
            }
        }
    }
}
