/*
 * Keeps a TreeView of open projects, their devices and each device's tables in step with calls
 * from the rest of the program, and turns tree selection, clicks and keys into
 * ProjectExplorerCommandFacade calls. Every node's Tag holds its model object. Projects are found
 * by node text against the project name, devices by GUID and tables by name under their device.
 * Public methods lock the tree, and those that may be called from worker threads re-run themselves
 * on the UI thread through Invoke. A one-second timer recomputes table icons so auto-import tables
 * alternate, and the window sits in the Win32 clipboard viewer chain from Load to FormClosing so
 * the paste menu follows clipboard changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Plugin.ProjectExplorer.Properties;
using Plugin.Common;
using Plugin.Common.Localization;
using Plugin.Common.Interfaces;
using R = Plugin.Common.Localization.Extensions;
using System.Diagnostics;
using ZALNOMEX.ClipMon.Win32;
using System.Timers;

namespace Plugin.ProjectExplorer
{
    /// <summary>
    /// Dockable panel that hosts the project tree; callers change the tree only by passing model
    /// objects to its public methods, never nodes.
    /// </summary>
    public class ProjectExplorer : DockContent
    {
        /// <summary>
        /// The methods below compare Tag.GetType() with exactly Project, Device or DeviceTable, so
        /// a subclass of those types would not match; the tree object is also the lock for every
        /// tree change.
        /// </summary>
        private TreeView treeViewProject;
        private IContainer components = null;
        /// <summary>
        /// Localization scope passed to R.Localize for all tooltip texts.
        /// </summary>
        private string Plugin = ProjectExplorerCommandFacade.Plugin;
        /// <summary>
        /// Handle of the window that follows this one in the clipboard viewer chain; both chain
        /// messages are forwarded to it, and WM_CHANGECBCHAIN may replace it.
        /// </summary>
        private IntPtr _ClipboardViewerNext;
        /// <summary>
        /// Icon indices used throughout follow the Add order in the constructor: 0 offline device,
        /// 1 online device, 2 table, 3 polling table, 4 project, 5 obsolete table, 6 read-only
        /// table; reordering the Adds changes every icon.
        /// </summary>
        private ImageList mainImageList;
        /// <summary>
        /// Drives UpdateAutoImportImages once per second.
        /// </summary>
        private System.Timers.Timer tableTimer;

        /// <summary>
        /// These delegate types let an update method re-invoke itself on the UI thread with the
        /// same argument.
        /// </summary>
        private delegate void RefreshProjectCallback(Project project);
        private delegate void RefreshDeviceCallback(Device device);
        private delegate void UpdateTablesCallback(Device device);
        private delegate void UpdateAutoImportImagesCallback();
            
        public ProjectExplorer()
        {
            InitializeComponent();

            this.mainImageList = new ImageList();
            this.mainImageList.Images.Add(Resources.Offline);
            this.mainImageList.Images.Add(Resources.Online);
            this.mainImageList.Images.Add(Resources.Table);
            this.mainImageList.Images.Add(Resources.TablePoll);
            this.mainImageList.Images.Add(Resources.Project);
            this.mainImageList.Images.Add(Resources.TableObsolete);
            this.mainImageList.Images.Add(Resources.TableReadOnly);
            this.mainImageList.ColorDepth = ColorDepth.Depth32Bit;
            this.mainImageList.ImageSize = new Size(16, 16);
            // Nodes get their icons by index into this list.
            this.treeViewProject.ImageList = this.mainImageList;

            // No SynchronizingObject is set, so Elapsed runs on a pool thread and has to marshal
            // to the UI thread.
            this.tableTimer = new System.Timers.Timer();
            this.tableTimer.Interval = 1000;
            this.tableTimer.Enabled = true;
            this.tableTimer.Elapsed += new ElapsedEventHandler(
                delegate(object o, ElapsedEventArgs args)
                {
                    // While the tree has no window handle, InvokeRequired is false, so such ticks
                    // do nothing rather than touch the tree from the pool thread.
                    if (this.treeViewProject.InvokeRequired)
                    {
                        UpdateAutoImportImagesCallback updateTable = UpdateAutoImportImages;
                        // Any exception from Invoke, such as one raised after the handle is
                        // destroyed, is discarded so the timer keeps running.
                        try
                        {
                            Invoke(updateTable);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            );

            // Replaces the designer's fixed font on each direct child with the system default
            // font.
            foreach (Control control in this.Controls)
            {
                control.Font = SystemFonts.DefaultFont;
            }

            this.tableTimer.Start(); 
        }

        /// <summary>
        /// One strip serves both the tree and the dock tab.
        /// </summary>
        public void SetContextMenu(ContextMenuStrip contextMenuStrip)
        {
            treeViewProject.ContextMenuStrip = contextMenuStrip;
            TabPageContextMenuStrip = contextMenuStrip;
        }

        /// <summary>
        /// Hands the selected node's model object to the facade so the menu matches the kind of
        /// selection; Load sends null for the no-selection state.
        /// </summary>
        private void treeViewProject_AfterSelect(object sender, TreeViewEventArgs e)
        {
            ProjectExplorerCommandFacade.UpdateMenu(e.Node.Tag);
        }

        public void DeleteTable(DeviceTable table)
        {
            // The lock is re-entrant on one thread, which lets OpenProject and AddDevice call
            // UpdateDevice and UpdateTableIcon while holding it.
            lock (this.treeViewProject)
            {
                foreach (TreeNode projectNode in this.treeViewProject.Nodes)
                {
                    if (projectNode.Tag.GetType() == typeof(Project))
                    {
                        // Project is matched by node text, device by GUID, table by node text;
                        // when nothing matches the method does nothing.
                        if (projectNode.Text != table.Device.Project.Name)
                            continue;

                        foreach (TreeNode deviceNode in projectNode.Nodes)
                        {
                            if (deviceNode.Tag.GetType() == typeof(Device))
                            {
                                Device deviceTag = (Device)deviceNode.Tag;
                                if (deviceTag.GUID != table.Device.GUID)
                                    continue;

                                foreach (TreeNode tableNode in deviceNode.Nodes)
                                {
                                    if (tableNode.Tag.GetType() == typeof(DeviceTable))
                                    {
                                        if (table.Name == tableNode.Text)
                                        {
                                            // Before removal, selection moves to the next sibling,
                                            // else the previous one, else the owning device. The
                                            // selection then never points at a removed node, and
                                            // setting it fires AfterSelect, which refreshes the
                                            // menu.
                                            if (tableNode.NextNode != null)
                                            {
                                                this.treeViewProject.SelectedNode = tableNode.NextNode;
                                            }
                                            else if (tableNode.PrevNode != null)
                                            {
                                                this.treeViewProject.SelectedNode = tableNode.PrevNode;
                                            }
                                            else
                                            {
                                                this.treeViewProject.SelectedNode = deviceNode;
                                            }
                                            tableNode.Remove();
                                            return;
                                        }
                                    }
                                }
                            }
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Adds a new project node every time, without checking for an open project of the same
        /// name.
        /// </summary>
        public void OpenProject(Project project)
        {                        
            lock (this.treeViewProject)
            {
                // Node text is the project name, the key that most other methods match on.
                TreeNode projectNode = new TreeNode(project.Name);
                projectNode.Tag = project;
                // Project icon; devices get theirs from UpdateDevice and tables from
                // UpdateTableIcon.
                projectNode.ImageIndex = 4;
                projectNode.SelectedImageIndex = 4;
                this.treeViewProject.Nodes.Add(projectNode);
                foreach (Device device in project.Devices)
                {
                    TreeNode deviceNode = new TreeNode();
                    deviceNode.Text = device.HostName;
                    deviceNode.Tag = device;
                    projectNode.Nodes.Add(deviceNode);
                    foreach (DeviceTable table in device.Tables)
                    {
                        TreeNode tableNode = new TreeNode(table.Name);
                        tableNode.Tag = table;
                        deviceNode.Nodes.Add(tableNode);
                        UpdateTableIcon(tableNode);
                    }
                    // Each device is expanded as it is built, and its icon and tooltip are set
                    // from its Available and OPCLicense flags.
                    deviceNode.Expand();
                    UpdateDevice(device);
                }
                this.treeViewProject.SelectedNode = projectNode;
                // Sort orders every level of the whole tree alphabetically by node text, not only
                // the new project.
                this.treeViewProject.Sort();
                projectNode.Expand();     
            }
        }

        /// <summary>
        /// Adds the device under the first project node whose text equals the device's project
        /// name. The tree is not re-sorted here, so the device stays last among its siblings until
        /// the next Sort, and its node is left collapsed.
        /// </summary>
        public void AddDevice(Device device)
        {
            lock (this.treeViewProject)
            {
                foreach (TreeNode projectNode in this.treeViewProject.Nodes)
                {
                    if (projectNode.Tag.GetType() == typeof(Project))
                    {
                        if (projectNode.Text != device.Project.Name)
                            continue;

                        TreeNode deviceNode = new TreeNode();
                        deviceNode.Text = device.HostName;
                        deviceNode.Tag = device;
                        projectNode.Nodes.Add(deviceNode);
                        foreach (DeviceTable table in device.Tables)  
                        {
                            TreeNode tableNode = new TreeNode(table.Name);
                            tableNode.Tag = table;
                            deviceNode.Nodes.Add(tableNode);
                            UpdateTableIcon(tableNode);
                        }
                        projectNode.Expand();
                        UpdateDevice(device);
                        this.treeViewProject.SelectedNode = deviceNode;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same selection rule as DeleteTable, with the project node as the last fallback;
        /// only the first GUID match is removed.
        /// </summary>
        public void DeleteDevice(Device device)
        {
            lock (this.treeViewProject)
            {
                foreach (TreeNode projectNode in this.treeViewProject.Nodes)
                {
                    if (projectNode.Tag.GetType() == typeof(Project))
                    {
                        if (projectNode.Text != device.Project.Name)
                            continue;

                        foreach (TreeNode deviceNode in projectNode.Nodes)
                        {
                            if (deviceNode.Tag.GetType() == typeof(Device))
                            {
                                Device deviceTag = (Device)deviceNode.Tag;
                                if (deviceTag.GUID != device.GUID)
                                    continue;
                                if (deviceNode.NextNode != null)
                                {
                                    this.treeViewProject.SelectedNode = deviceNode.NextNode;
                                }
                                else if (deviceNode.PrevNode != null)
                                {
                                    this.treeViewProject.SelectedNode = deviceNode.PrevNode;
                                }
                                else
                                {
                                    this.treeViewProject.SelectedNode = projectNode;
                                }
                                deviceNode.Remove();
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches by GUID because this is the step that renames the node. The other methods find
        /// projects by node text, so they find a renamed project only after this has run.
        /// </summary>
        public void UpdateProject(Project project)
        {
            // Called off the UI thread, it re-enters itself through Invoke, which blocks the
            // caller until the UI thread has run it.
            if (this.treeViewProject.InvokeRequired)
            {
                RefreshProjectCallback refresh = UpdateProject;
                Invoke(refresh, new object[] { project });
            } 
            else 
            {
                lock (this.treeViewProject)
                {
                    foreach (TreeNode projectNode in this.treeViewProject.Nodes)
                    {
                        if (projectNode.Tag.GetType() == typeof(Project))
                        {
                            Project projectTag = (Project)projectNode.Tag;
                            if (projectTag.GUID == project.GUID)
                            {
                                // Tag is replaced with the passed instance, so later Tag reads see
                                // this object.
                                projectNode.Tag = project;
                                projectNode.Text = project.Name;
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Device icon is 1 only when Available and OPCLicense are both true, otherwise 0.
        /// </summary>
        public void UpdateDevice(Device device)
        {
            if (this.treeViewProject.InvokeRequired)
            {
                RefreshDeviceCallback refresh = UpdateDevice;
                Invoke(refresh, new object[] { device });
            } 
            else 
            {
                lock (this.treeViewProject)
                {
                    foreach (TreeNode projectNode in treeViewProject.Nodes)
                    {
                        if (projectNode.Tag.GetType() == typeof(Project))
                        {
                            if (projectNode.Text != device.Project.Name)
                                continue;

                            foreach (TreeNode deviceNode in projectNode.Nodes)
                            {
                                if (deviceNode.Tag.GetType() == typeof(Device))
                                {
                                    Device deviceTag = (Device)deviceNode.Tag;
                                    if (deviceTag.GUID != device.GUID)
                                        continue;

                                    deviceNode.Text = device.HostName;
                                    // The description becomes the tooltip on every call. The
                                    // status texts below replace it only on the call where the
                                    // icon changes, because each branch is guarded by the current
                                    // ImageIndex.
                                    deviceNode.ToolTipText = device.Description;
                                    if (device.Available && device.OPCLicense)
                                    {
                                        // A new node starts with ImageIndex -1, so the first call
                                        // always enters one of the guarded blocks. Example: a node
                                        // showing 0 whose device turns available and licensed gets
                                        // 1 and an empty tooltip; a repeat call changes only the
                                        // text and the description tooltip.
                                        if (deviceNode.ImageIndex != 1)
                                        {
                                            deviceNode.ImageIndex = 1;
                                            deviceNode.SelectedImageIndex = 1;
                                            deviceNode.ToolTipText = "";
                                        }
                                    }
                                    else
                                    {
                                        if (deviceNode.ImageIndex != 0)
                                        {
                                            deviceNode.ImageIndex = 0;
                                            deviceNode.SelectedImageIndex = 0;
                                            // Available is not checked here, so a missing licence
                                            // wins over a lost connection when the tooltip is
                                            // chosen.
                                            if (device.OPCLicense == false)
                                            {
                                                // Set tooltip text on opclicense missing
                                                deviceNode.ToolTipText = string.Format(R.Localize(Plugin, "TTP_NO_OPCLISENSE"), deviceTag.HostName);                                            
                                            }
                                            else
                                            {
                                                // Set tooltip text on device connection loss
                                                deviceNode.ToolTipText = string.Format(R.Localize(Plugin, "TTP_DEVICE_DISCONNECTED"), deviceTag.HostName);                                            
                                            }
                                        }
                                    }
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Appends one table node under the matching device without sorting; when project or device
        /// is not found it does nothing.
        /// </summary>
        public void AddTable(Device device, DeviceTable table)
        {
            lock (this.treeViewProject)
            {
                foreach (TreeNode projectNode in this.treeViewProject.Nodes)
                {
                    if (projectNode.Tag.GetType() == typeof(Project))
                    {
                        if (projectNode.Text != device.Project.Name)
                            continue;

                        foreach (TreeNode deviceNode in projectNode.Nodes)
                        {
                            if (deviceNode.Tag.GetType() == typeof(Device))
                            {
                                Device deviceTag = (Device)deviceNode.Tag;
                                if (deviceTag.GUID != device.GUID)
                                    continue;

                                TreeNode tableNode = new TreeNode(table.Name);
                                tableNode.Tag = table;
                                deviceNode.Nodes.Add(tableNode);
                                UpdateTableIcon(tableNode);

                                return;
                            }
                        }
                    }
                }
            }
        }
        
        public void UpdateTables(Device device)
        {
            // This check runs on the calling thread before any marshalling; for an unavailable
            // device the table nodes stay as they are.
            if (!device.Available)
            {
                return;
            }
            else if (this.treeViewProject.InvokeRequired)
            {
                UpdateTablesCallback refresh = UpdateTables;
                Invoke(refresh, new object[] { device });
            } 
            else 
            {
                lock (this.treeViewProject)
                {
                    foreach (TreeNode projectNode in treeViewProject.Nodes)
                    {
                        if (projectNode.Tag.GetType() == typeof(Project))
                        {
                            Project projectTag = (Project)projectNode.Tag;
                            if (device.Project.Name != projectTag.Name)
                                continue;

                            foreach (TreeNode deviceNode in projectNode.Nodes)
                            {
                                if (deviceNode.Tag.GetType() == typeof(Device))
                                {
                                    Device deviceTag = (Device)deviceNode.Tag;
                                    if (deviceTag.GUID != device.GUID)
                                        continue;

                                    // Layout is suspended while the children are cleared and
                                    // re-added.
                                    treeViewProject.SuspendLayout();
                                    deviceNode.Nodes.Clear();
                                    // The nodes are rebuilt from the Tables of the Device in the
                                    // node's Tag, not the passed device, so that stored instance
                                    // must already hold the new list.
                                    foreach (DeviceTable table in deviceTag.Tables)
                                    {
                                        TreeNode tableNode = new TreeNode(table.Name);
                                        tableNode.Tag = table;
                                        deviceNode.Nodes.Add(tableNode);
                                        UpdateTableIcon(tableNode);                                    
                                    }
                                    treeViewProject.ResumeLayout();

                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the table node by its current text and swaps in the new table object before
        /// recomputing the icon; the node text is left unchanged.
        /// </summary>
        public void UpdateTable(Device device, DeviceTable table)
        {
            lock (this.treeViewProject)
            {
                foreach (TreeNode projectNode in this.treeViewProject.Nodes)
                {
                    if (projectNode.Tag.GetType() == typeof(Project))
                    {
                        if (projectNode.Text != device.Project.Name)
                            continue;

                        foreach (TreeNode deviceNode in projectNode.Nodes)
                        {
                            if (deviceNode.Tag.GetType() == typeof(Device))
                            {
                                Device deviceTag = (Device)deviceNode.Tag;
                                if (deviceTag.GUID != device.GUID)
                                    continue;

                                foreach (TreeNode tableNode in deviceNode.Nodes)
                                {
                                    if (tableNode.Tag.GetType() == typeof(DeviceTable))
                                    {
                                        if (tableNode.Text != table.Name)
                                            continue;
                                        tableNode.Tag = table;
                                        UpdateTableIcon(tableNode);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public void SelectTable(DeviceTable table)
        {
            lock (this.treeViewProject)
            {
                foreach (TreeNode projectNode in this.treeViewProject.Nodes)
                {
                    if (projectNode.Tag.GetType() == typeof(Project))
                    {
                        if (projectNode.Text != table.Device.Project.Name)
                            continue;

                        foreach (TreeNode deviceNode in projectNode.Nodes)
                        {
                            if (deviceNode.Tag.GetType() == typeof(Device))
                            {
                                Device deviceTag = (Device)deviceNode.Tag;
                                if (deviceTag.GUID != table.Device.GUID)
                                    continue;

                                foreach (TreeNode tableNode in deviceNode.Nodes)
                                {
                                    if (tableNode.Tag.GetType() == typeof(DeviceTable))
                                    {
                                        if (tableNode.Text != table.Name)
                                            continue;
                                        // Setting the selection fires AfterSelect, which updates
                                        // the menu for the table.
                                        this.treeViewProject.SelectedNode = tableNode;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread once per timer tick. It recomputes the icon of every table node
        /// under every project and device, and this repeated call is what makes auto-import icons
        /// alternate.
        /// </summary>
        public void UpdateAutoImportImages()
        {
            lock (this.treeViewProject)
            {
                foreach (TreeNode projectNode in this.treeViewProject.Nodes)
                {
                    if (projectNode.Tag.GetType() == typeof(Project))
                    {
                        foreach (TreeNode deviceNode in projectNode.Nodes)
                        {
                            if (deviceNode.Tag.GetType() == typeof(Device))
                            {
                                foreach (TreeNode tableNode in deviceNode.Nodes)
                                {
                                    if (tableNode.Tag.GetType() == typeof(DeviceTable))
                                    {
                                        UpdateTableIcon(tableNode);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches by the tag's Name. When the project is the only node, it is selected just before
        /// removal, which leaves the tree empty.
        /// </summary>
        public void CloseProject(Project project)
        {                        
            lock (this.treeViewProject)
            {
                foreach (TreeNode node in this.treeViewProject.Nodes)
                {
                    if (node.Tag.GetType() == typeof(Project))
                    {
                        Project p = (Project)node.Tag;
                        if (p.Name == project.Name)
                        {
                            if (node.NextNode != null)
                            {
                                this.treeViewProject.SelectedNode = node.NextNode;
                            }
                            else if (node.PrevNode != null)
                            {
                                this.treeViewProject.SelectedNode = node.PrevNode;
                            }
                            else
                            {
                                this.treeViewProject.SelectedNode = node;
                            }
                            node.Remove();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Load runs after the window handle exists, which SetClipboardViewer needs.
        /// </summary>
        private void ProjectExplorer_Load(object sender, EventArgs e)
		{
            ProjectExplorerCommandFacade.UpdateMenu(null);
            RegisterClipboardViewer();
		}


        #region Clipboard

        /// <summary>
        /// Takes this window out of the viewer chain and links the remaining windows to
        /// _ClipboardViewerNext.
        /// </summary>
        void UnregisterClipboardViewer()
        {
            User32.ChangeClipboardChain(this.Handle, _ClipboardViewerNext);
        }

        /// <summary>
        /// Puts this window at the head of the viewer chain; the returned handle is the previous
        /// head, which becomes the window to forward to.
        /// </summary>
        void RegisterClipboardViewer()
        {
            _ClipboardViewerNext = User32.SetClipboardViewer(this.Handle);
        }

        /// <summary>
        /// Handles the two clipboard chain messages itself and passes all others to DockContent.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch ((Msgs)m.Msg)
            {
                // The ChangeCBChain message is sent to the first window  
                // in the clipboard viewer chain when a window is being  
                // removed from the chain.  
                case Msgs.WM_CHANGECBCHAIN:
                    // When a clipboard viewer window receives the WM_CHANGECBCHAIN message,   
                    // it should call the SendMessage function to pass the message to the   
                    // next window in the chain, unless the next window is the window   
                    // being removed. In this case, the clipboard viewer should save   
                    // the handle specified by the lParam parameter as the next window in the   
                    // chain.  
 
                    // wParam is the Handle to the window being removed from   
                    // the clipboard viewer chain   
                    // lParam is the Handle to the next window in the chain   
                    // following the window being removed.   
                    if (m.WParam == _ClipboardViewerNext)
                    {
                        // If wParam is the next clipboard viewer then it   
                        // is being removed so update pointer to the next   
                        // window in the clipboard chain   
                        _ClipboardViewerNext = m.LParam;
                    }
                    else
                    {
                        // Forwarding keeps every viewer after this one in the chain informed.
                        User32.SendMessage(_ClipboardViewerNext , m.Msg, m.WParam, m.LParam);
                    }
                    break;
                // The WM_DRAWCLIPBOARD message is sent to the first window   
                // in the clipboard viewer chain when the content of the   
                // clipboard changes. This enables a clipboard viewer   
                // window to display the new content of the clipboard.    
                case Msgs.WM_DRAWCLIPBOARD:
                    // Runs on every clipboard change from any application, so the facade can bring
                    // the paste menu in line with the new content.
                    ProjectExplorerCommandFacade.UpdatePasteMenu();
                    // Each window that receives the WM_DRAWCLIPBOARD message   
                    // must call the SendMessage function to pass the message   
                    // on to the next window in the clipboard viewer chain.   
                    User32.SendMessage(_ClipboardViewerNext, m.Msg, m.WParam, m.LParam);
                    break;

                default:
                    base.WndProc(ref m);
                    break;
            }
        }
        /// <summary>
        /// Disposes designer components when present and the table timer, then the docked window
        /// itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                tableTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Leaving the chain here keeps the other clipboard viewers linked after this window goes
        /// away.
        /// </summary>
        private void ProjectExplorer_FormClosing(object sender, FormClosingEventArgs e)
        {
            UnregisterClipboardViewer();
        }

        #endregion

        /// <summary>
        /// Builds the tree to fill the panel and turns on node tooltips, which all status tooltips
        /// depend on. It also wires tree and form events and makes the panel dock only at the
        /// left, without a close button and hidden rather than destroyed on close.
        /// </summary>
        private void InitializeComponent()
        {
            this.treeViewProject = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // treeViewProject
            // 
            this.treeViewProject.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewProject.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeViewProject.Indent = 19;
            this.treeViewProject.Location = new System.Drawing.Point(2, 2);
            this.treeViewProject.Name = "treeViewProject";
            this.treeViewProject.ShowNodeToolTips = true;
            this.treeViewProject.Size = new System.Drawing.Size(1176, 283);
            this.treeViewProject.TabIndex = 1;
            this.treeViewProject.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeViewProject_AfterCollapse);
            this.treeViewProject.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewProject_AfterSelect);
            this.treeViewProject.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeViewProject_KeyDown);
            this.treeViewProject.MouseClick += new System.Windows.Forms.MouseEventHandler(this.treeViewProject_MouseClick);
            this.treeViewProject.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.treeViewProject_MouseDoubleClick);
            // 
            // ProjectExplorer
            // 
            this.AutoHidePortion = 0.5D;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(1180, 287);
            this.CloseButton = false;
            this.CloseButtonVisible = false;
            this.ControlBox = false;
            this.Controls.Add(this.treeViewProject);
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HideOnClose = true;
            this.Name = "ProjectExplorer";
            this.Padding = new System.Windows.Forms.Padding(2);
            this.TabText = "Project Explorer";
            this.Text = "Project Explorer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProjectExplorer_FormClosing);
            this.Load += new System.EventHandler(this.ProjectExplorer_Load);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Collapsing a device node makes it the selected node; other node kinds keep their
        /// selection.
        /// </summary>
        private void treeViewProject_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Tag.GetType() == typeof(Device))
                treeViewProject.SelectedNode = e.Node;
        }

        /// <summary>
        /// Only table nodes react, by asking the facade to open the editor.
        /// </summary>
        private void treeViewProject_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (this.treeViewProject.SelectedNode == null)
                return;

            if (this.treeViewProject.SelectedNode.Tag.GetType() == typeof(DeviceTable))
            {
                ProjectExplorerCommandFacade.OpenEditor();                
            }
        }

        /// <summary>
        /// Icon precedence: obsolete 5, then read-only 6, then unavailable device 2, then
        /// auto-import alternating, then plain 2. Each branch writes only when SelectedImageIndex
        /// differs, which keeps the tooltip in steady state. The auto-import branch is the
        /// exception and writes on every call.
        /// </summary>
        private void UpdateTableIcon(TreeNode tableNode)
        {
            DeviceTable table = (DeviceTable)tableNode.Tag;

            if (table.Obsolete == false)
            {
                if (table.ReadOnly)
                {
                    if (tableNode.SelectedImageIndex != 6)
                    {
                        tableNode.SelectedImageIndex = 6;
                        tableNode.ImageIndex = 6;
                        tableNode.ToolTipText = string.Format(R.Localize(Plugin, "TTP_WRITE_PROTECTED"), table.Name);
                    }
                }
                else
                {
                    // An unavailable device shows the plain table icon even for an auto-import
                    // table, which stops the alternation.
                    if (!table.Device.Available)
                    {
                        if (tableNode.SelectedImageIndex != 2)
                        {
                            tableNode.SelectedImageIndex = 2;
                            tableNode.ImageIndex = 2;
                            tableNode.ToolTipText = "";
                        }
                    }
                    else
                    {
                        // Toggles between 2 and 3 on each call. Example: a node at 2 becomes 3 on
                        // one tick and 2 on the next, so the icon alternates every second; coming
                        // from another index, such as 6 after read-only is cleared, it lands on 2
                        // first.
                        if (table.AutomaticImport)
                        {
                            if (tableNode.SelectedImageIndex == 2)
                            {
                                tableNode.SelectedImageIndex = 3;
                                tableNode.ImageIndex = 3;
                            }
                            else
                            {
                                tableNode.SelectedImageIndex = 2;
                                tableNode.ImageIndex = 2;
                            }
                            tableNode.ToolTipText = string.Format(R.Localize(Plugin, "TTP_AUTOUPLOAD_ACTIVE"), table.Name);
                        }
                        else
                        {
                            if (tableNode.SelectedImageIndex != 2)
                            {
                                tableNode.SelectedImageIndex = 2;
                                tableNode.ImageIndex = 2;
                                tableNode.ToolTipText = "";
                            }
                        }
                    }
                }
            }
            else
            {
                if (tableNode.SelectedImageIndex != 5)
                {
                    tableNode.SelectedImageIndex = 5;
                    tableNode.ImageIndex = 5;
                    tableNode.ToolTipText = string.Format(R.Localize(Plugin, "TTP_TABLE_OBSOLETE"), table.Name);
                }
            }
        }

        /// <summary>
        /// Right-click moves the selection to the node under the cursor, so the shared context menu
        /// and the menu state refer to that node. On empty space GetNodeAt returns null and the
        /// selection is cleared.
        /// </summary>
        private void treeViewProject_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                TreeNode selectedNode = this.treeViewProject.GetNodeAt(e.X, e.Y);
                this.treeViewProject.SelectedNode = selectedNode;
            }
        }


        private void treeViewProject_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Alt && e.Control)
            {
                if (e.KeyCode == Keys.O)
                {
                    if (this.treeViewProject.SelectedNode == null)
                        return;
                    if (this.treeViewProject.SelectedNode.Tag.GetType() == typeof(Device))
                    {
                        Device device = (Device)this.treeViewProject.SelectedNode.Tag;
                        Process.Start("http://" + device.IpAddress);
                    }
                    else if (this.treeViewProject.SelectedNode.Tag.GetType() == typeof(DeviceTable))
                    {
                        DeviceTable table = (DeviceTable)this.treeViewProject.SelectedNode.Tag;
                        Process.Start("http://" + table.Device.IpAddress + "/db?db=" + table.Name);
                    }
                }
            }
        }
    }
}
