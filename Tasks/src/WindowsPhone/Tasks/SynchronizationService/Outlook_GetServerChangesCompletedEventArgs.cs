namespace Telerik.WindowsPhone.Tasks.SynchronizationService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class Outlook_GetServerChangesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        public Outlook_GetServerChangesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SynchronizationModels.Outlook.OutlookGetDataResult Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((SynchronizationModels.Outlook.OutlookGetDataResult)(this.results[0]));
            }
        }
    }
}
