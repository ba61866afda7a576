/*
 * Writes a diagnostic trace of the running request to a text file when this activity's sequence
 * finishes. The constructor adds one child, a CurrentRequestActivity bound to the public
 * currentRequest field, and that field is what the logging code reads. OnSequenceComplete logs the
 * request's object type and operation, each create parameter, and each entry of the containing
 * workflow's dictionary. The three string properties are set from the settings part and name the
 * log folder, the file, and a label put on each line. Every write goes through SimpleLogFunction,
 * which swallows its own errors.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Workflow.ComponentModel;
using System.Workflow.Activities;
using Microsoft.ResourceManagement.WebServices.WSResourceManagement;
using System.Collections.ObjectModel;
using Microsoft.ResourceManagement.Workflow.Activities;
using System.IO;

namespace SolvoTix.Workflow.Activities
{
    public class SolvotixDiagnosticActivity : SequenceActivity
    {
        /// <summary>
        /// Registered as workflow dependency properties, so the values are kept in the activity's
        /// property store through GetValue and SetValue.
        /// </summary>
        public static DependencyProperty LogActivityNameProperty = DependencyProperty.Register("LogActivityName", typeof(string), typeof(SolvotixDiagnosticActivity));
        public static DependencyProperty LogFolderProperty = DependencyProperty.Register("LogFolder", typeof(string), typeof(SolvotixDiagnosticActivity));
        public static DependencyProperty LogFileProperty = DependencyProperty.Register("LogFile", typeof(string), typeof(SolvotixDiagnosticActivity));
        /// <summary>
        /// Filled through the binding made in InitializeComponent. GetOperation and GetObjectType
        /// read it without a null check, so they depend on the child activity having set it.
        /// </summary>
        public RequestType currentRequest;
        CurrentRequestActivity LogRequestActivity;

        public SolvotixDiagnosticActivity()
        {
            InitializeComponent();


        }

        [Category("Properties"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public string LogActivityName
        {
            get
            {
                return (string)GetValue(LogActivityNameProperty);
            }
            set
            {
                SetValue(LogActivityNameProperty, value);
            }
        }

        [Category("Properties"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public string LogFolder
        {
            get
            {
                return (string)GetValue(LogFolderProperty);
            }
            set
            {
                SetValue(LogFolderProperty, value);
            }
        }

        [Category("Properties"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public string LogFile
        {
            get
            {
                return (string)GetValue(LogFileProperty);
            }
            set
            {
                SetValue(LogFileProperty, value);
            }
        }


        protected override void OnSequenceComplete(ActivityExecutionContext executionContext)
        {
           try
            {
                SequentialWorkflow workflow;
                // If no containing workflow is found, the exception goes to the catch below, which
                // writes one error line and skips all request logging.
                if (!SequentialWorkflow.TryGetContainingWorkflow(this, out workflow))
                {
                    throw new InvalidOperationException("Unable to get Containing Workflow");
                }

                // Log Request Info
                ReadOnlyCollection<CreateRequestParameter> createRequestParams;

                SimpleLogFunction("Request Object Type    = \"" + GetObjectType() + "\"", "", EventLogEntryType.Information, 10002, 100);
                SimpleLogFunction("Request Operation Type = \"" + GetOperation() + "\"", "", EventLogEntryType.Information, 10002, 100);

                // A parameter or dictionary entry whose Value is null makes ToString throw in the
                // loops below. The catch then ends all remaining logging for this run.
                createRequestParams = currentRequest.ParseParameters<CreateRequestParameter>();
                SimpleLogFunction("Cycle Through the Request Parameters", "", EventLogEntryType.Information, 10002, 100);
                foreach (CreateRequestParameter requestParam in createRequestParams)     //CreateRequestParameter : RequestParameter
                {
                    SimpleLogFunction("RequestParameter (\"" + requestParam.PropertyName + "\")", " = \"" + requestParam.Value.ToString() + "\"", EventLogEntryType.Information, 10002, 100);
                }

                SimpleLogFunction("Cycle Through the Workflow Dictionary", "", EventLogEntryType.Information, 10002, 100);
                foreach (var entry in workflow.WorkflowDictionary)                                                       //iterate throught the WorkflowDictionary entries
                {
                    SimpleLogFunction("Dictionary Entry (\"" + entry.Key + "\")", " = \"" + entry.Value.ToString() + "\"", EventLogEntryType.Information, 10002, 100);
                }
            }
            catch (Exception ex)
            {
                SimpleLogFunction("Diagnostic Log Entry Request Exception", " = '" + ex.Message + "'", EventLogEntryType.Error, 10005, 100);
            }
            finally
            {
                // Runs whether or not logging succeeded, so the sequence still completes through
                // the base class after a logged exception.
                base.OnSequenceComplete(executionContext);
            }
        }

        protected override ActivityExecutionStatus HandleFault(ActivityExecutionContext executionContext, Exception exception)
        {
            // Records the fault's message and reports the activity as closed without calling the
            // base handler.
            SimpleLogFunction("HandleFault", exception.Message, EventLogEntryType.Error, 1000, 100);
            return ActivityExecutionStatus.Closed;
        }

        private void SimpleLogFunction(string functionName, string Message, EventLogEntryType type, int eventID, short category)
        {
            try
            {
                // Appends to the file named by combining LogFolder and LogFile. A null folder or
                // file name makes Path.Combine throw, and the catch absorbs that like any I/O
                // failure.
                using (StreamWriter tw = new System.IO.StreamWriter(Path.Combine(LogFolder, LogFile), true))
                {
                    // With LogActivityName "Diagnostics", functionName "A" and Message " = \"B\"",
                    // the line reads as the timestamp followed by ": Diagnostics: A,  = \"B\"".
                    tw.WriteLine(DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss") + ": " + LogActivityName + ": " + functionName + ", " + Message);
                    tw.Close();
                }
            }
            catch (Exception)
            {
                // The log is only diagnostic: one that can't be written must not fault the workflow.
            }
            return;
        }

        private string GetOperation()
        {
            // SystemEvent is shown as "System Event". Any value not listed gives "Unknown
            // Operation" instead of throwing.
            switch (currentRequest.Operation)   //Underlying type:  OperationType
            {
                case OperationType.Create: return "Create"; 
                case OperationType.Delete: return "Delete"; 
                case OperationType.Enumerate: return "Enumerate"; 
                case OperationType.Get: return "Get"; 
                case OperationType.Pull: return "Pull"; 
                case OperationType.Put: return "Put"; 
                case OperationType.SystemEvent: return "System Event"; 
                default: return "Unknown Operation";
            };
        }

        private string GetObjectType()
        {
            return currentRequest.TargetObjectType;
        }

        /// <summary>
        /// CanModifyActivities must be true while the child is added, and it is reset afterward.
        /// The binding names this activity with the path currentRequest, so the request the child
        /// yields lands in that field.
        /// </summary>
        [DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            ActivityBind currentRequestBind = new ActivityBind();
            this.LogRequestActivity = new CurrentRequestActivity();
            currentRequestBind.Name = "SolvotixDiagnosticActivity";
            currentRequestBind.Path = "currentRequest";
            this.LogRequestActivity.Name = "LogRequestActivity";
            this.LogRequestActivity.SetBinding(CurrentRequestActivity.CurrentRequestProperty, currentRequestBind);
            this.Activities.Add(this.LogRequestActivity);
            this.Name = "SolvotixDiagnosticActivity";
            this.CanModifyActivities = false;
        }

    }
}
