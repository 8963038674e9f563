/*
 * Builds a fixed-size dialog with a checked list of column names and OK, Cancel and Select All
 * buttons. Callers fill the list with AddColumn before showing the dialog, then read the check
 * states from the list that GetSelectedColumns returns. OK and Cancel close the dialog through
 * their DialogResult values, while Select All checks every entry without closing it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Plugin.Common.Localization;

namespace Plugin.GenericEditor
{
    /// <summary>
    /// Shows a dialog that lets the user choose which columns to show.
    /// </summary>
    public class ColumnFilterDialog : Form
    {
        /// <summary>
        /// Reading the facade's static field runs its static constructor first, which sets up the
        /// localizer for this name before the Localize calls below use it.
        /// </summary>
        string Plugin = GenericEditorCommandFacade.Plugin;

        public ColumnFilterDialog()
        {
            InitializeComponent();

            StartPosition = FormStartPosition.CenterParent;

            // These captions replace the designer's English text, so they must be set after
            // InitializeComponent.
            buttonOk.Text = this.Plugin.Localize("BTN_OK");
            buttonCancel.Text = this.Plugin.Localize("BTN_CANCEL");
            buttonSelectAll.Text = this.Plugin.Localize("BTN_SELECT_ALL");
            this.Text = this.Plugin.Localize("CAP_SHOW_FIELDS");

            // Replaces the Tahoma font that InitializeComponent gave the list with the system
            // default, for every top-level control.
            foreach (Control ctr in this.Controls)
            {
                ctr.Font = SystemFonts.DefaultFont;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #region Windows Form UI Designer
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.CheckedListBox ClbShowColumn;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonSelectAll;
        private System.ComponentModel.Container components = null;

        private void InitializeComponent()
        {
            this.buttonOk = new System.Windows.Forms.Button();
            this.ClbShowColumn = new System.Windows.Forms.CheckedListBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonSelectAll = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(163, 477);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(112, 26);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "Ok";
            this.buttonOk.UseVisualStyleBackColor = false;
            // 
            // ClbShowColumn
            // 
            this.ClbShowColumn.CheckOnClick = true;
            this.ClbShowColumn.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));            
            this.ClbShowColumn.Location = new System.Drawing.Point(12, 12);
            this.ClbShowColumn.Name = "ClbShowColumn";
            this.ClbShowColumn.Size = new System.Drawing.Size(259, 403);
            this.ClbShowColumn.TabIndex = 0;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(12, 477);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(116, 26);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            // 
            // buttonSelectAll
            // 
            this.buttonSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSelectAll.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.buttonSelectAll.Location = new System.Drawing.Point(12, 442);
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.Size = new System.Drawing.Size(116, 26);
            this.buttonSelectAll.TabIndex = 3;
            this.buttonSelectAll.Text = "Select All";
            this.buttonSelectAll.UseVisualStyleBackColor = false;
            this.buttonSelectAll.Click += new System.EventHandler(this.buttonSelectAll_Click);
            // 
            // ColumnFilterDialog
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(287, 525);
            this.ControlBox = false;
            this.Controls.Add(this.buttonSelectAll);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.ClbShowColumn);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ColumnFilterDialog";
            this.ShowInTaskbar = false;
            this.Text = "Show Column";
            this.ResumeLayout(false);

        }
        #endregion

        public void AddColumn(string column, bool colChecked)
        {
            ClbShowColumn.Items.Add(column, colChecked);
        }

        /// <summary>
        /// Returns the live list control, not a copy. Checks made before Cancel stay in it, so the
        /// DialogResult decides whether to use them.
        /// </summary>
        public CheckedListBox GetSelectedColumns()
        {
            return ClbShowColumn;
        }

        private void buttonSelectAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < ClbShowColumn.Items.Count; i++)
            {
                ClbShowColumn.SetItemChecked(i, true);
            }
        }

    }
}
