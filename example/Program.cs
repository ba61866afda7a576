using System;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.IdentityManagement.WebUI.Controls;
using Microsoft.ResourceManagement.WebServices.WSResourceManagement;
using Microsoft.ResourceManagement.Workflow.Activities;
using SolvoTix.Workflow.Activities;

// Does the FIM Portal's and the FIM Service's part for the diagnostic activity, on input from the command line.
static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.Error.WriteLine("usage: mono Example.exe LOG_FOLDER OBJECT_TYPE OPERATION [NAME=VALUE ...] [-d KEY=VALUE ...]");
            return 1;
        }

        // The Portal: creates the settings part by its type name, and the activity from its form.
        var part = (ActivitySettingsPart)Activator.CreateInstance(
            typeof(SolvotixDiagnosticActivity).Assembly.GetType("SolvoTix.ILM.Activities.SolvotixDiagnosticActivityUI"));
        ((TextBox)part.FindControl("txtFilePath")).Text = args[0];
        var html = new StringWriter();
        part.RenderControl(new HtmlTextWriter(html));
        Console.WriteLine(html);
        Console.WriteLine(part.Title);
        var workflow = new SequentialWorkflow();
        var activity = (SolvotixDiagnosticActivity)part.GenerateActivityOnWorkflow(workflow);
        // Adding sets the activity's Parent; without it the activity can't find its containing
        // workflow.
        workflow.Activities.Add(activity);

        // The Service: runs the workflow for the request.
        var request = new RequestType { TargetObjectType = args[1], Operation = (OperationType)Enum.Parse(typeof(OperationType), args[2]) };
        for (int i = 3; i < args.Length; i++)
        {
            bool entry = args[i] == "-d";
            // "-d" takes the next argument as a dictionary entry. Splitting at the first '=' only,
            // "Note=a=b" gives "Note" and "a=b"; with no '=' the value is null.
            string[] pair = args[entry ? ++i : i].Split(new[] { '=' }, 2);
            if (entry)
                workflow.WorkflowDictionary[pair[0]] = pair.ElementAtOrDefault(1);
            else
                request.Parameters.Add(new CreateRequestParameter { PropertyName = pair[0], Value = pair.ElementAtOrDefault(1) });
        }
        workflow.Run(request);
        // The log path comes from the activity's settings, so args[0] names its folder.
        Console.Write(File.ReadAllText(Path.Combine(activity.LogFolder, activity.LogFile)));
        return 0;
    }
}
