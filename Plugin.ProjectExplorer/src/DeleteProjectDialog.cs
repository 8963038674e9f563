/*
 * Lists every stored project so the user can pick one to delete, and returns that choice through
 * GetProject. The constructor loads one project for each subfolder of the projects folder and adds
 * its name to both the projects list and the sorted list box. The selection handler maps the
 * chosen name back to its project. Delete closes with OK and keeps the selection, while Cancel
 * clears it so that GetProject returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Plugin.Common;
using Plugin.Common.Localization;

namespace Plugin.ProjectExplorer
{
    public class DeleteProjectDialog:Form
    {
        private Panel panel1;
        private ListBox listBoxProject;
        private Button cancelButton;
        private Button deleteButton;

        private System.ComponentModel.IContainer components = null;

        private Common.Project currentProject = null;

        /// <summary>
        /// This list keeps folder order while the list box sorts its names, so positions in the two
        /// do not match and lookups go by name.
        /// </summary>
        private readonly List<Common.Project> projects=new List<Common.Project>();

        /// <summary>
        /// The name of each subfolder here is passed to LoadProject as the project ident.
        /// </summary>
        private readonly string projectPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)+"\\Ixtera\\QuadeNor\\Projects\\";

        private readonly string Plugin=ProjectExplorerCommandFacade.Plugin;

        public DeleteProjectDialog()
        {
            Cursor.Current=Cursors.WaitCursor;

            InitializeComponent();

            this.StartPosition=FormStartPosition.CenterParent;

            string[] directories = Directory.GetDirectories(projectPath);

            foreach (string directory in directories)
            {
                string ident=Path.GetFileName(directory);

                    Common.Project project=ProjectExplorerCommandFacade.LoadProject(ident);
                projects.Add(project);
                    this.listBoxProject.Items.Add(project.Name);
            }

            if (directories.Length > 0)
            {
                if (this.listBoxProject.Items.Count > 0)
                {
                    // Selecting the first entry raises SelectedIndexChanged, so currentProject is
                    // set even if the user never clicks in the list.
                    this.listBoxProject.SetSelected(0,true);
                }
            }
            else
            {
                this.deleteButton.Enabled=false;
            }

            this.deleteButton.Text=this.Plugin.Localize("BTN_DELETE");
            this.cancelButton.Text=this.Plugin.Localize("BTN_CANCEL");

            this.Text=this.Plugin.Localize("CAP_PROJECT_DELETE");

            foreach (Control control in this.Controls)
            {
                control.Font=System.Drawing.SystemFonts.DefaultFont;
            }

            Cursor.Current=Cursors.Default;
        }

        private void cancelButton_Click(object sender,EventArgs e)
        {
            this.currentProject=null;
            this.Close();
        }

        private void listBoxProject_SelectedIndexChanged(object sender,EventArgs e)
        {
            string projectIdent=(string) this.listBoxProject.SelectedItem;

            // If two projects share a name, Find returns the one that was loaded first.
            this.currentProject=projects.Find(p => p.Name==projectIdent);
        }

        public Common.Project GetProject()
        {
            return this.currentProject;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            panel1=new System.Windows.Forms.Panel();
            listBoxProject=new System.Windows.Forms.ListBox();
            cancelButton=new System.Windows.Forms.Button();
            deleteButton=new System.Windows.Forms.Button();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(listBoxProject);
            panel1.Controls.Add(cancelButton);
            panel1.Controls.Add(deleteButton);
            panel1.Dock=System.Windows.Forms.DockStyle.Fill;
            panel1.Location=new System.Drawing.Point(0,0);
            panel1.Name="panel1";
            panel1.Size=new System.Drawing.Size(285,310);
            panel1.TabIndex=0;
            // 
            // listBoxProject
            // 
            listBoxProject.Anchor=System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Left|System.Windows.Forms.AnchorStyles.Right;
            listBoxProject.FormattingEnabled=true;
            listBoxProject.ItemHeight=16;
            listBoxProject.Location=new System.Drawing.Point(12,12);
            listBoxProject.Name="listBoxProject";
            listBoxProject.Size=new System.Drawing.Size(261,212);
            listBoxProject.Sorted=true;
            listBoxProject.TabIndex=11;
            listBoxProject.SelectedIndexChanged+=listBoxProject_SelectedIndexChanged;
            // 
            // cancelButton
            // 
            cancelButton.Anchor=System.Windows.Forms.AnchorStyles.Bottom|System.Windows.Forms.AnchorStyles.Left;
            cancelButton.DialogResult=System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Location=new System.Drawing.Point(12,268);
            cancelButton.Name="cancelButton";
            cancelButton.Size=new System.Drawing.Size(111,30);
            cancelButton.TabIndex=13;
            cancelButton.Text="Cancel";
            cancelButton.UseVisualStyleBackColor=true;
            cancelButton.Click+=cancelButton_Click;
            // 
            // deleteButton
            // 
            deleteButton.Anchor=System.Windows.Forms.AnchorStyles.Bottom|System.Windows.Forms.AnchorStyles.Right;
            deleteButton.DialogResult=System.Windows.Forms.DialogResult.OK;
            deleteButton.Location=new System.Drawing.Point(162,268);
            deleteButton.Name="deleteButton";
            deleteButton.Size=new System.Drawing.Size(111,30);
            deleteButton.TabIndex=12;
            deleteButton.Text="Delete";
            deleteButton.UseVisualStyleBackColor=true;
            // 
            // DeleteProjectDialog
            // 
            AcceptButton=deleteButton;
            AutoScaleDimensions=new System.Drawing.SizeF(8F,16F);
            AutoScaleMode=System.Windows.Forms.AutoScaleMode.Font;
            AutoSize=true;
            ClientSize=new System.Drawing.Size(285,310);
            ControlBox=false;
            Controls.Add(panel1);
            FormBorderStyle=System.Windows.Forms.FormBorderStyle.FixedDialog;
            Name="DeleteProjectDialog";
            ShowInTaskbar=false;
            Text="OpenProjectDialog";
            panel1.ResumeLayout(false);
            ResumeLayout(false);

        }
    }
}
