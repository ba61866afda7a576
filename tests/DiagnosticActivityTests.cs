using System;
using System.IO;
using System.Linq;
using Microsoft.ResourceManagement.WebServices.WSResourceManagement;
using Microsoft.ResourceManagement.Workflow.Activities;
using SolvoTix.Workflow.Activities;
using Xunit;

public class DiagnosticActivityTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test logs into its own new folder under
    /// the temp path.
    /// </summary>
    readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    string[] RunWorkflow(RequestType request, params CreateRequestParameter[] parameters)
    {
        var workflow = new SequentialWorkflow();
        workflow.WorkflowDictionary["Approver"] = "Bob";
        workflow.WorkflowDictionary["Level"] = 2;
        workflow.Activities.Add(new SolvotixDiagnosticActivity { LogActivityName = "Diag", LogFolder = folder, LogFile = "log.txt" });
        if (request != null)
            request.Parameters.AddRange(parameters);
        workflow.Run(request);
        // Each line is cut after its first ": ", so "X: Diag: Request ..." becomes "Diag: Request
        // ...".
        return File.ReadAllLines(Path.Combine(folder, "log.txt")).Select(line => line.Substring(line.IndexOf(": ") + 2)).ToArray();
    }

    [Fact]
    public void LogsTheCurrentRequestAndTheWorkflowDictionary()
    {
        // The expected order is object type, operation, then the parameters in the order added,
        // then the dictionary entries in insertion order; the int 2 for Level is logged as "2".
        var lines = RunWorkflow(new RequestType { TargetObjectType = "Person", Operation = OperationType.Create },
            new CreateRequestParameter { PropertyName = "DisplayName", Value = "Ann Lee" },
            new CreateRequestParameter { PropertyName = "AccountName", Value = "ann" });
        Assert.Equal(new[]
        {
            "Diag: Request Object Type    = \"Person\", ",
            "Diag: Request Operation Type = \"Create\", ",
            "Diag: Cycle Through the Request Parameters, ",
            "Diag: RequestParameter (\"DisplayName\"),  = \"Ann Lee\"",
            "Diag: RequestParameter (\"AccountName\"),  = \"ann\"",
            "Diag: Cycle Through the Workflow Dictionary, ",
            "Diag: Dictionary Entry (\"Approver\"),  = \"Bob\"",
            "Diag: Dictionary Entry (\"Level\"),  = \"2\"",
        }, lines);
    }

    [Fact]
    public void AParameterWithNoValueLogsTheException()
    {
        var lines = RunWorkflow(new RequestType { TargetObjectType = "Group", Operation = OperationType.SystemEvent },
            new CreateRequestParameter { PropertyName = "Owner" });
        // SystemEvent is logged as "System Event", not under its plain enum name.
        Assert.Equal("Diag: Request Operation Type = \"System Event\", ", lines[1]);
        // A parameter with a null Value makes the entry fail; the NullReferenceException message
        // is logged as the last line instead of being thrown.
        Assert.StartsWith("Diag: Diagnostic Log Entry Request Exception,  = 'Object reference", lines.Last());
    }

    [Fact]
    public void ALogThatCannotBeWrittenDoesNotStopTheWorkflow()
    {
        var workflow = new SequentialWorkflow();
        // The first activity's folder does not exist; the second activity's line shows up in the
        // log only if the sequence goes on after the first one fails.
        workflow.Activities.Add(new SolvotixDiagnosticActivity { LogActivityName = "Lost", LogFolder = Path.Combine(folder, "missing"), LogFile = "log.txt" });
        workflow.Activities.Add(new SolvotixDiagnosticActivity { LogActivityName = "Diag", LogFolder = folder, LogFile = "log.txt" });
        workflow.Run(new RequestType { TargetObjectType = "Person" });
        Assert.Contains("Diag: Request Object Type    = \"Person\"", File.ReadAllText(Path.Combine(folder, "log.txt")));
    }

    [Fact]
    public void NoCurrentRequestReachesHandleFault()
    {
        // The expected text matches the message the stub's CurrentRequestActivity throws when Run
        // gets a null request, logged under a HandleFault label.
        Assert.Equal(new[] { "Diag: HandleFault, The workflow has no current request" }, RunWorkflow(null));
    }
}
