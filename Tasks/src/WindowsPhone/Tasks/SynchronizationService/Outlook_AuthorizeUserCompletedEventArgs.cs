namespace Telerik.WindowsPhone.Tasks.SynchronizationService
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;

    [GeneratedCode("System.ServiceModel", "4.0.0.0"), DebuggerStepThrough]
    public class Outlook_AuthorizeUserCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        public Outlook_AuthorizeUserCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public SynchronizationModels.Outlook.OutlookAuthorizationResult Result
        {
            get
            {
                base.RaiseExceptionIfNecessary();
                return (SynchronizationModels.Outlook.OutlookAuthorizationResult) this.results[0];
            }
        }
    }
}
