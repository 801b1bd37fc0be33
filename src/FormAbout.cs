/*
 * Fills the About dialog's labels from a Registration and a description: the tool name with the
 * assembly version, the machine address, and whether a verified registration code unlocks the full
 * version or leaves the trial. The OK button closes the dialog.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace EvnoMex
{
    public partial class FormAbout : System.Windows.Forms.Form
    {
        /// <summary>
        /// About dialog: description, tool, version, machine address and registration state
        /// </summary>
        public FormAbout(Registration registration, string description)
        {
            InitializeComponent();
            label_Description.Text = description;
            // Only the first entry of ToolName is shown, and the version comes from the executing
            // assembly.
            label_Tool.Text = "Tool: " + registration.ToolName[0] + ", version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            label_MacAddress.Text = "Machine address: " + registration.MacAddress;
            label_Registration.Text = registration.OkFullFunctionality
                ? "Registration code verified: full version."
                : "No valid registration code: trial version (only the first station is saved).";
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
