/*
 * The main window: the dock panel the plug-ins dock into, the menu strip whose items they look up
 * by name, and a status strip. Once its handle exists it lets every module add its menu items and
 * open its window; on closing it asks every module to close and stays open when one refuses.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using Plugin.Common.Interfaces;
using WeifenLuo.WinFormsUI.Docking;

namespace Host
{
    [Export(typeof(IHost))]
    public class MainForm : Form, IHost
    {
        private readonly DockPanel dockPanel = new DockPanel();
        private readonly MenuStrip menuStrip = new MenuStrip();
        private readonly StatusStrip statusStrip = new StatusStrip();
        private readonly ToolStripStatusLabel statusLabel = new ToolStripStatusLabel();

        public IModuleHandler ModuleHandler { get; set; }

        public MainForm()
        {
            Text = "Project Explorer";
            Name = "MainForm";
            Width = 1024;
            Height = 700;
            IsMdiContainer = true;

            var menuProject = new ToolStripMenuItem("&Project") { Name = "MenuProject" };
            var menuProjectExit = new ToolStripMenuItem("E&xit") { Name = "MenuProjectExit" };
            menuProjectExit.Click += (sender, e) => CloseHost();
            menuProject.DropDownItems.Add(menuProjectExit);
            menuStrip.Items.Add(menuProject);
            menuStrip.Items.Add(new ToolStripMenuItem("&Device") { Name = "MenuDevice" });
            menuStrip.Items.Add(new ToolStripMenuItem("&Table") { Name = "MenuTable" });
            menuStrip.Items.Add(new ToolStripMenuItem("&View") { Name = "MenuView" });
            menuStrip.Name = "MenuStrip";
            MainMenuStrip = menuStrip;

            statusStrip.Name = "StatusStrip";
            statusStrip.Items.Add(statusLabel);

            dockPanel.Dock = DockStyle.Fill;
            dockPanel.DocumentStyle = DocumentStyle.DockingWindow;
            dockPanel.Theme = new HostTheme(dockPanel.Theme);

            Controls.Add(dockPanel);
            Controls.Add(statusStrip);
            Controls.Add(menuStrip);
        }

        public DockPanel GetDockPanel()
        {
            return dockPanel;
        }

        public void CloseHost()
        {
            Close();
        }

        /// <summary>
        /// Shows a text in the status strip.
        /// </summary>
        public bool ShowStatus(string text)
        {
            statusLabel.Text = text;
            return true;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            foreach (var module in ModuleHandler.ModuleList)
            {
                string name = module.Metadata.ModuleName;
                ICommandDispatcher commands = module.Value.Commands;
                if (commands.CanExecute(name + ".CreateMenuItems"))
                {
                    commands.Execute<MenuStrip, bool>(name + ".CreateMenuItems", menuStrip);
                }
                if (commands.CanExecute(name + ".Open"))
                {
                    commands.Execute<IDockContent>(name + ".Open");
                }
            }
            // Under Mono the auto-hide strip covers the whole panel and hides the docked windows.
            foreach (Control control in dockPanel.Controls)
            {
                if (control is AutoHideStripBase)
                {
                    control.SendToBack();
                }
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            foreach (var module in ModuleHandler.ModuleList)
            {
                string name = module.Metadata.ModuleName;
                ICommandDispatcher commands = module.Value.Commands;
                if (commands.CanExecute(name + ".Close") && !commands.Execute<bool>(name + ".Close"))
                {
                    e.Cancel = true;
                    return;
                }
            }
            base.OnFormClosing(e);
        }
    }
}
