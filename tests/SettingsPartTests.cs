/*
 * The tests create the diagnostic activity's settings part by its type name and reach its text
 * boxes by id. Through the part's public methods, they check the rendered form and title, the
 * activity it generates, the round trip of its settings data and the read-only state in each mode.
 * xUnit makes a new instance for each test, so each test starts from a new part with its default
 * values.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.IdentityManagement.WebUI.Controls;
using Microsoft.ResourceManagement.Workflow.Activities;
using SolvoTix.Workflow.Activities;
using Xunit;

// The part logs to one fixed file, so these tests stay in one class and don't run in parallel.
public class SettingsPartTests
{
    /// <summary>
    /// If the type name is not found, GetType gives null and CreateInstance throws, so every test
    /// fails while the class is being constructed.
    /// </summary>
    readonly ActivitySettingsPart part = (ActivitySettingsPart)Activator.CreateInstance(
        typeof(SolvotixDiagnosticActivity).Assembly.GetType("SolvoTix.ILM.Activities.SolvotixDiagnosticActivityUI"));

    TextBox Box(string id)
    {
        // If no control has that id, this gives null and the caller's first use of the box throws.
        return (TextBox)part.FindControl(id);
    }

    [Fact]
    public void DrawsTheFormAndTitle()
    {
        var html = new StringWriter();
        part.RenderControl(new HtmlTextWriter(html));
        // The defaults checked here are "Diagnostics", "C:\" and "LogFile.txt", limited to 64, 256
        // and 64 characters.
        foreach (var text in new[] { "width:100%;background-image:url(/Images/SolvotixSwish.jpg)",
            "<span class=\"formLabel\">Activity Name:</span>", "value=\"Diagnostics\" maxlength=\"64\" name=\"txtActivityName\" id=\"txtActivityName\" class=\"formTextBox\"",
            "File Folder Path:", "value=\"C:\\\" maxlength=\"256\" name=\"txtFilePath\"",
            "Diagnostic File Name:", "value=\"LogFile.txt\" maxlength=\"64\" name=\"txtFileName\"" })
            Assert.Contains(text, html.ToString());
        Box("txtActivityName").Text = "Audit";
        // The title is built from the activity name box when it is read: "Audit" gives "Solvotix
        // Diagnostic Activity: Audit".
        Assert.Equal("Solvotix Diagnostic Activity: Audit", part.Title);
    }

    [Fact]
    public void GeneratesTheConfiguredActivity()
    {
        Box("txtActivityName").Text = "Audit";
        Box("txtFilePath").Text = "/var/log";
        Box("txtFileName").Text = "audit.txt";
        var activity = (SolvotixDiagnosticActivity)part.GenerateActivityOnWorkflow(new SequentialWorkflow());
        // The generated activity takes its name, folder and file from the three boxes.
        Assert.Equal(new[] { "Audit", "/var/log", "audit.txt" }, new[] { activity.LogActivityName, activity.LogFolder, activity.LogFile });

        // A log that can't be written (here a folder stands in its place) doesn't stop the part.
        File.Delete("C:\\MyErrorLog.txt");
        // On Mono under Unix, "C:\MyErrorLog.txt" is not a rooted path, so this makes a folder
        // with that name in the current directory, where the part's error log would be written.
        Directory.CreateDirectory("C:\\MyErrorLog.txt");
        try
        {
            Assert.IsType<SolvotixDiagnosticActivity>(part.GenerateActivityOnWorkflow(new SequentialWorkflow()));
        }
        finally
        {
            // The folder is removed even if the assertion fails.
            Directory.Delete("C:\\MyErrorLog.txt");
        }
    }

    [Fact]
    public void RestoresAndPersistsSettings()
    {
        // Null data is accepted, and the file name box keeps its default.
        part.RestoreSettings(null);
        Assert.Equal("LogFile.txt", Box("txtFileName").Text);
        var data = new ActivitySettingsPartData { { "LogActivityName", "Audit" }, { "LogFolder", "/var/log" }, { "LogFile", "audit.txt" } };
        part.RestoreSettings(data);
        var saved = part.PersistSettings();
        // Each key given to RestoreSettings comes back under the same key from PersistSettings.
        Assert.Equal(new[] { "Audit", "/var/log", "audit.txt" }, new[] { saved["LogActivityName"], saved["LogFolder"], saved["LogFile"] });
    }

    [Fact]
    public void LoadsAnActivityAndSwitchesMode()
    {
        part.LoadActivitySettings(new SolvotixDiagnosticActivity { LogActivityName = "Audit", LogFolder = "/var/log", LogFile = "audit.txt" });
        Assert.Equal("/var/log", Box("txtFilePath").Text);
        // View makes the boxes read-only and Edit makes them editable again.
        part.SwitchMode(ActivitySettingsPartMode.View);
        Assert.True(Box("txtFileName").ReadOnly);
        part.SwitchMode(ActivitySettingsPartMode.Edit);
        Assert.False(Box("txtFileName").ReadOnly);
    }
}
