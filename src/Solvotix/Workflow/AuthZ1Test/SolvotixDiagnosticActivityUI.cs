/*
 * Supplies the settings form for the diagnostic activity: three text boxes for a label, a folder
 * and a file name. CreateChildControls builds the boxes, and the other overrides find them by ID.
 * They copy the boxes' text into a new activity and back from an existing one. They also store the
 * text in ActivitySettingsPartData under keys named after the activity's properties, restore it
 * from there, and make the boxes read-only outside Edit mode. The ID helpers tolerate a missing
 * box, so they do nothing or return placeholder text instead of failing. The part's own errors go
 * to SimpleLogFunction, which writes to one fixed file.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Workflow.Activities;
using Microsoft.IdentityManagement.WebUI.Controls;
using Microsoft.ResourceManagement.Workflow.Activities;
using System.IO;
using System.Diagnostics;
using Microsoft.ResourceManagement.WebServices.WSResourceManagement;



namespace SolvoTix.ILM.Activities
{
    class SolvotixDiagnosticActivityUI : ActivitySettingsPart
    {
        protected override void CreateChildControls()
        {
            try
            {
                // Adds the three text boxes whose IDs every later lookup uses. If this throws, the
                // error is logged and the part renders without them.
                InitializeControls();
                base.CreateChildControls();
            }
            catch (Exception ex)
            {
                SimpleLogFunction("Activitites.CreateChildControls", ex.Message, EventLogEntryType.Error, 1000, 100);
            }
        }

        public override SequenceActivity GenerateActivityOnWorkflow(SequentialWorkflow workflow)
        {
            try
            {
                SimpleLogFunction("GenerateActivityOnWorkflow", "Starting Activity Generation", EventLogEntryType.Information, 10000, 100);
                if (!ValidateInputs())
                {
                    return null;
                }
                SolvoTix.Workflow.Activities.SolvotixDiagnosticActivity solvotixDiagnosticActivity = new SolvoTix.Workflow.Activities.SolvotixDiagnosticActivity();
                SimpleLogFunction("GenerateActivityOnWorkflow", "Activity Created", EventLogEntryType.Information, 10000, 100);
                // If a box is missing, GetControlString returns its not-found text, and that text
                // is stored in the activity as the label, folder or file name.
                solvotixDiagnosticActivity.LogActivityName = GetControlString("txtActivityName");
                solvotixDiagnosticActivity.LogFolder= GetControlString("txtFilePath");
                solvotixDiagnosticActivity.LogFile = GetControlString("txtFileName");
                SimpleLogFunction("GenerateActivityOnWorkflow", "Activity Properties Set", EventLogEntryType.Information, 10000, 100);
                return solvotixDiagnosticActivity;
            }
            catch (Exception ex)
            {
                SimpleLogFunction("GenerateActivityOnWorkflow Error", ex.Message, EventLogEntryType.Error, 1000, 100);
                return null;
            }
        }

        public override void LoadActivitySettings(SequenceActivity activity)
        {
            // An activity of any other type is ignored, and the boxes keep their current text.
            SolvoTix.Workflow.Activities.SolvotixDiagnosticActivity solvotixDiagnosticActivity = activity as SolvoTix.Workflow.Activities.SolvotixDiagnosticActivity;
            if (solvotixDiagnosticActivity != null)
            {
                SetTextBoxValue("txtActivityName", solvotixDiagnosticActivity.LogActivityName);
                SetTextBoxValue("txtFilePath", solvotixDiagnosticActivity.LogFolder);
                SetTextBoxValue("txtFileName", solvotixDiagnosticActivity.LogFile);
           }
        }

        public override ActivitySettingsPartData PersistSettings()
        {
            ActivitySettingsPartData activitySettingsPartData = new ActivitySettingsPartData();
            // These keys match the activity's property names and are the ones RestoreSettings
            // reads back.
            activitySettingsPartData["LogActivityName"] = GetControlString("txtActivityName");
            activitySettingsPartData["LogFolder"] = GetControlString("txtFilePath");
            activitySettingsPartData["LogFile"] = GetControlString("txtFileName");
            return activitySettingsPartData;
        }

        public override void RestoreSettings(ActivitySettingsPartData data)
        {
            if (data != null)
            {
                // A missing entry, or one that is not a string, becomes null through the as cast
                // and is passed to the box as null.
                SetTextBoxValue("txtActivityName", data["LogActivityName"] as string);
                SetTextBoxValue("txtFilePath", data["LogFolder"] as string);
                SetTextBoxValue("txtFileName", data["LogFile"] as string);
            }
        }

        public override void SwitchMode(ActivitySettingsPartMode mode)
        {
            // Every mode other than Edit makes the boxes read-only.
            bool readOnly = (mode != ActivitySettingsPartMode.Edit);
            SetControlAccess("txtActivityName", readOnly);
            SetControlAccess("txtFilePath", readOnly);
            SetControlAccess("txtFileName", readOnly);
        }

        public override String Title
        {
            // Built from the Activity Name box on each read, so the title follows edits to that
            // box.
            get { return "Solvotix Diagnostic Activity: " + GetControlString("txtActivityName"); }
        }

        public override bool ValidateInputs()
        {
            // Accepts any input, so GenerateActivityOnWorkflow always goes on to build the
            // activity.
            return true;
        }

        private void InitializeControls()
        {
            Table table = new Table();
            table.Style.Add("background-image", "/Images/SolvotixSwish.jpg");
            table.Width = Unit.Percentage(100);
            table.BorderWidth = 0;
            table.CellPadding = 2;
            // Each row gets its label, control ID, length limit and starting text. None is
            // multiline, so all three boxes are single-line.
            table.Rows.Add(AddTableRow("Activity Name:", "txtActivityName", 64, false, "Diagnostics"));
            table.Rows.Add(AddTableRow("File Folder Path:", "txtFilePath", 256, false, @"C:\"));
            table.Rows.Add(AddTableRow("Diagnostic File Name:", "txtFileName", 64, false, "LogFile.txt"));
            Controls.Add(table);
        }

        private TableRow AddTableRow(string labelText, string controlID, int maxLength, bool multiLine, string DefaultValue)
        {
            TableCell tableCell1,tableCell2;
            TableRow tableRow = new TableRow();
            tableCell1 = new TableCell();
            tableCell2 = new TableCell();
            Label label = new Label();
            TextBox txt = new TextBox();
            label.Text = labelText;
            label.CssClass = LabelCssClass;
            tableCell1.Controls.Add(label);

            txt.ID = controlID;     
            txt.CssClass = TextBoxCssClass; 
            txt.Text = DefaultValue;
            txt.MaxLength = maxLength;

            if (multiLine)
            {
                txt.TextMode = TextBoxMode.MultiLine;
                // Gives about one row per 60 characters of the limit, plus one, capped at six. A
                // limit of 256 gives (256 + 60) / 60 = 5 rows. A limit of 400 gives 7, which is
                // capped to 6.
                txt.Rows = Math.Min(6, (maxLength + 60) / 60);
            }

            tableCell2.Controls.Add(txt);
            tableRow.Cells.Add(tableCell1);
            tableRow.Cells.Add(tableCell2);
            return tableRow;
        }

        private void SetControlAccess(string controlID, bool readOnly)
        {
            // The cast throws if the ID belongs to a control that is not a TextBox. An absent ID
            // gives null, and the call then does nothing.
            TextBox txt= (TextBox)FindControl(controlID);
            if (txt != null)        // See if the Control Exists
                txt.ReadOnly = readOnly;
        }

        private string GetControlString(string controlID)
        {
            // A missing box yields a placeholder instead of null, so callers never get null,
            // though the placeholder then becomes ordinary text wherever it is stored.
            TextBox txt = (TextBox)FindControl(controlID);
            if (txt != null)        // See if the Control Exists
                return txt.Text;
            else
                return "[TextBox '" + controlID + "' Not Found";
        }

         private void SetTextBoxValue(string controlID, string value)
        {
            // A missing box is skipped without error, so restoring before the controls exist
            // leaves nothing set.
            TextBox txt = (TextBox)FindControl(controlID);
            if (txt != null)        // See if the Control Exists
                txt.Text = value;
        }
 
         private void SimpleLogFunction(string functionName, string Message, EventLogEntryType type, int eventID, short category)
        {
            try
            {
                // Appends a line of timestamp, function name and message to one fixed file. The
                // folder and file name entered in the form are not used here.
                using (StreamWriter tw = new System.IO.StreamWriter("C:\\MyErrorLog.txt", true))
                {
                    tw.WriteLine(DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss") + ", " + functionName + ", " + Message);
                    tw.Close();
                }
            }
            catch (Exception)
            {
                // The log is only diagnostic: one that can't be written must not stop the part.
            }
        }

    }
}
