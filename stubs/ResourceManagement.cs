// Stand-in for the FIM Service's Microsoft.ResourceManagement.dll: only the members that the project
// and its example call. SequentialWorkflow.Run does the Service's part: it runs a request's workflow.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using Microsoft.ResourceManagement.WebServices.WSResourceManagement;

namespace Microsoft.ResourceManagement.WebServices.WSResourceManagement
{
    public enum OperationType { Create, Delete, Enumerate, Get, Pull, Put, SystemEvent }

    public class CreateRequestParameter
    {
        public string PropertyName { get; set; }
        public object Value { get; set; }
    }

    public class RequestType
    {
        public OperationType Operation { get; set; }
        public string TargetObjectType { get; set; }
        public List<object> Parameters { get; } = new List<object>();

        public ReadOnlyCollection<T> ParseParameters<T>()
        {
            return Parameters.OfType<T>().ToList().AsReadOnly();
        }
    }
}

namespace Microsoft.ResourceManagement.Workflow.Activities
{
    public class SequentialWorkflow : SequenceActivity
    {
        internal RequestType CurrentRequest;

        public Dictionary<string, object> WorkflowDictionary { get; } = new Dictionary<string, object>();

        public static bool TryGetContainingWorkflow(Activity activity, out SequentialWorkflow workflow)
        {
            workflow = null;
            for (Activity ancestor = activity; ancestor != null && workflow == null; ancestor = ancestor.Parent)
                workflow = ancestor as SequentialWorkflow;
            return workflow != null;
        }

        /// <summary>
        /// Run and CurrentRequest exist only in this stub, which hands the request straight to the
        /// workflow; in FIM, the Service starts workflows itself.
        /// </summary>
        public ActivityExecutionStatus Run(RequestType request)
        {
            CurrentRequest = request;
            return Execute(new ActivityExecutionContext());
        }
    }

    public class CurrentRequestActivity : Activity
    {
        public static DependencyProperty CurrentRequestProperty = DependencyProperty.Register("CurrentRequest", typeof(RequestType), typeof(CurrentRequestActivity));

        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            SequentialWorkflow workflow;
            if (!SequentialWorkflow.TryGetContainingWorkflow(this, out workflow) || workflow.CurrentRequest == null)
                throw new InvalidOperationException("The workflow has no current request");
            SetValue(CurrentRequestProperty, workflow.CurrentRequest);
            return ActivityExecutionStatus.Closed;
        }
    }
}
