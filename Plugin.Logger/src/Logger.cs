/*
 * Dockable panel that shows each logged message as one line in a list box filling the panel. Log
 * may be called from any thread: off the interface thread it re-enters itself through Invoke, so
 * the list is only changed on the thread that owns it. The constructor builds the controls first
 * and then gives every child control the system default font.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace Plugin.Logger
{
    public class Logger : DockContent
    {
        #region Constructors
        public Logger()
        {           
            // Must run before the font loop so that Controls already holds the list box.
            InitializeComponent();

            //Reset default fonts
            foreach(Control c in Controls)                            
                c.Font = SystemFonts.DefaultFont;                            
        }
        #endregion

        #region Events
        private void Logger_Load(object sender, EventArgs e)
        {

        }
        #endregion

        #region Public Functions
        public void Log(string message)
        {
            if (listBoxLog.InvokeRequired)
            {                
                // Invoke blocks until the interface thread has run Log again, where InvokeRequired
                // is false and the item is added.
                Invoke(new LogCallback(Log), new object[] { message });
            }
            else
            {
                listBoxLog.Items.Add(message);
            }
        }
        #endregion

        #region Protected Functions
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// HideOnClose makes closing hide the panel rather than dispose it, so the same instance
        /// stays usable for later calls.
        /// </summary>
        private void InitializeComponent()        
        {
                    this.listBoxLog = new System.Windows.Forms.ListBox();
                    this.SuspendLayout();
                    // 
                    // listBoxLog
                    // 
                    this.listBoxLog.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.listBoxLog.FormattingEnabled = true;
                    this.listBoxLog.HorizontalScrollbar = true;
                    this.listBoxLog.ItemHeight = 16;
                    this.listBoxLog.Location = new System.Drawing.Point(0, 3);
                    this.listBoxLog.Name = "listBoxLog";
                    this.listBoxLog.Size = new System.Drawing.Size(434, 254);
                    this.listBoxLog.TabIndex = 5;
                    // 
                    // Logger
                    // 
                    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
                    this.ClientSize = new System.Drawing.Size(434, 260);
                    this.Controls.Add(this.listBoxLog);
                    this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)));
                    this.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                    this.HideOnClose = true;
                    this.Margin = new System.Windows.Forms.Padding(4);
                    this.Name = "Logger";
                    this.Padding = new System.Windows.Forms.Padding(0, 3, 0, 3);
                    this.TabText = "Logger";
                    this.Text = "Logger";
                    this.ResumeLayout(false);
        }
        #endregion

        #region Private Delegates
        private delegate void LogCallback(string message);
        #endregion

        private ListBox listBoxLog;
        private IContainer components = null;
    }
}
