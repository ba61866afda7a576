// Stand-in for the FIM Portal's Microsoft.IdentityManagement.WebUI.Controls.dll: the base of an
// activity's settings part, with only the members that the project calls, on Mono's real WebForms.
using System.Collections;
using System.Web.UI.WebControls;
using System.Workflow.Activities;
using Microsoft.ResourceManagement.Workflow.Activities;

namespace Microsoft.IdentityManagement.WebUI.Controls
{
    public enum ActivitySettingsPartMode { Edit, View }

    public class ActivitySettingsPartData : Hashtable { }

    public abstract class ActivitySettingsPart : CompositeControl
    {
        protected string LabelCssClass { get { return "formLabel"; } }
        protected string TextBoxCssClass { get { return "formTextBox"; } }

        public abstract string Title { get; }
        public abstract SequenceActivity GenerateActivityOnWorkflow(SequentialWorkflow workflow);
        public abstract void LoadActivitySettings(SequenceActivity activity);
        public abstract ActivitySettingsPartData PersistSettings();
        public abstract void RestoreSettings(ActivitySettingsPartData data);
        public abstract void SwitchMode(ActivitySettingsPartMode mode);
        public abstract bool ValidateInputs();
    }
}
