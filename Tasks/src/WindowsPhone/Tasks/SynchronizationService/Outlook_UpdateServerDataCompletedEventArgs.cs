namespace Telerik.WindowsPhone.Tasks.SynchronizationService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class Outlook_UpdateServerDataCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        public Outlook_UpdateServerDataCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SynchronizationModels.Outlook.OutlookUpdateDataResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SynchronizationModels.Outlook.OutlookUpdateDataResult)(this.results[0]));
            }
        }
    }
}
