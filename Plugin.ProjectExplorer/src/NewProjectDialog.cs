/*
 * Shows a modal form for entering a new project's name and description under localized captions.
 * The OK handler refuses a name that is blank after trimming and keeps the form open. Otherwise
 * the caller builds the project from the fields through GetNewProject.
 */
using System;
using System.Windows.Forms;
using Plugin.Common;
using Plugin.Common.Localization;

namespace Plugin.ProjectExplorer
{
    public class NewProjectDialog:Form
    {
        private Button okButton;
        private Button cancelButton;
        private Label labelName;
        private TextBox textBoxIdent;
        private Panel panel1;
        private TextBox textBoxDescription;
        private Label labelDescription;

        private System.ComponentModel.IContainer components = null;

        private readonly string Plugin=ProjectExplorerCommandFacade.Plugin;

        public NewProjectDialog()
        {
            InitializeComponent();

            this.StartPosition=FormStartPosition.CenterParent;

            this.okButton.Text = this.Plugin.Localize("BTN_OK");
            this.cancelButton.Text = this.Plugin.Localize("BTN_CANCEL");

            this.labelName.Text=this.Plugin.Localize("LAB_NAME");
            this.labelDescription.Text=this.Plugin.Localize("LAB_DESCRIPTION");

            this.Text=this.Plugin.Localize("CAP_PROJECT_NEW");

            // Only panel1 is a direct child of the form. The fields inside it inherit its font
            // because Font is ambient.
            foreach (Control control in Controls)
            {
                control.Font=System.Drawing.SystemFonts.DefaultFont;
            }
        }

        public Common.Project GetNewProject()
        {
            // Only the constructor receives the name text, and the text is not trimmed. Unlike the
            // edit form, Name is not assigned here.
            return new Common.Project(textBoxIdent.Text){Description = textBoxDescription.Text};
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
            okButton=new System.Windows.Forms.Button();
            cancelButton=new System.Windows.Forms.Button();
            labelName=new System.Windows.Forms.Label();
            textBoxIdent=new System.Windows.Forms.TextBox();
            panel1=new System.Windows.Forms.Panel();
            textBoxDescription=new System.Windows.Forms.TextBox();
            labelDescription=new System.Windows.Forms.Label();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // okButton
            // 
            okButton.Anchor=System.Windows.Forms.AnchorStyles.Bottom|System.Windows.Forms.AnchorStyles.Right;
            okButton.DialogResult=System.Windows.Forms.DialogResult.OK;
            okButton.Location=new System.Drawing.Point(435,242);
            okButton.Name="okButton";
            okButton.Size=new System.Drawing.Size(111,30);
            okButton.TabIndex=1;
            okButton.Text="Ok";
            okButton.UseVisualStyleBackColor=true;
            okButton.Click+=okButton_Click;
            // 
            // cancelButton
            // 
            cancelButton.Anchor=System.Windows.Forms.AnchorStyles.Bottom|System.Windows.Forms.AnchorStyles.Right;
            cancelButton.DialogResult=System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Location=new System.Drawing.Point(300,242);
            cancelButton.Name="cancelButton";
            cancelButton.Size=new System.Drawing.Size(111,30);
            cancelButton.TabIndex=2;
            cancelButton.Text="Cancel";
            cancelButton.UseVisualStyleBackColor=true;
            // 
            // labelName
            // 
            labelName.AutoSize=true;
            labelName.Location=new System.Drawing.Point(25,22);
            labelName.Name="labelName";
            labelName.Size=new System.Drawing.Size(87,17);
            labelName.TabIndex=2;
            labelName.Text="Project Ident";
            // 
            // textBoxIdent
            // 
            textBoxIdent.Anchor=System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Right;
            textBoxIdent.Location=new System.Drawing.Point(184,19);
            textBoxIdent.MaxLength=40;
            textBoxIdent.Name="textBoxIdent";
            textBoxIdent.Size=new System.Drawing.Size(362,22);
            textBoxIdent.TabIndex=0;
            // 
            // panel1
            // 
            panel1.Controls.Add(textBoxDescription);
            panel1.Controls.Add(labelDescription);
            panel1.Controls.Add(textBoxIdent);
            panel1.Controls.Add(cancelButton);
            panel1.Controls.Add(labelName);
            panel1.Controls.Add(okButton);
            panel1.Dock=System.Windows.Forms.DockStyle.Fill;
            panel1.Location=new System.Drawing.Point(0,0);
            panel1.Name="panel1";
            panel1.Size=new System.Drawing.Size(569,293);
            panel1.TabIndex=4;
            // 
            // textBoxDescription
            // 
            textBoxDescription.Anchor=System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Right;
            textBoxDescription.Location=new System.Drawing.Point(184,65);
            textBoxDescription.MaxLength=250;
            textBoxDescription.Multiline=true;
            textBoxDescription.Name="textBoxDescription";
            textBoxDescription.ScrollBars=System.Windows.Forms.ScrollBars.Both;
            textBoxDescription.Size=new System.Drawing.Size(362,143);
            textBoxDescription.TabIndex=18;
            // 
            // labelDescription
            // 
            labelDescription.AutoSize=true;
            labelDescription.Location=new System.Drawing.Point(25,68);
            labelDescription.Name="labelDescription";
            labelDescription.Size=new System.Drawing.Size(79,17);
            labelDescription.TabIndex=19;
            labelDescription.Text="Description";
            // 
            // NewProjectDialog
            // 
            AutoScaleDimensions=new System.Drawing.SizeF(8F,16F);
            AutoScaleMode=System.Windows.Forms.AutoScaleMode.Font;
            CancelButton=cancelButton;
            ClientSize=new System.Drawing.Size(569,293);
            ControlBox=false;
            Controls.Add(panel1);
            FormBorderStyle=System.Windows.Forms.FormBorderStyle.FixedDialog;
            Name="NewProjectDialog";
            ShowInTaskbar=false;
            Text="New Project";
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);

        }

        private void okButton_Click(object sender,EventArgs e)
        {
            // Click runs after the button's OK DialogResult has reached the form. Setting None for
            // a name like "   " cancels the close so the user can try again.
            if (textBoxIdent.Text.Trim()=="")
            {
                MessageBoxManager.Register();
                MessageBox.Show(this.Plugin.Localize("MSG_ENTER_NAME"),this.Plugin.Localize("CAP_PROJECT_NEW"),MessageBoxButtons.OK,MessageBoxIcon.Error);
                MessageBoxManager.Unregister();
                this.DialogResult=DialogResult.None;
            }
            else Close();
        }
    }
}
