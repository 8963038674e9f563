/*
 * Lists every stored project so the user can pick one to open, and returns that choice through
 * GetProject. Built as DeleteProjectDialog: one project is loaded for each subfolder of the
 * projects folder and its name shown in the sorted list box. Open closes with OK, Cancel with
 * Cancel and GetProject then returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Plugin.Common;
using Plugin.Common.Localization;

namespace Plugin.ProjectExplorer
{
    public class OpenProjectDialog : Form
    {
        private ListBox listBoxProject;
        private Button cancelButton;
        private Button openButton;

        private Common.Project currentProject = null;

        /// <summary>
        /// Holds projects in folder order. The list box sorts the names, so a list index doesn't
        /// match an index here, and selection looks projects up by name instead.
        /// </summary>
        private readonly List<Common.Project> projects = new List<Common.Project>();

        private readonly string projectPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Ixtera\\QuadeNor\\Projects\\";

        private readonly string Plugin = ProjectExplorerCommandFacade.Plugin;

        public OpenProjectDialog()
        {
            InitializeComponent();

            this.StartPosition = FormStartPosition.CenterParent;

            // Each subfolder's name is the ident passed to LoadProject, while the list shows the
            // loaded project's Name. GetDirectories throws if the projects folder doesn't exist.
            foreach (string directory in Directory.GetDirectories(projectPath))
            {
                Common.Project project = ProjectExplorerCommandFacade.LoadProject(Path.GetFileName(directory));
                projects.Add(project);
                this.listBoxProject.Items.Add(project.Name);
            }

            if (this.listBoxProject.Items.Count > 0)
            {
                // Selecting the first sorted name raises SelectedIndexChanged, which
                // InitializeComponent already hooked up, so currentProject is set even if Open is
                // clicked straight away. With no projects Open is disabled and currentProject
                // stays null.
                this.listBoxProject.SetSelected(0, true);
            }
            else
            {
                this.openButton.Enabled = false;
            }

            this.openButton.Text = this.Plugin.Localize("BTN_OPEN");
            this.cancelButton.Text = this.Plugin.Localize("BTN_CANCEL");
            this.Text = this.Plugin.Localize("CAP_PROJECT_OPEN");

            foreach (Control control in this.Controls)
            {
                control.Font = System.Drawing.SystemFonts.DefaultFont;
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Escape also runs this handler, because cancelButton is the CancelButton.
            this.currentProject = null;
            this.Close();
        }

        private void listBoxProject_SelectedIndexChanged(object sender, EventArgs e)
        {
            string projectIdent = (string)this.listBoxProject.SelectedItem;
            // Find returns the first project with that name, so if two projects share a name, the
            // one whose folder was listed first is returned.
            this.currentProject = projects.Find(p => p.Name == projectIdent);
        }

        public Common.Project GetProject()
        {
            return this.currentProject;
        }

        private void InitializeComponent()
        {
            listBoxProject = new ListBox();
            cancelButton = new Button();
            openButton = new Button();
            SuspendLayout();
            listBoxProject.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            listBoxProject.Location = new System.Drawing.Point(12, 12);
            listBoxProject.Name = "listBoxProject";
            listBoxProject.Size = new System.Drawing.Size(261, 212);
            listBoxProject.Sorted = true;
            listBoxProject.TabIndex = 0;
            listBoxProject.SelectedIndexChanged += listBoxProject_SelectedIndexChanged;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new System.Drawing.Point(12, 268);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(111, 30);
            cancelButton.TabIndex = 2;
            cancelButton.Click += cancelButton_Click;
            openButton.DialogResult = DialogResult.OK;
            openButton.Location = new System.Drawing.Point(162, 268);
            openButton.Name = "openButton";
            openButton.Size = new System.Drawing.Size(111, 30);
            openButton.TabIndex = 1;
            AcceptButton = openButton;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(285, 340);
            ControlBox = false;
            Controls.Add(listBoxProject);
            Controls.Add(cancelButton);
            Controls.Add(openButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "OpenProjectDialog";
            ShowInTaskbar = false;
            ResumeLayout(false);
        }
    }
}
