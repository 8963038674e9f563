/*
 * Serves as the static command hub of the project explorer plugin. It builds the main-menu and
 * context-menu items and routes their Click events to handlers that create, open, edit, close and
 * delete projects, add, edit and delete devices, and copy, paste, upload, download and auto-import
 * device tables. The view reports each selection to UpdateMenu, which sets the shared
 * currentProject, currentDevice and currentTable fields that the handlers then read, and enables
 * each item to match. Other modules are reached by name through ModuleHandler (UPnP, DeviceCom,
 * Properties, Logger, Host and any module that exposes editor commands), local table data goes
 * through DatabaseFactory, and SaveProject and LoadProject keep each project as XML in its own
 * folder, with one subfolder per device GUID. Open must run first: it creates the view and the
 * context menus, starts the UPnP search and starts a 10-second ping timer; CreateMainMenuItems
 * must run before UpdateMenu or UpdatePasteMenu do anything.
 */
namespace Plugin.ProjectExplorer
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.IO;
    using System.Net.NetworkInformation;
    using System.Runtime.InteropServices;
    using System.Security.AccessControl;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Serialization;
    using Plugin.Common;
    using Plugin.Common.Interfaces;
    using Plugin.Common.Localization;
    using Localization = Plugin.Common.Localization.Localizer;
    using Localize = Plugin.Common.Localization.Extensions;

    /// <summary>
    /// A Windows Forms user control library that contains commands for the window.
    /// </summary>
    internal static class ProjectExplorerCommandFacade
    {
        /// <summary>
        /// The show window command that restores a window.
        /// </summary>
        public const int SW_RESTORE = 9;

        /// <summary>
        /// The plugin description
        /// </summary>
        public static string Plugin = "Project Explorer";

        /// <summary>
        /// The project explorer.
        /// </summary>
        public static ProjectExplorer ProjectExplorer;

        /// <summary>
        /// Value for the menu
        /// </summary>
        private static ToolStripMenuItem mainMenuProjectEdit;

        /// <summary>
        /// The main menu project new
        /// </summary>
        private static ToolStripMenuItem mainMenuProjectNew;

        /// <summary>
        /// The main menu project open
        /// </summary>
        private static ToolStripMenuItem mainMenuProjectOpen;

        /// <summary>
        /// The main menu project delete
        /// </summary>
        private static ToolStripMenuItem mainMenuProjectDelete;

        /// <summary>
        /// The main menu project close
        /// </summary>
        private static ToolStripMenuItem mainMenuProjectClose;

        /// <summary>
        /// The main menu project properties
        /// </summary>
        private static ToolStripMenuItem mainMenuProjectProperties;

        /// <summary>
        /// The main menu project open folder
        /// </summary>
        private static ToolStripMenuItem mainMenuProjectOpenFolder;

        /// <summary>
        /// The main menu device edit
        /// </summary>
        private static ToolStripMenuItem mainMenuDeviceEdit;

        /// <summary>
        /// The main menu device delete
        /// </summary>
        private static ToolStripMenuItem mainMenuDeviceDelete;

        /// <summary>
        /// The main menu device add
        /// </summary>
        private static ToolStripMenuItem mainMenuDeviceAdd;

        /// <summary>
        /// The main menu device table paste
        /// </summary>
        private static ToolStripMenuItem mainMenuDeviceTablePaste;

        /// <summary>
        /// The main menu device properties
        /// </summary>
        private static ToolStripMenuItem mainMenuDeviceProperties;

        /// <summary>
        /// The main menu table edit
        /// </summary>
        private static ToolStripMenuItem mainMenuTableEdit;

        /// <summary>
        /// The main menu table upload
        /// </summary>
        private static ToolStripMenuItem mainMenuTableUpload;

        /// <summary>
        /// The main menu table download
        /// </summary>
        private static ToolStripMenuItem mainMenuTableDownload;

        /// <summary>
        /// The main menu table delete
        /// </summary>
        private static ToolStripMenuItem mainMenuTableDelete;

        /// <summary>
        /// The main menu table copy
        /// </summary>
        private static ToolStripMenuItem mainMenuTableCopy;

        /// <summary>
        /// The main menu table paste
        /// </summary>
        private static ToolStripMenuItem mainMenuTablePaste;

        /// <summary>
        /// The main menu table properties
        /// </summary>
        private static ToolStripMenuItem mainMenuTableProperties;

        /// <summary>
        /// The main menu table automatic import
        /// </summary>
        private static ToolStripMenuItem mainMenuTableAutoImport;

        /// <summary>
        /// The main menu table automatic import active
        /// </summary>
        private static ToolStripMenuItem mainMenuTableAutoImportActive;

        /// <summary>
        /// The main menu table automatic import interval
        /// </summary>
        private static ToolStripMenuItem mainMenuTableAutoImportInterval;

        /// <summary>
        /// The context menu project
        /// </summary>
        private static ContextMenuStrip contextMenuProject;

        /// <summary>
        /// The menu project edit
        /// </summary>
        private static ToolStripMenuItem menuProjectEdit;

        /// <summary>
        /// The menu project device add
        /// </summary>
        private static ToolStripMenuItem menuProjectDeviceAdd;

        /// <summary>
        /// The menu project close
        /// </summary>
        private static ToolStripMenuItem menuProjectClose;

        /// <summary>
        /// The menu project properties
        /// </summary>
        private static ToolStripMenuItem menuProjectProperties;

        /// <summary>
        /// The menu project open folder
        /// </summary>
        private static ToolStripMenuItem menuProjectOpenFolder;

        /// <summary>
        /// The context menu table
        /// </summary>
        private static ContextMenuStrip contextMenuTable;

        /// <summary>
        /// The menu table edit
        /// </summary>
        private static ToolStripMenuItem menuTableEdit;

        /// <summary>
        /// The menu table upload
        /// </summary>
        private static ToolStripMenuItem menuTableUpload;

        /// <summary>
        /// The menu table download
        /// </summary>
        private static ToolStripMenuItem menuTableDownload;

        /// <summary>
        /// The menu table delete
        /// </summary>
        private static ToolStripMenuItem menuTableDelete;

        /// <summary>
        /// The menu table copy
        /// </summary>
        private static ToolStripMenuItem menuTableCopy;

        /// <summary>
        /// The menu table paste
        /// </summary>
        private static ToolStripMenuItem menuTablePaste;

        /// <summary>
        /// The menu table properties
        /// </summary>
        private static ToolStripMenuItem menuTableProperties;

        /// <summary>
        /// The menu table automatic import
        /// </summary>
        private static ToolStripMenuItem menuTableAutoImport;

        /// <summary>
        /// The menu table automatic import active
        /// </summary>
        private static ToolStripMenuItem menuTableAutoImportActive;

        /// <summary>
        /// The menu table automatic import interval
        /// </summary>
        private static ToolStripMenuItem menuTableAutoImportInterval;

        /// <summary>
        /// The context menu device
        /// </summary>
        private static ContextMenuStrip contextMenuDevice;

        /// <summary>
        /// The menu device edit
        /// </summary>
        private static ToolStripMenuItem menuDeviceEdit;

        /// <summary>
        /// The menu device delete
        /// </summary>
        private static ToolStripMenuItem menuDeviceDelete;

        /// <summary>
        /// The menu device add
        /// </summary>
        private static ToolStripMenuItem menuDeviceAdd;

        /// <summary>
        /// The menu device table paste
        /// </summary>
        private static ToolStripMenuItem menuDeviceTablePaste;

        /// <summary>
        /// The menu device properties
        /// </summary>
        private static ToolStripMenuItem menuDeviceProperties;

        /// <summary>
        /// The current projects
        /// </summary>
        private static List<Project> currentProjects = new List<Project>();

        /// <summary>
        /// The current project.
        /// </summary>
        private static Project currentProject = null;

        /// <summary>
        /// The current device
        /// </summary>
        private static Device currentDevice = null;

        /// <summary>
        /// The current table
        /// </summary>
        private static DeviceTable currentTable = null;

        /// <summary>
        /// The form loaded
        /// </summary>
        private static bool formLoaded = false;

        /// <summary>
        /// The menu created
        /// </summary>
        private static bool menuCreated = false;

        /// <summary>
        /// The project path
        /// </summary>
        private static string projectPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Ixtera\\QuadeNor\\Projects\\";

        /// <summary>
        /// The device timer
        /// </summary>
        private static System.Timers.Timer deviceTimer;

        /// <summary>
        /// The synchronize point for onDevicePing.
        /// </summary>
        private static int syncPoint = 0;

        /// <summary>
        /// The UPNP thread
        /// </summary>
        private static Thread upnpThread;

        /// <summary>
        /// Sets the show state of a window asynchronously.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool ShowWindowAsync(HandleRef hWnd, int nCmdShow);

        /// <summary>
        /// Sets the foreground window.
        /// </summary>
        /// <param name="WindowHandle">The window handle.</param>
        /// <returns>The method return value.</returns>
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr WindowHandle);

        /// <summary>
        /// Gets or sets the module handler.
        /// </summary>
        /// <value>
        /// The module handler.
        /// </value>
        public static IModuleHandler ModuleHandler { get; set; }

        /// <summary>
        /// Initializes static members of the ProjectExplorerCommandFacade class.
        /// </summary>
        static ProjectExplorerCommandFacade()
        {
            // Runs once, before any member of the class is first used, so the localizer is loaded
            // with this plugin's resource table before any menu text is built. The name passed
            // here is the same Plugin string that every Localize call below is made on, so the two
            // must stay equal for the MNU_, MSG_ and CAP_ keys to resolve.
            global::Plugin.Common.Localization.Localizer.Instance.Initialize(global::Plugin.ProjectExplorer.ProjectExplorerCommandFacade.Plugin, global::Plugin.ProjectExplorer.Properties.Resources.Localization);
        }

        #region Members of Interface IModule

        /// <summary>
        /// Inform the module about its plugin name
        /// </summary>
        /// <returns>The plugin name</returns>
        internal static string GetPluginName()
        {
            // Returns the same string that keys the localizer in the static constructor.
            return Plugin;
        }

        /// <summary>
        /// Close form.
        /// </summary>
        /// <returns>
        /// If the project is closed, it returns true. Otherwise false.
        /// </returns>
        internal static bool Close()
        {
            // Order matters here: editors must first release every table of the current project. A
            // refusal aborts the whole close, so the UPnP thread and the device timer are left
            // running and the plugin stays open.
            if (!CloseEditor())
            {
                return false;
            }

            // CloseProject can still be cancelled from its not-downloaded prompt. In that case
            // Close returns false before anything background is stopped.
            if (!CloseProject())
            {
                return false;
            }

            // upnpThread is only created when Open found a UPnP module, so it can be null here.
            if (upnpThread != null)
            {
                upnpThread.Abort();
            }

            upnpThread = null;

            // deviceTimer is null until Open has run once. Disposing it stops the periodic
            // CheckDeviceOnline calls.
            if (deviceTimer != null)
            {
                deviceTimer.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Opens the user ProjectExplorer.
        /// </summary>
        /// <returns>
        /// ProjectExplorer class instance
        /// </returns>
        internal static WeifenLuo.WinFormsUI.Docking.IDockContent Open()
        {
            // Open runs its body once per session. Later calls return the view already shown, so
            // the context menus, the UPnP search, the subscriptions and the timer are not created
            // a second time.
            if (ProjectExplorerCommandFacade.formLoaded)
            {
                return ProjectExplorerCommandFacade.ProjectExplorer;
            }

            // The view is created on the first call only. Its caption and its tab text both come
            // from the localized CAP_PROJECT_EXPLORER.
            if (ProjectExplorerCommandFacade.ProjectExplorer == null)
            {
                ProjectExplorerCommandFacade.ProjectExplorer = new ProjectExplorer();
                ProjectExplorerCommandFacade.ProjectExplorer.Text = ProjectExplorerCommandFacade.Plugin.Localize("CAP_PROJECT_EXPLORER");
                ProjectExplorerCommandFacade.ProjectExplorer.TabText = ProjectExplorerCommandFacade.ProjectExplorer.Text;
            }

            // Recomputes the same projects root as the field initializer: a fixed subfolder of the
            // common application data folder, ending in a backslash so that a project name can be
            // appended directly (root + "Line1" gives the project folder). SaveProject,
            // LoadProject and the handlers all build their paths from this value.
            projectPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Ixtera\\QuadeNor\\Projects\\";
            // On first run the root folder is created, and PermissionController.Allow grants
            // FullControl on it, just as is done for each project and device folder created later.
            if (!Directory.Exists(projectPath))
            {
                Directory.CreateDirectory(projectPath);
                PermissionController controller = new PermissionController(projectPath);
                controller.Allow(FileSystemRights.FullControl);
            }

            // The three context menus are built before the view is shown. UpdateMenu, which the
            // first selection triggers, hands them to the view with SetContextMenu.
            ProjectExplorerCommandFacade.CreateContextMenuProject();
            ProjectExplorerCommandFacade.CreateContextMenuDevice();
            ProjectExplorerCommandFacade.CreateContextMenuTable();
            ProjectExplorerCommandFacade.ProjectExplorer.Activate();
            // ModuleHandler must be set before Open is called, because the dock panel comes from
            // its Host. The view docks on the left.
            var panel = ProjectExplorerCommandFacade.ModuleHandler.Host.GetDockPanel();
            ProjectExplorerCommandFacade.ProjectExplorer.Show(panel, WeifenLuo.WinFormsUI.Docking.DockState.DockLeft);

            // Start search for devices
            IModule upnpModule = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance("UPnP");
            // Without a UPnP module there is no discovery and no subscription. Device state then
            // changes only through the ping timer and the menu handlers.
            if (upnpModule != null)
            {
                // UPnP.StartSearch runs on its own thread, so Open goes on without waiting for
                // that command to return. The list carries the two device type names the search is
                // given.
                upnpThread = new Thread(() =>
                {
                    var deviceNames = new System.Collections.Generic.List<string>();
                    deviceNames.Add("PR5900");
                    deviceNames.Add("PR5500");
                    upnpModule.Commands.Execute<System.Collections.Generic.List<string>, Boolean>("UPnP.StartSearch", deviceNames);
                });
                upnpThread.Start();

                // Both subscriptions are registered on the calling thread. OnUPnPDeviceRemoved and
                // OnUPnPDeviceAdded only act on devices of currentProject, and CloseProject
                // unregisters both.
                upnpModule.Commands.Execute<UPnPDeviceRemovedEventHandler, Boolean>("UPnP.AddSubscriptionRemoved", ProjectExplorerCommandFacade.OnUPnPDeviceRemoved);
                upnpModule.Commands.Execute<UPnPDeviceAddedEventHandler, Boolean>("UPnP.AddSubscriptionAdded", ProjectExplorerCommandFacade.OnUPnPDeviceAdded);
            }

            // Set before the timer is created, so a later call to Open returns early.
            ProjectExplorerCommandFacade.formLoaded = true;

            // Check Device Online
            ProjectExplorerCommandFacade.deviceTimer = new System.Timers.Timer();
            // The interval is 10000 ms, so CheckDeviceOnline runs every 10 seconds. With no
            // SynchronizingObject set, System.Timers.Timer raises Elapsed on a thread-pool thread,
            // not on the UI thread.
            ProjectExplorerCommandFacade.deviceTimer.Interval = 10000;
            ProjectExplorerCommandFacade.deviceTimer.Enabled = true;
            ProjectExplorerCommandFacade.deviceTimer.Elapsed += delegate (object o, System.Timers.ElapsedEventArgs args)
            {
                CheckDeviceOnline();
            };
            ProjectExplorerCommandFacade.deviceTimer.Start();

            return ProjectExplorerCommandFacade.ProjectExplorer;
        }

        #endregion

        //------------------------
        //      method
        //------------------------

        #region Methods

        /// <summary>
        /// Checks the device ping.
        /// </summary>
        private static void CheckDeviceOnline()
        {
            // Interlocked.CompareExchange changes syncPoint from 0 to 1 and returns the old value,
            // so only a caller that saw 0 runs a pass. If one pass is still pinging when the next
            // tick fires, that tick returns at once instead of running a second pass alongside it.
            if (Interlocked.CompareExchange(ref ProjectExplorerCommandFacade.syncPoint, 1, 0) == 0)
            {
                // The loop works on array copies of the project list and of each device list
                // rather than on the live lists, which UI handlers add to and remove from.
                Project[] projects = currentProjects.ToArray();
                foreach (Project project in projects)
                {
                    Device[] devices = project.Devices.ToArray();
                    foreach (Device device in devices)
                    {
                        try
                        {
                            // Check network
                            Ping pingSender = new Ping();
                            // Each device gets one ping with a 1000 ms timeout, so a pass over N
                            // unreachable devices takes roughly N seconds. For example, 12 offline
                            // devices need about 12 s, which is longer than the 10 s interval;
                            // syncPoint then makes the next tick skip its pass.
                            PingReply reply = pingSender.Send(device.IpAddress, 1000);
                            pingSender.Dispose();
                            // UI work happens only when the state changes: a failed reply turns a
                            // device that was available into an unavailable one and refreshes its
                            // node.
                            if (reply.Status != IPStatus.Success)
                            {
                                if (device.Available)
                                {
                                    device.Available = false;
                                    ProjectExplorerCommandFacade.ProjectExplorer.UpdateDevice(device);
                                }
                            }
                            else
                            {
                                // A device that comes back online is queried again.
                                // GetTablesStructure reads its tables through DeviceCom and
                                // updates the local schema, then the table nodes, the device node
                                // and the properties panel are refreshed.
                                if (!device.Available)
                                {
                                    device.Available = true;
                                    GetTablesStructure(device);
                                    ProjectExplorerCommandFacade.ProjectExplorer.UpdateTables(device);
                                    ProjectExplorerCommandFacade.ProjectExplorer.UpdateDevice(device);
                                    ShowDeviceProperties(device);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Any exception, for example one thrown by Ping.Send, counts as
                            // offline. Unlike a failed reply, it also refreshes the properties
                            // panel.
                            if (device.Available)
                            {
                                device.Available = false;
                                ProjectExplorerCommandFacade.ProjectExplorer.UpdateDevice(device);
                                ShowDeviceProperties(device);
                            }
                        }
                    }
                }

                // Releases the guard so the next timer tick can run a pass.
                ProjectExplorerCommandFacade.syncPoint = 0;
            }
        }

        #endregion

        //------------------------
        //   menu functions
        //------------------------

        #region Project explorer menu functions

        /// <summary>
        /// Creates main menu items.
        /// </summary>
        /// <param name="mainMenuStrip">
        /// The main menu strip.
        /// </param>
        /// <returns>
        /// True if the menu creation is successful
        /// </returns>
        internal static bool CreateMainMenuItems(MenuStrip mainMenuStrip)
        {
            // The host's MenuStrip must already hold items named MenuProject, MenuDevice and
            // MenuTable, and MenuProject must hold MenuProjectExit. Find with searchAllChildren
            // true locates them, and controls[0] is cast without a check, so a missing name throws
            // IndexOutOfRangeException.
            ToolStripItem[] controls;
            ToolStripMenuItem menu;
            ToolStripMenuItem mainMenu;

            // New, Open and Delete start enabled because they need no selection. Every item tied
            // to a current project, device or table starts disabled, and UpdateMenu enables it
            // later; the auto-import sub-items are the exception, but they sit under a parent that
            // starts disabled.
            mainMenuProjectNew = new ToolStripMenuItem();
            mainMenuProjectNew.Name = "MenuProjectNew";
            mainMenuProjectNew.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_NEW");
            mainMenuProjectNew.Click += ProjectExplorerCommandFacade.MenuProjectNew;
            mainMenuProjectNew.Enabled = true;

            mainMenuProjectOpen = new ToolStripMenuItem();
            mainMenuProjectOpen.Name = "MenuProjectOpen";
            mainMenuProjectOpen.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_OPEN");
            mainMenuProjectOpen.Click += ProjectExplorerCommandFacade.MenuProjectOpen;
            mainMenuProjectOpen.Enabled = true;

            mainMenuProjectDelete = new ToolStripMenuItem();
            mainMenuProjectDelete.Name = "MenuProjectDelete";
            mainMenuProjectDelete.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_DELETE");
            mainMenuProjectDelete.Click += ProjectExplorerCommandFacade.MenuProjectDelete;
            mainMenuProjectDelete.Enabled = true;

            mainMenuProjectEdit = new ToolStripMenuItem();
            mainMenuProjectEdit.Name = "MenuProjectEdit";
            mainMenuProjectEdit.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_EDIT");
            mainMenuProjectEdit.Click += ProjectExplorerCommandFacade.MenuProjectEdit;
            mainMenuProjectEdit.Enabled = false;

            mainMenuProjectClose = new ToolStripMenuItem();
            mainMenuProjectClose.Name = "MenuProjectClose1";
            mainMenuProjectClose.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_CLOSE");
            mainMenuProjectClose.Click += ProjectExplorerCommandFacade.MenuProjectClose;
            mainMenuProjectClose.Enabled = false;

            mainMenuProjectProperties = new ToolStripMenuItem();
            mainMenuProjectProperties.Name = "MainMenuProjectProperties";
            mainMenuProjectProperties.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_PROPERTIES");
            mainMenuProjectProperties.Click += ProjectExplorerCommandFacade.MenuProjectProperties;
            mainMenuProjectProperties.Enabled = false;

            mainMenuProjectOpenFolder = new ToolStripMenuItem();
            mainMenuProjectOpenFolder.Name = "MainMenuProjectOpenFolder";
            mainMenuProjectOpenFolder.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_OPEN_FOLDER");
            mainMenuProjectOpenFolder.Click += ProjectExplorerCommandFacade.MenuProjectOpenFolder;
            mainMenuProjectOpenFolder.Enabled = false;

            // SUBMENUS
            controls = mainMenuStrip.Items.Find("MenuProject", true);
            mainMenu = (ToolStripMenuItem)controls[0];

            // Each new item is inserted at index 0, so the final order is the reverse of the
            // insert calls: Open, New, Delete, Edit, Close, separator, Properties, separator, Open
            // folder, and then the items the menu already held, the exit item among them.
            controls = mainMenu.DropDownItems.Find("MenuProjectExit", true);
            menu = (ToolStripMenuItem)controls[0];
            mainMenu.DropDownItems.Insert(0, mainMenuProjectOpenFolder);
            mainMenu.DropDownItems.Insert(0, new ToolStripSeparator());
            mainMenu.DropDownItems.Insert(0, mainMenuProjectProperties);
            mainMenu.DropDownItems.Insert(0, new ToolStripSeparator());
            mainMenu.DropDownItems.Insert(0, mainMenuProjectClose);
            mainMenu.DropDownItems.Insert(0, mainMenuProjectEdit);
            mainMenu.DropDownItems.Insert(0, mainMenuProjectDelete);
            mainMenu.DropDownItems.Insert(0, mainMenuProjectNew);
            mainMenu.DropDownItems.Insert(0, mainMenuProjectOpen);

            // The device items are created disabled. UpdateMenu enables them once a device or a
            // table is selected.
            mainMenuDeviceEdit = new ToolStripMenuItem();
            mainMenuDeviceEdit.Name = "MainMenuDeviceEdit";
            mainMenuDeviceEdit.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_EDIT");
            mainMenuDeviceEdit.Click += ProjectExplorerCommandFacade.MenuDeviceEdit;
            mainMenuDeviceEdit.Enabled = false;

            mainMenuDeviceDelete = new ToolStripMenuItem();
            mainMenuDeviceDelete.Name = "MainMenuDeviceDelete";
            mainMenuDeviceDelete.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_DELETE");
            mainMenuDeviceDelete.Click += ProjectExplorerCommandFacade.MenuDeviceDelete;
            mainMenuDeviceDelete.Enabled = false;

            mainMenuDeviceAdd = new ToolStripMenuItem();
            mainMenuDeviceAdd.Name = "MainMenuDeviceNew";
            mainMenuDeviceAdd.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_ADD");
            mainMenuDeviceAdd.Click += ProjectExplorerCommandFacade.MenuDeviceAdd;
            mainMenuDeviceAdd.Enabled = false;

            mainMenuDeviceTablePaste = new ToolStripMenuItem();
            mainMenuDeviceTablePaste.Name = "MainMenuDeviceTablePaste";
            mainMenuDeviceTablePaste.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_TABLE_PASTE");
            mainMenuDeviceTablePaste.Click += ProjectExplorerCommandFacade.MenuDeviceTablePaste;
            mainMenuDeviceTablePaste.Enabled = false;

            mainMenuDeviceProperties = new ToolStripMenuItem();
            mainMenuDeviceProperties.Name = "MainMenuDeviceProperties";
            mainMenuDeviceProperties.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_PROPERTIES");
            mainMenuDeviceProperties.Click += ProjectExplorerCommandFacade.MenuDeviceProperties;
            mainMenuDeviceProperties.Enabled = false;

            // SUBMENUS
            controls = mainMenuStrip.Items.Find("MenuDevice", true);
            mainMenu = (ToolStripMenuItem)controls[0];
            // Inserting at index 0 again reverses the order, giving Edit, Add, Delete, separator,
            // Table paste, separator, Properties, and then the existing items.
            mainMenu.DropDownItems.Insert(0, mainMenuDeviceProperties);
            mainMenu.DropDownItems.Insert(0, new ToolStripSeparator());
            mainMenu.DropDownItems.Insert(0, mainMenuDeviceTablePaste);
            mainMenu.DropDownItems.Insert(0, new ToolStripSeparator());
            mainMenu.DropDownItems.Insert(0, mainMenuDeviceDelete);
            mainMenu.DropDownItems.Insert(0, mainMenuDeviceAdd);
            mainMenu.DropDownItems.Insert(0, mainMenuDeviceEdit);

            // The table items start disabled. UpdateMenu decides each one from the table's
            // Obsolete, ReadOnly and AutomaticImport flags, its Index fields, and whether its
            // device is available.
            mainMenuTableEdit = new ToolStripMenuItem();
            mainMenuTableEdit.Name = "MainMenuTableEdit";
            mainMenuTableEdit.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_EDIT");
            mainMenuTableEdit.Click += ProjectExplorerCommandFacade.MenuTableEdit;
            mainMenuTableEdit.Enabled = false;

            mainMenuTableUpload = new ToolStripMenuItem();
            mainMenuTableUpload.Name = "MainMenuTableUpload";
            mainMenuTableUpload.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_TABLE_UPLOAD");
            mainMenuTableUpload.Click += ProjectExplorerCommandFacade.MenuTableUpload;
            mainMenuTableUpload.Enabled = false;

            mainMenuTableDownload = new ToolStripMenuItem();
            mainMenuTableDownload.Name = "MainMenuTableDownload";
            mainMenuTableDownload.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_TABLE_DOWNLOAD");
            mainMenuTableDownload.Click += ProjectExplorerCommandFacade.MenuTableDownload;
            mainMenuTableDownload.Enabled = false;

            mainMenuTableDelete = new ToolStripMenuItem();
            mainMenuTableDelete.Name = "MainMenuTableDelete";
            mainMenuTableDelete.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_DELETE");
            mainMenuTableDelete.Click += ProjectExplorerCommandFacade.MenuTableDelete;
            mainMenuTableDelete.Enabled = false;

            mainMenuTableCopy = new ToolStripMenuItem();
            mainMenuTableCopy.Name = "MainMenuTableCopy";
            mainMenuTableCopy.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_COPY");
            mainMenuTableCopy.Click += ProjectExplorerCommandFacade.MenuTableCopy;
            mainMenuTableCopy.Enabled = false;

            mainMenuTablePaste = new ToolStripMenuItem();
            mainMenuTablePaste.Name = "MainMenuTablePaste";
            mainMenuTablePaste.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_PASTE");
            mainMenuTablePaste.Click += ProjectExplorerCommandFacade.MenuTablePaste;
            mainMenuTablePaste.Enabled = false;

            mainMenuTableProperties = new ToolStripMenuItem();
            mainMenuTableProperties.Name = "MainMenuTableProperties";
            mainMenuTableProperties.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_PROPERTIES");
            mainMenuTableProperties.Click += ProjectExplorerCommandFacade.MenuTableProperties;
            mainMenuTableProperties.Enabled = false;

            // CheckOnClick makes the item flip its own Checked state. MenuTableAutoImportActivate
            // toggles the table's AutomaticImport separately, and UpdateMenu later sets Checked
            // from the table again.
            mainMenuTableAutoImportActive = new ToolStripMenuItem();
            mainMenuTableAutoImportActive.Name = "MainMenuTableAutoImportActive";
            mainMenuTableAutoImportActive.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_TABLE_AUTOMATICUPLOAD_ACTIVE");
            mainMenuTableAutoImportActive.Click += ProjectExplorerCommandFacade.MenuTableAutoImportActivate;
            mainMenuTableAutoImportActive.CheckOnClick = true;

            mainMenuTableAutoImportInterval = new ToolStripMenuItem();
            mainMenuTableAutoImportInterval.Name = "MainMenuTableAutoImportInterval";
            mainMenuTableAutoImportInterval.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_TABLE_AUTOMATICUPLOAD_INTERVAL");
            mainMenuTableAutoImportInterval.Click += ProjectExplorerCommandFacade.MenuTableAutoImportInterval;

            // The auto-import parent has no Click handler; it only groups Active and Interval, and
            // while it is disabled neither sub-item can be reached.
            mainMenuTableAutoImport = new ToolStripMenuItem();
            mainMenuTableAutoImport.Name = "MainMenuTableAutoImport";
            mainMenuTableAutoImport.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_TABLE_AUTOMATICUPLOAD");
            mainMenuTableAutoImport.Enabled = false;
            mainMenuTableAutoImport.DropDownItems.AddRange(new ToolStripItem[] {
                mainMenuTableAutoImportActive,
                mainMenuTableAutoImportInterval});

            // SUBMENUS
            controls = mainMenuStrip.Items.Find("MenuTable", true);
            mainMenu = (ToolStripMenuItem)controls[0];
            // Resulting order: Edit, separator, Delete, Copy, Paste, separator, Upload, Download,
            // separator, Automatic import, separator, Properties, and then the existing items.
            mainMenu.DropDownItems.Insert(0, mainMenuTableProperties);
            mainMenu.DropDownItems.Insert(0, new ToolStripSeparator());
            mainMenu.DropDownItems.Insert(0, mainMenuTableAutoImport);
            mainMenu.DropDownItems.Insert(0, new ToolStripSeparator());
            mainMenu.DropDownItems.Insert(0, mainMenuTableDownload);
            mainMenu.DropDownItems.Insert(0, mainMenuTableUpload);
            mainMenu.DropDownItems.Insert(0, new ToolStripSeparator());
            mainMenu.DropDownItems.Insert(0, mainMenuTablePaste);
            mainMenu.DropDownItems.Insert(0, mainMenuTableCopy);
            mainMenu.DropDownItems.Insert(0, mainMenuTableDelete);
            mainMenu.DropDownItems.Insert(0, new ToolStripSeparator());
            mainMenu.DropDownItems.Insert(0, mainMenuTableEdit);

            // UpdateMenu and UpdatePasteMenu return at once until this flag is set, because they
            // use the main-menu fields created above.
            ProjectExplorerCommandFacade.menuCreated = true;

            return true;
        }

        /// <summary>
        /// Creates the context menu project.
        /// </summary>
        private static void CreateContextMenuProject()
        {
            // Called from Open and again each time a project is created or opened. Every call
            // builds new items and a new ContextMenuStrip and overwrites the fields. Close and
            // Edit start disabled; UpdateMenu enables them when a project is selected.
            ProjectExplorerCommandFacade.menuProjectClose = new ToolStripMenuItem();
            ProjectExplorerCommandFacade.menuProjectClose.Name = "MenuProjectClose";
            ProjectExplorerCommandFacade.menuProjectClose.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_PROJECT_CLOSE");
            ProjectExplorerCommandFacade.menuProjectClose.Click += ProjectExplorerCommandFacade.MenuProjectClose;
            ProjectExplorerCommandFacade.menuProjectClose.Enabled = false;

            ProjectExplorerCommandFacade.menuProjectEdit = new ToolStripMenuItem();
            ProjectExplorerCommandFacade.menuProjectEdit.Name = "MenuProjectClose";
            ProjectExplorerCommandFacade.menuProjectEdit.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_PROJECT_EDIT");
            ProjectExplorerCommandFacade.menuProjectEdit.Click += ProjectExplorerCommandFacade.MenuProjectEdit;
            ProjectExplorerCommandFacade.menuProjectEdit.Enabled = false;

            // Shares the MenuDeviceAdd handler, which adds the new device to currentProject. A
            // project must therefore be selected first.
            ProjectExplorerCommandFacade.menuProjectDeviceAdd = new ToolStripMenuItem();
            ProjectExplorerCommandFacade.menuProjectDeviceAdd.Name = "MenuDeviceAdd";
            ProjectExplorerCommandFacade.menuProjectDeviceAdd.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_DEVICE_ADD");
            ProjectExplorerCommandFacade.menuProjectDeviceAdd.Click += ProjectExplorerCommandFacade.MenuDeviceAdd;

            ProjectExplorerCommandFacade.menuProjectProperties = new ToolStripMenuItem();
            ProjectExplorerCommandFacade.menuProjectProperties.Name = "MenuProjectProperties";
            ProjectExplorerCommandFacade.menuProjectProperties.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_PROPERTIES");
            ProjectExplorerCommandFacade.menuProjectProperties.Click += ProjectExplorerCommandFacade.MenuProjectProperties;

            ProjectExplorerCommandFacade.menuProjectOpenFolder = new ToolStripMenuItem();
            ProjectExplorerCommandFacade.menuProjectOpenFolder.Name = "MenuProjectOpenFolder";
            ProjectExplorerCommandFacade.menuProjectOpenFolder.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_OPEN_FOLDER");
            ProjectExplorerCommandFacade.menuProjectOpenFolder.Click += ProjectExplorerCommandFacade.MenuProjectOpenFolder;

            // Shown order: Edit, Close, separator, Add device, separator, Properties, separator,
            // Open folder.
            ProjectExplorerCommandFacade.contextMenuProject = new ContextMenuStrip();
            ProjectExplorerCommandFacade.contextMenuProject.Items.AddRange(new ToolStripItem[] {
                ProjectExplorerCommandFacade.menuProjectEdit,
                ProjectExplorerCommandFacade.menuProjectClose,
                new ToolStripSeparator(),
                ProjectExplorerCommandFacade.menuProjectDeviceAdd,
                new ToolStripSeparator(),
                ProjectExplorerCommandFacade.menuProjectProperties,
                new ToolStripSeparator(),
                ProjectExplorerCommandFacade.menuProjectOpenFolder});
        }

        /// <summary>
        /// Creates the context menu device.
        /// </summary>
        private static void CreateContextMenuDevice()
        {
            // Built once, from Open. Only Table paste starts disabled; UpdatePasteMenu enables it
            // when the clipboard holds a table that may be pasted.
            ProjectExplorerCommandFacade.menuDeviceEdit = new ToolStripMenuItem();
            ProjectExplorerCommandFacade.menuDeviceEdit.Name = "MenuDeviceEdit";
            ProjectExplorerCommandFacade.menuDeviceEdit.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_DEVICE_EDIT");
            ProjectExplorerCommandFacade.menuDeviceEdit.Click += ProjectExplorerCommandFacade.MenuDeviceEdit;

            ProjectExplorerCommandFacade.menuDeviceDelete = new ToolStripMenuItem();
            ProjectExplorerCommandFacade.menuDeviceDelete.Name = "MenuDeviceDelete";
            ProjectExplorerCommandFacade.menuDeviceDelete.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_DEVICE_DELETE");
            ProjectExplorerCommandFacade.menuDeviceDelete.Click += ProjectExplorerCommandFacade.MenuDeviceDelete;

            ProjectExplorerCommandFacade.menuDeviceAdd = new ToolStripMenuItem();
            ProjectExplorerCommandFacade.menuDeviceAdd.Name = "MenuDeviceAdd";
            ProjectExplorerCommandFacade.menuDeviceAdd.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_DEVICE_ADD");
            ProjectExplorerCommandFacade.menuDeviceAdd.Click += ProjectExplorerCommandFacade.MenuDeviceAdd;

            ProjectExplorerCommandFacade.menuDeviceTablePaste = new ToolStripMenuItem();
            ProjectExplorerCommandFacade.menuDeviceTablePaste.Name = "MenuTablePaste";
            ProjectExplorerCommandFacade.menuDeviceTablePaste.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_TABLE_PASTE");
            ProjectExplorerCommandFacade.menuDeviceTablePaste.Enabled = false;
            ProjectExplorerCommandFacade.menuDeviceTablePaste.Click += ProjectExplorerCommandFacade.MenuDeviceTablePaste;

            ProjectExplorerCommandFacade.menuDeviceProperties = new ToolStripMenuItem();
            ProjectExplorerCommandFacade.menuDeviceProperties.Name = "MenuDeviceProperties";
            ProjectExplorerCommandFacade.menuDeviceProperties.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_PROPERTIES");
            ProjectExplorerCommandFacade.menuDeviceProperties.Click += ProjectExplorerCommandFacade.MenuDeviceProperties;

            ProjectExplorerCommandFacade.contextMenuDevice = new ContextMenuStrip();
            // Shown order: Edit, Add, Delete, separator, Table paste, separator, Properties.
            ProjectExplorerCommandFacade.contextMenuDevice.Items.AddRange(new ToolStripItem[] {
                ProjectExplorerCommandFacade.menuDeviceEdit,
                ProjectExplorerCommandFacade.menuDeviceAdd,
                ProjectExplorerCommandFacade.menuDeviceDelete,
                new ToolStripSeparator(),
                ProjectExplorerCommandFacade.menuDeviceTablePaste,
                new ToolStripSeparator(),
                ProjectExplorerCommandFacade.menuDeviceProperties});
        }

        /// <summary>
        /// Creates the context menu table.
        /// </summary>
        private static void CreateContextMenuTable()
        {
            // Built once, from Open. UpdateMenu later enables or disables these items for each
            // selected table.
            ProjectExplorerCommandFacade.menuTableEdit = new ToolStripMenuItem();
            ProjectExplorerCommandFacade.menuTableEdit.Name = "MenuTableEdit";
            ProjectExplorerCommandFacade.menuTableEdit.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_TABLE_EDIT");
            ProjectExplorerCommandFacade.menuTableEdit.Click += ProjectExplorerCommandFacade.MenuTableEdit;

            ProjectExplorerCommandFacade.menuTableUpload = new ToolStripMenuItem();
            ProjectExplorerCommandFacade.menuTableUpload.Name = "MenuTableImport";
            ProjectExplorerCommandFacade.menuTableUpload.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_TABLE_UPLOAD");
            ProjectExplorerCommandFacade.menuTableUpload.Click += ProjectExplorerCommandFacade.MenuTableUpload;

            ProjectExplorerCommandFacade.menuTableDownload = new ToolStripMenuItem();
            ProjectExplorerCommandFacade.menuTableDownload.Name = "MenuTableExport";
            ProjectExplorerCommandFacade.menuTableDownload.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_TABLE_DOWNLOAD");
            ProjectExplorerCommandFacade.menuTableDownload.Click += ProjectExplorerCommandFacade.MenuTableDownload;

            ProjectExplorerCommandFacade.menuTableAutoImportActive = new ToolStripMenuItem();
            ProjectExplorerCommandFacade.menuTableAutoImportActive.Name = "MenuTableAutoImportActive";
            ProjectExplorerCommandFacade.menuTableAutoImportActive.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_TABLE_AUTOMATICUPLOAD_ACTIVE");
            ProjectExplorerCommandFacade.menuTableAutoImportActive.Click += ProjectExplorerCommandFacade.MenuTableAutoImportActivate;
            ProjectExplorerCommandFacade.menuTableAutoImportActive.CheckOnClick = true;

            ProjectExplorerCommandFacade.menuTableAutoImportInterval = new ToolStripMenuItem();
            ProjectExplorerCommandFacade.menuTableAutoImportInterval.Name = "MenuTableAutoImportInterval";
            ProjectExplorerCommandFacade.menuTableAutoImportInterval.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_TABLE_AUTOMATICUPLOAD_INTERVAL");
            ProjectExplorerCommandFacade.menuTableAutoImportInterval.Click += ProjectExplorerCommandFacade.MenuTableAutoImportInterval;

            // As in the main menu, this parent only groups Active and Interval and has no Click
            // handler of its own.
            ProjectExplorerCommandFacade.menuTableAutoImport = new ToolStripMenuItem();
            ProjectExplorerCommandFacade.menuTableAutoImport.Name = "MenuTableAutoImport";
            ProjectExplorerCommandFacade.menuTableAutoImport.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_TABLE_AUTOMATICUPLOAD");
            ProjectExplorerCommandFacade.menuTableAutoImport.DropDownItems.AddRange(new ToolStripItem[] {
                ProjectExplorerCommandFacade.menuTableAutoImportActive,
                ProjectExplorerCommandFacade.menuTableAutoImportInterval});

            ProjectExplorerCommandFacade.menuTableDelete = new ToolStripMenuItem();
            ProjectExplorerCommandFacade.menuTableDelete.Name = "MenuTableDelete";
            ProjectExplorerCommandFacade.menuTableDelete.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_TABLE_DELETE");
            ProjectExplorerCommandFacade.menuTableDelete.Click += ProjectExplorerCommandFacade.MenuTableDelete;

            ProjectExplorerCommandFacade.menuTableCopy = new ToolStripMenuItem();
            ProjectExplorerCommandFacade.menuTableCopy.Name = "MenuTableCopy";
            ProjectExplorerCommandFacade.menuTableCopy.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_TABLE_COPY");
            ProjectExplorerCommandFacade.menuTableCopy.Click += ProjectExplorerCommandFacade.MenuTableCopy;

            ProjectExplorerCommandFacade.menuTablePaste = new ToolStripMenuItem();
            ProjectExplorerCommandFacade.menuTablePaste.Name = "MenuTablePaste";
            ProjectExplorerCommandFacade.menuTablePaste.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_TABLE_PASTE");
            // Starts disabled until UpdatePasteMenu has checked the clipboard.
            ProjectExplorerCommandFacade.menuTablePaste.Enabled = false;
            ProjectExplorerCommandFacade.menuTablePaste.Click += ProjectExplorerCommandFacade.MenuTablePaste;

            ProjectExplorerCommandFacade.menuTableProperties = new ToolStripMenuItem();
            ProjectExplorerCommandFacade.menuTableProperties.Name = "MenuTableProperties";
            ProjectExplorerCommandFacade.menuTableProperties.Text = ProjectExplorerCommandFacade.Plugin.Localize("MNU_PROPERTIES");
            ProjectExplorerCommandFacade.menuTableProperties.Click += ProjectExplorerCommandFacade.MenuTableProperties;

            ProjectExplorerCommandFacade.contextMenuTable = new ContextMenuStrip();
            ProjectExplorerCommandFacade.contextMenuTable.Items.AddRange(new ToolStripItem[] {
                ProjectExplorerCommandFacade.menuTableEdit,
                new ToolStripSeparator(),
                ProjectExplorerCommandFacade.menuTableDelete,
                ProjectExplorerCommandFacade.menuTableCopy,
                ProjectExplorerCommandFacade.menuTablePaste,
                new ToolStripSeparator(),
                ProjectExplorerCommandFacade.menuTableUpload,
                ProjectExplorerCommandFacade.menuTableDownload,
                new ToolStripSeparator(),
                ProjectExplorerCommandFacade.menuTableAutoImport,
                new ToolStripSeparator(),
                ProjectExplorerCommandFacade.menuTableProperties});
        }

        /// <summary>
        /// Handles the Click event of the MenuProjectNew control.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The EventArgs instance containing the event data.
        /// </param>
        internal static void MenuProjectNew(object sender, EventArgs e)
        {
            // This limit counts project folders on disk, not open projects: once projectPath holds
            // 99 or more subfolders, no new project can be created until one is deleted.
            string[] directories = Directory.GetDirectories(projectPath);
            if (directories.Length >= 99)
            {
                MessageBoxManager.Register();
                MessageBox.Show(ProjectExplorerCommandFacade.Plugin.Localize("MSG_MAX_PROJECT"), ProjectExplorerCommandFacade.Plugin.Localize("CAP_PROJECT_NEW"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                MessageBoxManager.Unregister();
                return;
            }

            // A Cancel result ends the command; any other dialog result goes on.
            NewProjectDialog dialog = new NewProjectDialog();
            if (dialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            Project project = dialog.GetNewProject();
            // The project folder is named after the project. If a folder of that name already
            // exists, creation is refused instead of reusing that folder.
            string path = projectPath + project.Name;
            if (Directory.Exists(path))
            {
                MessageBoxManager.Register();
                MessageBox.Show(ProjectExplorerCommandFacade.Plugin.Localize("MSG_PROJECT_EXISTS"), ProjectExplorerCommandFacade.Plugin.Localize("CAP_PROJECT_NEW"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                MessageBoxManager.Unregister();
                return;
            }

            // The wait cursor is only set after the checks above, so the early returns leave the
            // cursor as it was.
            Cursor.Current = Cursors.WaitCursor;

            // Create project entry
            project.Created = DateTime.Now;
            project.Path = path;
            // An existing folder has already returned above, so this branch is normally taken. The
            // new folder gets FullControl through PermissionController.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                PermissionController controller = new PermissionController(path);
                controller.Allow(FileSystemRights.FullControl);
            }

            // The new project becomes current before SaveProject runs, and SaveProject writes its
            // Properties.xml into the folder just created.
            ProjectExplorerCommandFacade.currentProject = project;

            SaveProject(project);

            // The project joins the open list, which the duplicate-name, host-name and IP-address
            // checks search. A fresh project context menu is then built.
            ProjectExplorerCommandFacade.currentProjects.Add(ProjectExplorerCommandFacade.currentProject);
            ProjectExplorerCommandFacade.CreateContextMenuProject();

            // If the dock view was hidden, it is shown on the left again before the project node
            // is added.
            if (ProjectExplorerCommandFacade.ProjectExplorer.IsHidden)
            {
                ProjectExplorerCommandFacade.ProjectExplorer.Activate();
                var panel = ProjectExplorerCommandFacade.ModuleHandler.Host.GetDockPanel();
                ProjectExplorerCommandFacade.ProjectExplorer.Show(panel, WeifenLuo.WinFormsUI.Docking.DockState.DockLeft);
                ProjectExplorerCommandFacade.ProjectExplorer.Text = ProjectExplorerCommandFacade.Plugin.Localize("CAP_PROJECT_EXPLORER");
            }

            ProjectExplorerCommandFacade.ProjectExplorer.OpenProject(ProjectExplorerCommandFacade.currentProject);

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Handles the Click event of the MenuProjectEdit control.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The EventArgs instance containing the event data.
        /// </param>
        internal static void MenuProjectEdit(object sender, EventArgs e)
        {
            // Before the dialog opens, each module that offers "<ModuleName>.CloseEditor" is asked
            // to close every table of currentDevice, and any refusal cancels the edit. When a
            // project node is selected, UpdateMenu has set currentDevice to null, so this step is
            // skipped.
            if (ProjectExplorerCommandFacade.currentDevice != null)
            {
                IModule editorPlugin = null;
                foreach (Lazy<IModule, IModuleAttribute> module in ProjectExplorerCommandFacade.ModuleHandler.ModuleList)
                {
                    string plugin = module.Metadata.ModuleName;
                    editorPlugin = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance(plugin);
                    if (editorPlugin != null)
                    {
                        if (editorPlugin.Commands.CanExecute(plugin + ".CloseEditor"))
                        {
                            foreach (DeviceTable deviceTable in ProjectExplorerCommandFacade.currentDevice.Tables)
                            {
                                if (!editorPlugin.Commands.Execute<DeviceTable, bool>(plugin + ".CloseEditor", deviceTable))
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
            }

            // The dialog works on currentProject. Only Description and Name are taken back from
            // its result.
            EditProjectDialog dialog = new EditProjectDialog(ProjectExplorerCommandFacade.currentProject);
            if (dialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            Project project = dialog.GetEditProject();
            ProjectExplorerCommandFacade.currentProject.Description = project.Description;

            // A rename moves the folder on disk from root + old name to root + new name. If a
            // folder with the new name already exists, the rename is refused with a message; the
            // Description copied above stays changed in memory.
            if (ProjectExplorerCommandFacade.currentProject.Name != project.Name)
            {
                string path = projectPath + project.Name;
                if (Directory.Exists(path))
                {
                    MessageBoxManager.Register();
                    MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_PROJECT_EXISTS"), project.Name), ProjectExplorerCommandFacade.Plugin.Localize("CAP_PROJECT_EDIT"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    MessageBoxManager.Unregister();
                    return;
                }

                // Takes the lock on the project object, which AutomaticUpload also takes through
                // deviceTable.Device.Project. A running automatic upload therefore finishes before
                // the folder moves, and none starts while it is moving.
                lock (ProjectExplorerCommandFacade.currentProject)
                {
                    // After the move, the new folder gets FullControl, and Name and Path are
                    // updated to match it before the lock is released.
                    Directory.Move(projectPath + ProjectExplorerCommandFacade.currentProject.Name, projectPath + project.Name);
                    PermissionController controller = new PermissionController(projectPath + project.Name);
                    controller.Allow(FileSystemRights.FullControl);
                    ProjectExplorerCommandFacade.currentProject.Name = project.Name;
                    ProjectExplorerCommandFacade.currentProject.Path = path;
                }
            }

            // The view node, the properties panel and Properties.xml are refreshed in that order.
            // SaveProject writes under the new name.
            ProjectExplorerCommandFacade.ProjectExplorer.UpdateProject(ProjectExplorerCommandFacade.currentProject);
            ShowProjectProperties(ProjectExplorerCommandFacade.currentProject);

            SaveProject(ProjectExplorerCommandFacade.currentProject);
        }

        /// <summary>
        /// Handles the Click event of the MenuOpen control.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The EventArgs instance containing the event data.
        /// </param>
        internal static void MenuProjectOpen(object sender, EventArgs e)
        {
            // Here the limit counts projects already open in this session (99 at most), whereas
            // MenuProjectNew counts folders on disk.
            if (ProjectExplorerCommandFacade.currentProjects.Count >= 99)
            {
                MessageBoxManager.Register();
                MessageBox.Show(ProjectExplorerCommandFacade.Plugin.Localize("MSG_MAX_PROJECT"), ProjectExplorerCommandFacade.Plugin.Localize("CAP_PROJECT_OPEN"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                MessageBoxManager.Unregister();
                return;
            }

            // OpenProjectDialog supplies the Project to open; a Cancel result ends the command.
            OpenProjectDialog dialog = new OpenProjectDialog();
            if (dialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            Project openProject = dialog.GetProject();

            // Check already open
            if (ProjectExplorerCommandFacade.currentProjects.Find(p => p.Name == openProject.Name) != null)
            {
                // A project whose name is already open is not opened a second time; a message is
                // shown instead.
                MessageBoxManager.Register();
                MessageBox.Show(ProjectExplorerCommandFacade.Plugin.Localize("MSG_PROJECT_OPENDED"), ProjectExplorerCommandFacade.Plugin.Localize("CAP_PROJECT_OPEN"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                MessageBoxManager.Unregister();
                return;
            }

            // Check directory permission
            PermissionController controller = new PermissionController(openProject.Path);
            // FullControl is applied to the project folder again every time the project is opened.
            controller.Allow(FileSystemRights.FullControl);

            // Check same devices and IP address
            foreach (Device device in openProject.Devices)
            {
                Project project;
                if (ProjectExplorerCommandFacade.currentProjects.Find(p => p.Devices.Exists(pp => pp.HostName == device.HostName)) != null)
                {
                    project = ProjectExplorerCommandFacade.currentProjects.Find(p => p.Devices.Exists(pp => pp.HostName == device.HostName));
                    MessageBoxManager.Register();
                    MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_DEVICE_EXISTS_PROJECT"), device.HostName, project.Name), ProjectExplorerCommandFacade.Plugin.Localize("CAP_PROJECT_OPEN"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    MessageBoxManager.Unregister();
                    return;
                }
                else if (ProjectExplorerCommandFacade.currentProjects.Find(p => p.Devices.Exists(pp => pp.IpAddress == device.IpAddress)) != null)
                {
                    project = ProjectExplorerCommandFacade.currentProjects.Find(p => p.Devices.Exists(pp => pp.IpAddress == device.IpAddress));
                    Device deviceWithAddress = project.Devices.Find(p => p.IpAddress == device.IpAddress);
                    MessageBoxManager.Register();
                    MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_IPADR_EXISTS"), project.Name, deviceWithAddress.HostName), ProjectExplorerCommandFacade.Plugin.Localize("CAP_PROJECT_OPEN"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    MessageBoxManager.Unregister();
                    return;
                }
            }

            // Past the checks, each device's local database is compacted and repaired before the
            // project is shown. The loop runs over an array copy of the device list.
            Cursor.Current = Cursors.WaitCursor;

            foreach (Device device in openProject.Devices.ToArray())
            {
                DatabaseFactory.CompactAndRepair(device);
            }

            // A name that was already open returned earlier, so this lookup normally yields null,
            // and the branch below adds the project, makes it current and shows it.
            ProjectExplorerCommandFacade.currentProject = ProjectExplorerCommandFacade.currentProjects.Find(p => p.Name == openProject.Name);
            if (ProjectExplorerCommandFacade.currentProject == null)
            {
                ProjectExplorerCommandFacade.CreateContextMenuProject();
                ProjectExplorerCommandFacade.currentProjects.Add(openProject);
                ProjectExplorerCommandFacade.currentProject = openProject;
                ProjectExplorerCommandFacade.ProjectExplorer.OpenProject(ProjectExplorerCommandFacade.currentProject);
            }

            // Each saved device is merged with the record the UPnP module returns for it. With no
            // record the device is marked unavailable; otherwise every identity field, host name
            // and IP address included, is taken from the UPnP record.
            foreach (Device device in ProjectExplorerCommandFacade.currentProject.Devices)
            {
                Device onlineDevice = GetOnlineDevice(device);
                if (onlineDevice == null)
                {
                    device.Available = false;
                }
                else
                {
                    device.Available = onlineDevice.Available;
                    device.ApplicationVersion = onlineDevice.ApplicationVersion;
                    device.Application = onlineDevice.Application;
                    device.HostName = onlineDevice.HostName;
                    device.UniqueDeviceName = onlineDevice.UniqueDeviceName;
                    device.IpAddress = onlineDevice.IpAddress;
                    device.ManuafacturerName = onlineDevice.ManuafacturerName;
                    device.ManuafacturerURL = onlineDevice.ManuafacturerURL;
                    device.SerialNumber = onlineDevice.SerialNumber;
                    // Only available devices have their table structure read and their table nodes
                    // and properties panel refreshed. Every device node is refreshed.
                    if (device.Available)
                    {
                        GetTablesStructure(device);
                        ProjectExplorerCommandFacade.ProjectExplorer.UpdateTables(device);
                        ShowDeviceProperties(device);
                    }
                }

                ProjectExplorerCommandFacade.ProjectExplorer.UpdateDevice(device);
            }

            // The project's automatic import is started with AutomaticUpload as the callback that
            // performs the upload for a table.
            ProjectExplorerCommandFacade.currentProject.StartAutomaticImport(AutomaticUpload);

            // The merged device data is written back, so Properties.xml reflects the state found
            // on open.
            SaveProject(ProjectExplorerCommandFacade.currentProject);

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Handles the Click event of the MenuProjectClose control.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The EventArgs instance containing the event data.
        /// </param>
        internal static void MenuProjectClose(object sender, EventArgs e)
        {
            // Editors for every table of the current project are closed first. If any of them
            // refuses, the project stays open.
            if (!CloseEditor())
            {
                return;
            }

            CloseProject();
        }

        /// <summary>
        /// Handles the Click event of the MenuProjectDelete control.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The EventArgs instance containing the event data.
        /// </param>
        internal static void MenuProjectDelete(object sender, EventArgs e)
        {
            // Deletion acts on a project picked in the dialog, not on the current selection.
            DeleteProjectDialog dialog = new DeleteProjectDialog();

            if (dialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            Project deleteProject = dialog.GetProject();
            // A project that is open cannot be deleted; it must be closed first.
            if (ProjectExplorerCommandFacade.currentProjects.Exists(p => p.Name == deleteProject.Name))
            {
                MessageBoxManager.Register();
                MessageBox.Show(ProjectExplorerCommandFacade.Plugin.Localize("MSG_PROJECT_NOT_DELETE"), ProjectExplorerCommandFacade.Plugin.Localize("CAP_PROJECT_DELETE"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                MessageBoxManager.Unregister();
                return;
            }

            string path = projectPath + deleteProject.Name;
            try
            {
                // The recursive delete removes the project folder together with every device
                // subfolder and its database. A failure, such as a file still in use, is only
                // reported, and the project stays on disk.
                Directory.Delete(path, true);
            }
            catch (Exception ex)
            {
                MessageBoxManager.Register();
                MessageBox.Show(ex.Message, ProjectExplorerCommandFacade.Plugin.Localize("CAP_PROJECT_DELETE"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                MessageBoxManager.Unregister();
            }
        }

        /// <summary>
        /// Menu device synchronize
        /// </summary>
        /// <param name="sender">
        /// The object which fired the event.
        /// </param>
        /// <param name="e">
        /// The System.EventArgs that provides the event data.
        /// </param>
        private static void MenuDeviceSynchronize(object sender, EventArgs e)
        {
            // Each module that offers CloseEditor is asked to close every table of currentDevice,
            // and a refusal cancels the resync.
            IModule editorPlugin = null;
            foreach (var module in ProjectExplorerCommandFacade.ModuleHandler.ModuleList)
            {
                string plugin = module.Metadata.ModuleName;
                editorPlugin = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance(plugin);
                if (editorPlugin != null)
                {
                    if (editorPlugin.Commands.CanExecute(plugin + ".CloseEditor"))
                    {
                        foreach (DeviceTable deviceTable in ProjectExplorerCommandFacade.currentDevice.Tables)
                        {
                            if (!editorPlugin.Commands.Execute<DeviceTable, bool>(plugin + ".CloseEditor", deviceTable))
                            {
                                return;
                            }
                        }
                    }
                }
            }

            // The table structure is read from the device again, the table nodes are rebuilt, and
            // the project is saved.
            GetTablesStructure(ProjectExplorerCommandFacade.currentDevice);

            ProjectExplorerCommandFacade.ProjectExplorer.UpdateTables(ProjectExplorerCommandFacade.currentDevice);
            SaveProject(ProjectExplorerCommandFacade.currentProject);
        }

        /// <summary>
        /// Menu device edit
        /// </summary>
        /// <param name="sender">
        /// The object which fired the event.
        /// </param>
        /// <param name="e">
        /// The System.EventArgs that provides the event data.
        /// </param>
        private static void MenuDeviceEdit(object sender, EventArgs e)
        {
            // Same editor-closing step as in MenuDeviceSynchronize: any refusal cancels the edit
            // before the dialog opens.
            IModule editorPlugin = null;
            foreach (var module in ProjectExplorerCommandFacade.ModuleHandler.ModuleList)
            {
                string plugin = module.Metadata.ModuleName;
                editorPlugin = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance(plugin);
                if (editorPlugin != null)
                {
                    if (editorPlugin.Commands.CanExecute(plugin + ".CloseEditor"))
                    {
                        foreach (DeviceTable deviceTable in ProjectExplorerCommandFacade.currentDevice.Tables)
                        {
                            if (!editorPlugin.Commands.Execute<DeviceTable, bool>(plugin + ".CloseEditor", deviceTable))
                            {
                                return;
                            }
                        }
                    }
                }
            }

            // A device with any table under automatic import cannot be edited. The first such
            // table is named in the warning, and the command stops.
            foreach (DeviceTable deviceTable in ProjectExplorerCommandFacade.currentDevice.Tables)
            {
                if (deviceTable.AutomaticImport)
                {
                    MessageBoxManager.Register();
                    MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_AUTOIMPORT_ACTIVE"), deviceTable.Name), ProjectExplorerCommandFacade.Plugin.Localize("CAP_DEVICE_EDIT"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    MessageBoxManager.Unregister();

                    return;
                }
            }

            // The dialog is loaded with currentDevice in Edit mode; a Cancel result ends the
            // command.
            DeviceDialog dialog = new DeviceDialog();
            dialog.SetDevice(ProjectExplorerCommandFacade.currentDevice);
            dialog.SetDialogType(DeviceDialogType.Edit);
            if (dialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            Device newDevice = dialog.Device;

            // The duplicate checks skip entries whose GUID equals that of the dialog's device, so
            // keeping the device's own host name or IP address passes. A host name held by any
            // other device in any open project blocks the edit, and the IP check follows.
            Project projectWithHostName = ProjectExplorerCommandFacade.currentProjects.Find(p => p.Devices.Exists(pp => (pp.HostName == newDevice.HostName) && (pp.GUID != newDevice.GUID)));
            if (projectWithHostName != null)
            {
                MessageBoxManager.Register();
                MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_DEVICE_EXISTS_PROJECT"), newDevice.HostName, projectWithHostName.Name), ProjectExplorerCommandFacade.Plugin.Localize("CAP_DEVICE_EDIT"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                MessageBoxManager.Unregister();
                return;
            }

            // Any IP conflict returns, and the message is shown only when the conflicting device
            // is found again by address.
            Project projectWithAddress = ProjectExplorerCommandFacade.currentProjects.Find(p => p.Devices.Exists(pp => (pp.IpAddress == newDevice.IpAddress) && (pp.GUID != newDevice.GUID)));
            if (projectWithAddress != null)
            {
                Device deviceWithAddress = projectWithAddress.Devices.Find(pp => pp.IpAddress == newDevice.IpAddress);
                if (deviceWithAddress != null)
                {
                    MessageBoxManager.Register();
                    MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_IPADR_EXISTS"), projectWithAddress.Name, deviceWithAddress.HostName), ProjectExplorerCommandFacade.Plugin.Localize("CAP_DEVICE_ADD"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    MessageBoxManager.Unregister();
                }

                return;
            }

            Cursor.Current = Cursors.WaitCursor;

            // Description always comes from the dialog. If UPnP has no record for the new values,
            // the dialog's host name and IP address are kept and the device is marked unavailable;
            // otherwise every identity field comes from the UPnP record, which can override what
            // was typed.
            ProjectExplorerCommandFacade.currentDevice.Description = newDevice.Description;
            Device onlineDevice = GetOnlineDevice(newDevice);
            if (onlineDevice == null)
            {
                ProjectExplorerCommandFacade.currentDevice.Available = false;
                ProjectExplorerCommandFacade.currentDevice.HostName = newDevice.HostName;
                ProjectExplorerCommandFacade.currentDevice.IpAddress = newDevice.IpAddress;
            }
            else
            {
                ProjectExplorerCommandFacade.currentDevice.Available = onlineDevice.Available;
                ProjectExplorerCommandFacade.currentDevice.ApplicationVersion = onlineDevice.ApplicationVersion;
                ProjectExplorerCommandFacade.currentDevice.Application = onlineDevice.Application;
                ProjectExplorerCommandFacade.currentDevice.HostName = onlineDevice.HostName;
                ProjectExplorerCommandFacade.currentDevice.UniqueDeviceName = onlineDevice.UniqueDeviceName;
                ProjectExplorerCommandFacade.currentDevice.IpAddress = onlineDevice.IpAddress;
                ProjectExplorerCommandFacade.currentDevice.ManuafacturerName = onlineDevice.ManuafacturerName;
                ProjectExplorerCommandFacade.currentDevice.ManuafacturerURL = onlineDevice.ManuafacturerURL;
                ProjectExplorerCommandFacade.currentDevice.SerialNumber = onlineDevice.SerialNumber;
            }

            // GetTablesStructure runs whether or not the device is available. It calls DeviceCom
            // and then updates the local schema, after which the view, the properties panel and
            // Properties.xml are refreshed.
            GetTablesStructure(ProjectExplorerCommandFacade.currentDevice);

            ProjectExplorerCommandFacade.ProjectExplorer.UpdateTables(ProjectExplorerCommandFacade.currentDevice);
            ProjectExplorerCommandFacade.ProjectExplorer.UpdateDevice(ProjectExplorerCommandFacade.currentDevice);
            ShowDeviceProperties(ProjectExplorerCommandFacade.currentDevice);

            SaveProject(ProjectExplorerCommandFacade.currentProject);

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Menu device delete
        /// </summary>
        /// <param name="sender">
        /// The object which fired the event.
        /// </param>
        /// <param name="e">
        /// The System.EventArgs that provides the event data.
        /// </param>
        private static void MenuDeviceDelete(object sender, EventArgs e)
        {
            // Same editor-closing step as the other device handlers; any refusal cancels the
            // delete.
            IModule editorPlugin = null;
            foreach (var module in ProjectExplorerCommandFacade.ModuleHandler.ModuleList)
            {
                string plugin = module.Metadata.ModuleName;
                editorPlugin = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance(plugin);
                if (editorPlugin != null)
                {
                    if (editorPlugin.Commands.CanExecute(plugin + ".CloseEditor"))
                    {
                        foreach (DeviceTable deviceTable in ProjectExplorerCommandFacade.currentDevice.Tables)
                        {
                            if (!editorPlugin.Commands.Execute<DeviceTable, bool>(plugin + ".CloseEditor", deviceTable))
                            {
                                return;
                            }
                        }
                    }
                }
            }

            // A device with a table under automatic import cannot be deleted; the warning names
            // that table.
            foreach (DeviceTable deviceTable in ProjectExplorerCommandFacade.currentDevice.Tables)
            {
                if (deviceTable.AutomaticImport)
                {
                    MessageBoxManager.Register();
                    MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_AUTOIMPORT_ACTIVE"), deviceTable.Name), ProjectExplorerCommandFacade.Plugin.Localize("CAP_DEVICE_DELETE"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    MessageBoxManager.Unregister();

                    return;
                }
            }

            // The confirmation names the device by host name, and only Cancel aborts. Register and
            // Unregister bracket this message box as they do the others in this class.
            MessageBoxManager.Register();
            if (MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_DEVICE_DELETE"), ProjectExplorerCommandFacade.currentDevice.HostName), ProjectExplorerCommandFacade.Plugin.Localize("CAP_DEVICE_DELETE"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
            {
                MessageBoxManager.Unregister();
                return;
            }

            MessageBoxManager.Unregister();
            Cursor.Current = Cursors.WaitCursor;

            // The device's automatic import is stopped before the folder that holds its database
            // is removed.
            ProjectExplorerCommandFacade.currentDevice.StopAutomaticImport();

            // The device folder is the projects root, the project name and the device GUID joined
            // by backslashes. If it does not exist, the device is only removed from the model and
            // the view.
            if (Directory.Exists(projectPath + ProjectExplorerCommandFacade.currentProject.Name + "\\" + ProjectExplorerCommandFacade.currentDevice.GUID + "\\"))
            {
                string location = projectPath + ProjectExplorerCommandFacade.currentProject.Name + "\\" + ProjectExplorerCommandFacade.currentDevice.GUID + "\\";
                try
                {
                    Directory.Delete(location, true);
                }
                catch (System.IO.IOException ex)
                {
                    // On an IOException the message is shown, and once the user closes it one
                    // retry is made; Thread.Sleep(0) only gives up the rest of the time slice. If
                    // the retry fails too, the command returns with the device still in the
                    // project.
                    MessageBoxManager.Register();
                    MessageBox.Show(ex.Message, ProjectExplorerCommandFacade.Plugin.Localize("CAP_DEVICE_DELETE"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    MessageBoxManager.Unregister();
                    Thread.Sleep(0);
                    try
                    {
                        Directory.Delete(location, true);
                    }
                    catch (System.IO.IOException)
                    {
                        Cursor.Current = Cursors.Default;
                        return;
                    }
                }
            }

            // The device leaves the model and the view only after its folder is gone or was never
            // there.
            ProjectExplorerCommandFacade.currentProject.Devices.Remove(ProjectExplorerCommandFacade.currentDevice);

            ProjectExplorerCommandFacade.ProjectExplorer.DeleteDevice(ProjectExplorerCommandFacade.currentDevice);

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Menu device add
        /// </summary>
        /// <param name="sender">
        /// The object which fired the event.
        /// </param>
        /// <param name="e">
        /// The System.EventArgs that provides the event data.
        /// </param>
        private static void MenuDeviceAdd(object sender, EventArgs e)
        {
            // A project holds at most 99 devices. Once the current project has 99, the dialog does
            // not open.
            if (ProjectExplorerCommandFacade.currentProject.Devices.Count >= 99)
            {
                MessageBoxManager.Register();
                MessageBox.Show(ProjectExplorerCommandFacade.Plugin.Localize("MSG_MAX_DEVICE"), ProjectExplorerCommandFacade.Plugin.Localize("CAP_DEVICE_ADD"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                MessageBoxManager.Unregister();
                return;
            }

            // A blank Device is edited in Add mode; any result other than OK ends the command.
            DeviceDialog dialog = new DeviceDialog();
            dialog.SetDialogType(DeviceDialogType.Add);
            dialog.SetDevice(new Device());
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            Device newDevice = dialog.Device;

            // The new device is in no project yet, so unlike the edit checks there is no GUID
            // exclusion: the same host name or IP address anywhere among the open projects blocks
            // the add.
            Project projectWithHostName = ProjectExplorerCommandFacade.currentProjects.Find(p => p.Devices.Exists(pp => pp.HostName == newDevice.HostName));
            if (projectWithHostName != null)
            {
                MessageBoxManager.Register();
                MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_DEVICE_EXISTS_PROJECT"), newDevice.HostName, projectWithHostName.Name), ProjectExplorerCommandFacade.Plugin.Localize("CAP_DEVICE_ADD"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                MessageBoxManager.Unregister();
                return;
            }

            Project projectWithAddress = ProjectExplorerCommandFacade.currentProjects.Find(p => p.Devices.Exists(pp => pp.IpAddress == newDevice.IpAddress));
            if (projectWithAddress != null)
            {
                Device deviceWithAddress = projectWithAddress.Devices.Find(pp => pp.IpAddress == newDevice.IpAddress);
                if (deviceWithAddress != null)
                {
                    MessageBoxManager.Register();
                    MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_IPADR_EXISTS"), projectWithAddress.Name, deviceWithAddress.HostName), ProjectExplorerCommandFacade.Plugin.Localize("CAP_DEVICE_ADD"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    MessageBoxManager.Unregister();
                }

                return;
            }

            Cursor.Current = Cursors.WaitCursor;

            // The new device becomes current and joins the project before UPnP is queried. Its
            // identity fields are then replaced from the UPnP record when one exists.
            ProjectExplorerCommandFacade.currentDevice = newDevice;
            ProjectExplorerCommandFacade.currentProject.Devices.Add(ProjectExplorerCommandFacade.currentDevice);
            Device onlineDevice = GetOnlineDevice(newDevice);
            if (onlineDevice == null)
            {
                ProjectExplorerCommandFacade.currentDevice.Available = false;
            }
            else
            {
                ProjectExplorerCommandFacade.currentDevice.Available = onlineDevice.Available;
                ProjectExplorerCommandFacade.currentDevice.ApplicationVersion = onlineDevice.ApplicationVersion;
                ProjectExplorerCommandFacade.currentDevice.Application = onlineDevice.Application;
                ProjectExplorerCommandFacade.currentDevice.HostName = onlineDevice.HostName;
                ProjectExplorerCommandFacade.currentDevice.UniqueDeviceName = onlineDevice.UniqueDeviceName;
                ProjectExplorerCommandFacade.currentDevice.IpAddress = onlineDevice.IpAddress;
                ProjectExplorerCommandFacade.currentDevice.ManuafacturerName = onlineDevice.ManuafacturerName;
                ProjectExplorerCommandFacade.currentDevice.ManuafacturerURL = onlineDevice.ManuafacturerURL;
                ProjectExplorerCommandFacade.currentDevice.SerialNumber = onlineDevice.SerialNumber;
            }

            // The Created time and the back-reference to the project are set before the path is
            // built, because the path reads Project.Name through the device.
            ProjectExplorerCommandFacade.currentDevice.Created = DateTime.Now;
            ProjectExplorerCommandFacade.currentDevice.Project = ProjectExplorerCommandFacade.currentProject;
            // Each device has a subfolder named by its GUID with its database file Data.accdb
            // inside. Database is set only when this code creates the folder; SaveProject sets it
            // the same way for folders it creates.
            string path = projectPath + ProjectExplorerCommandFacade.currentDevice.Project.Name + "\\" + ProjectExplorerCommandFacade.currentDevice.GUID;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                ProjectExplorerCommandFacade.currentDevice.Database = path + "\\Data.accdb";
            }

            // An available device gets its tables from DeviceCom, which also updates the schema.
            // An unavailable device only has its local schema brought up to date from the tables
            // it already holds.
            if (ProjectExplorerCommandFacade.currentDevice.Available)
            {
                GetTablesStructure(ProjectExplorerCommandFacade.currentDevice);
            }
            else
            {
                DatabaseFactory.UpdateTableSchema(ProjectExplorerCommandFacade.currentDevice);
            }

            // The node is added, the properties panel is pointed at the device, and the project is
            // saved.
            ProjectExplorerCommandFacade.ProjectExplorer.AddDevice(ProjectExplorerCommandFacade.currentDevice);
            ShowDeviceProperties(ProjectExplorerCommandFacade.currentDevice);

            SaveProject(ProjectExplorerCommandFacade.currentProject);

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Menu device table paste
        /// </summary>
        /// <param name="sender">
        /// The object which fired the event.
        /// </param>
        /// <param name="e">
        /// The System.EventArgs that provides the event data.
        /// </param>
        private static void MenuDeviceTablePaste(object sender, EventArgs e)
        {
            // The device menu's paste uses the same Paste as the table menu. With a device
            // selected, currentTable is null, so Paste closes no editor before reading the
            // clipboard.
            Paste(sender, e);
        }

        /// <summary>
        /// Menu device properties
        /// </summary>
        /// <param name="sender">
        /// The object which fired the event.
        /// </param>
        /// <param name="e">
        /// The System.EventArgs that provides the event data.
        /// </param>
        private static void MenuDeviceProperties(object sender, EventArgs e)
        {
            // Hands the device, with its host name as title, to the Properties module and shows
            // the panel. With no Properties module or no current device, only the cursor changes.
            Cursor.Current = Cursors.WaitCursor;
            IModule propertiesModule = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance("Properties");
            if (propertiesModule != null)
            {
                if (ProjectExplorerCommandFacade.currentDevice != null)
                {
                    propertiesModule.Commands.Execute<object, string, bool>("Properties.SetProperty", ProjectExplorerCommandFacade.currentDevice, ProjectExplorerCommandFacade.currentDevice.HostName);
                    propertiesModule.Commands.Execute<bool>("Properties.Show");
                }
            }

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Menu table copy
        /// </summary>
        /// <param name="sender">
        /// The object which fired the event.
        /// </param>
        /// <param name="e">
        /// The System.EventArgs that provides the event data.
        /// </param>
        private static void MenuTableCopy(object sender, EventArgs e)
        {
            // Builds a GenericTable snapshot of the current table (name, the device's application
            // and version, host name, column metadata and all rows) and places it on the clipboard
            // under the type's full name, which Paste and UpdatePasteMenu look for.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                GenericTable genericTable = new GenericTable();
                genericTable.Name = ProjectExplorerCommandFacade.currentTable.Name;
                genericTable.Application = ProjectExplorerCommandFacade.currentTable.Device.Application;
                genericTable.ApplicationVersion = ProjectExplorerCommandFacade.currentTable.Device.ApplicationVersion;
                genericTable.DeviceName = ProjectExplorerCommandFacade.currentTable.Device.HostName;
                DataColumnCollection columns = DatabaseFactory.GetTableColumns(ProjectExplorerCommandFacade.currentDevice, ProjectExplorerCommandFacade.currentTable.Name);
                // Column 0 of the local table is skipped here and in the row loop, and the cell
                // loop stores Columns[column - 1], so cell i belongs to generic column i. For
                // example, local columns [c0, A, B] give generic columns [A, B].
                for (int column = 1; column < columns.Count; column++)
                {
                    GenericColumn genericColumn = new GenericColumn();
                    genericTable.Columns.Add(genericColumn);
                    genericColumn.Name = columns[column].ColumnName;
                    // Columns ending in _unit, _kg or _raw get a fixed weight data type by suffix.
                    // Every other column copies its metadata from the DeviceField whose Ident
                    // equals the column name, and keeps default values if none matches.
                    if (genericColumn.Name.EndsWith("_unit"))
                    {
                        genericColumn.DataTypeIEC = DataTypeIEC.WEIGHT_UNIT;
                    }
                    else if (genericColumn.Name.EndsWith("_kg"))
                    {
                        genericColumn.DataTypeIEC = DataTypeIEC.WEIGHT_KG;
                    }
                    else if (genericColumn.Name.EndsWith("_raw"))
                    {
                        genericColumn.DataTypeIEC = DataTypeIEC.WEIGHT_RAW;
                    }
                    else
                    {
                        foreach (DeviceField deviceField in ProjectExplorerCommandFacade.currentTable.fields)
                        {
                            if (deviceField.Ident == columns[column].ColumnName)
                            {
                                genericColumn.DataTypeIEC = deviceField.DataTypeIEC;
                                genericColumn.Index = deviceField.Index;
                                genericColumn.ColumnWidth = deviceField.ColumnWidth;
                                genericColumn.ConditionType = deviceField.ConditionType;
                                genericColumn.ConditionValue = deviceField.ConditionValue;
                                genericColumn.ColumnVisible = deviceField.ColumnVisible;
                                genericColumn.Size = deviceField.Size;
                                genericColumn.Bits = deviceField.Bits;
                                genericColumn.Handle = deviceField.Handle;
                                break;
                            }
                        }
                    }
                }

                // The rows are read through a new DeviceTable constructed from currentTable.
                DataTable table = DatabaseFactory.SelectTableData(new DeviceTable(ProjectExplorerCommandFacade.currentTable));
                for (int row = 0; row < table.Rows.Count; row++)
                {
                    GenericRow genericRow = new GenericRow();
                    genericTable.Rows.Add(genericRow);
                    for (int column = 1; column < table.Columns.Count; column++)
                    {
                        GenericCell cell = new GenericCell();
                        cell.Value = table.Rows[row].ItemArray[column];
                        cell.Row = genericRow;
                        genericRow.Cells.Add(cell);
                        cell.Column = genericTable.Columns[column - 1];
                    }
                }

                // SetData stores the snapshot under the full type name of GenericTable.
                // Clipboard.SetDataObject without the copy flag keeps the data only while this
                // application runs.
                DataObject dataObject = new DataObject();
                dataObject.SetData(typeof(GenericTable).ToString(), genericTable);

                Clipboard.SetDataObject(dataObject);
            }
            catch (ExternalException ex)
            {
                // The Clipboard calls throw ExternalException when the clipboard cannot be
                // accessed. The message is shown under a fixed "Error" caption.
                MessageBoxManager.Register();
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK);
                MessageBoxManager.Unregister();
            }

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Menu table paste
        /// </summary>
        /// <param name="sender">
        /// The object which fired the event.
        /// </param>
        /// <param name="e">
        /// The System.EventArgs that provides the event data.
        /// </param>
        private static void MenuTablePaste(object sender, EventArgs e)
        {
            // Wraps Paste with the wait cursor; Paste also sets and resets the cursor itself.
            Cursor.Current = Cursors.WaitCursor;
            Paste(sender, e);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Paste sender.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The EventArgs instance containing the event data.
        /// </param>
        private static void Paste(object sender, EventArgs e)
        {
            // With a table selected, the first module whose CloseEditor command exists is asked to
            // close that table, and the loop then stops. A refusal cancels the paste.
            Cursor.Current = Cursors.WaitCursor;

            IModule editorPlugin = null;
            if (ProjectExplorerCommandFacade.currentTable != null)
            {
                foreach (Lazy<IModule, IModuleAttribute> module in ProjectExplorerCommandFacade.ModuleHandler.ModuleList)
                {
                    string plugin = module.Metadata.ModuleName;
                    editorPlugin = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance(plugin);
                    if (editorPlugin != null)
                    {
                        if (editorPlugin.Commands.CanExecute(plugin + ".CloseEditor"))
                        {
                            if (!editorPlugin.Commands.Execute<DeviceTable, bool>(plugin + ".CloseEditor", ProjectExplorerCommandFacade.currentTable))
                            {
                                return;
                            }

                            break;
                        }
                    }
                }
            }

            try
            {
                DataObject data = (DataObject)Clipboard.GetDataObject();
                // An empty clipboard, a clipboard without a GenericTable entry, or an entry that
                // is not a GenericTable all end with MSG_INVALID_CLIPBOARD_CONTENT.
                if (data == null)
                {
                    Cursor.Current = Cursors.Default;
                    MessageBoxManager.Register();
                    MessageBox.Show(ProjectExplorerCommandFacade.Plugin.Localize("MSG_INVALID_CLIPBOARD_CONTENT"), ProjectExplorerCommandFacade.Plugin.Localize("CAP_TABLE_PASTE"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    MessageBoxManager.Unregister();
                    return;
                }

                if (data.GetDataPresent(typeof(GenericTable).ToString()))
                {
                    GenericTable clipboardTable = data.GetData(typeof(GenericTable).ToString()) as GenericTable;
                    if (clipboardTable == null)
                    {
                        Cursor.Current = Cursors.Default;
                        MessageBoxManager.Register();
                        MessageBox.Show(ProjectExplorerCommandFacade.Plugin.Localize("MSG_INVALID_CLIPBOARD_CONTENT"), ProjectExplorerCommandFacade.Plugin.Localize("CAP_TABLE_PASTE"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        MessageBoxManager.Unregister();
                        return;
                    }

                    // A table copied from a device running another application can still be pasted
                    // once the user confirms with OK.
                    if (ProjectExplorerCommandFacade.currentDevice.Application != clipboardTable.Application)
                    {
                        Cursor.Current = Cursors.Default;
                        MessageBoxManager.Register();
                        if (MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_APPLICATION_MISMATCH"), ProjectExplorerCommandFacade.currentDevice.Application, clipboardTable.Application), ProjectExplorerCommandFacade.Plugin.Localize("CAP_TABLE_PASTE"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                        {
                            MessageBoxManager.Unregister();
                            return;
                        }

                        MessageBoxManager.Unregister();
                    }

                    // The target table is matched by name among currentDevice's tables. An
                    // existing table under automatic import cannot be overwritten.
                    DeviceTable table = ProjectExplorerCommandFacade.currentDevice.Tables.Find(p => p.Name == clipboardTable.Name);
                    if (table != null)
                    {
                        if (table.AutomaticImport)
                        {
                            Cursor.Current = Cursors.Default;
                            MessageBoxManager.Register();
                            MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_AUTOIMPORT_ACTIVE"), table.Name), ProjectExplorerCommandFacade.Plugin.Localize("CAP_TABLE_PASTE"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            MessageBoxManager.Unregister();
                            return;
                        }
                    }

                    // A new table is built from the clipboard columns, leaving out the weight
                    // columns ending in _raw, _unit or _kg. UpdateTableSchema then creates it in
                    // the device database before its node is added.
                    if (table == null)
                    {
                        table = new DeviceTable();
                        table.Name = clipboardTable.Name;
                        foreach (GenericColumn column in clipboardTable.Columns)
                        {
                            if (column.Name.EndsWith("_raw") || column.Name.EndsWith("_unit") || column.Name.EndsWith("_kg"))
                            {
                                continue;
                            }

                            DeviceField field = new DeviceField();
                            field.DataTypeIEC = column.DataTypeIEC;
                            field.Ident = column.Name;
                            field.Index = column.Index;
                            field.ColumnVisible = column.ColumnVisible;
                            field.ColumnWidth = column.ColumnWidth;
                            field.ConditionType = column.ConditionType;
                            field.ConditionValue = column.ConditionValue;
                            field.Bits = column.Bits;
                            field.Size = column.Size;
                            field.Handle = column.Handle;
                            table.fields.Add(field);
                        }

                        ProjectExplorerCommandFacade.currentDevice.Tables.Add(table);
                        table.Device = ProjectExplorerCommandFacade.currentDevice;
                        DatabaseFactory.UpdateTableSchema(table.Device);
                        ProjectExplorerCommandFacade.ProjectExplorer.AddTable(ProjectExplorerCommandFacade.currentDevice, table);
                    }
                    else
                    {
                        // For an existing table whose local data table exists, the user must
                        // accept that all its records will be deleted. The table is then dropped
                        // and recreated from the schema before the rows are inserted.
                        if (DatabaseFactory.TableExists(table.Device, table.Name))
                        {
                            Cursor.Current = Cursors.Default;
                            MessageBoxManager.Register();
                            if (MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_RECORDS_DELETED"), table.Name), ProjectExplorerCommandFacade.Plugin.Localize("CAP_TABLE_PASTE"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                            {
                                MessageBoxManager.Unregister();
                                return;
                            }

                            MessageBoxManager.Unregister();
                            DatabaseFactory.DeleteTable(table.Device, table.Name);
                            DatabaseFactory.UpdateTableSchema(table.Device);
                        }
                    }

                    // values has one slot more than the clipboard has columns: slot 0 is left null
                    // for the destination's first column, matching the copy that skipped column 0,
                    // and cell i goes to slot i + 1. For example, 3 clipboard columns give [null,
                    // a, b, c]. The same array is reused for every row.
                    object[] values = new object[clipboardTable.Columns.Count + 1];
                    DataTable destinationTable = DatabaseFactory.GetDataTable(table);
                    for (int r = 0; r < clipboardTable.Rows.Count; r++)
                    {
                        DataRow row = destinationTable.NewRow();
                        GenericRow clipboardRow = clipboardTable.Rows[r];
                        for (int i = 0; i < clipboardRow.Cells.Count; i++)
                        {
                            values[i + 1] = clipboardRow.Cells[i].Value;
                        }

                        row.ItemArray = values;
                        destinationTable.Rows.Add(row);
                    }

                    // UpdateTableData returns 0 on success. Any other number is shown through
                    // MSG_ERROR_NUMBER under the MSG_UPDATE_TABLE caption, and the steps below
                    // still run.
                    int ret = DatabaseFactory.UpdateTableData(ProjectExplorerCommandFacade.currentDevice, destinationTable, false);
                    if (ret != 0)
                    {
                        Cursor.Current = Cursors.Default;
                        MessageBoxManager.Register();
                        MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_ERROR_NUMBER"), ret.ToString()), string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_UPDATE_TABLE"), table.Device.HostName, table.Name, Environment.NewLine), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        MessageBoxManager.Unregister();
                    }

                    // The pasted table becomes current, even when the paste came from the device
                    // menu. Setting Updated to now makes CloseProject's Downloaded < Updated test
                    // prompt about sending it to the device.
                    ProjectExplorerCommandFacade.currentTable = table;
                    ProjectExplorerCommandFacade.currentTable.Updated = DateTime.Now;

                    // When the device is available, its structure is read again after the paste.
                    if (ProjectExplorerCommandFacade.currentDevice.Available)
                    {
                        GetTablesStructure(ProjectExplorerCommandFacade.currentDevice);
                    }

                    ProjectExplorerCommandFacade.ProjectExplorer.UpdateTable(ProjectExplorerCommandFacade.currentDevice, ProjectExplorerCommandFacade.currentTable);
                    SaveProject(ProjectExplorerCommandFacade.currentProject);

                    // Only the first module that offers RefreshEditor is asked to reload the
                    // table.
                    foreach (Lazy<IModule, IModuleAttribute> module in ProjectExplorerCommandFacade.ModuleHandler.ModuleList)
                    {
                        string plugin = module.Metadata.ModuleName;
                        editorPlugin = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance(plugin);
                        if (editorPlugin != null)
                        {
                            if (editorPlugin.Commands.CanExecute(plugin + ".RefreshEditor"))
                            {
                                editorPlugin.Commands.Execute<DeviceTable, bool>(plugin + ".RefreshEditor", ProjectExplorerCommandFacade.currentTable);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    Cursor.Current = Cursors.Default;
                    MessageBoxManager.Register();
                    MessageBox.Show(ProjectExplorerCommandFacade.Plugin.Localize("MSG_INVALID_CLIPBOARD_CONTENT"), ProjectExplorerCommandFacade.Plugin.Localize("CAP_TABLE_PASTE"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    MessageBoxManager.Unregister();
                    return;
                }
            }
            catch (ExternalException)
            {
            }

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Menu table delete
        /// </summary>
        /// <param name="sender">
        /// The object which fired the event.
        /// </param>
        /// <param name="e">
        /// The System.EventArgs that provides the event data.
        /// </param>
        private static void MenuTableDelete(object sender, EventArgs e)
        {
            // The user confirms first. Then the first module offering CloseEditor must release the
            // table, or the delete stops.
            MessageBoxManager.Register();
            if (MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_TABLE_DELETE"), ProjectExplorerCommandFacade.currentTable.Name), ProjectExplorerCommandFacade.Plugin.Localize("CAP_TABLE_DELETE"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
            {
                MessageBoxManager.Unregister();
                return;
            }

            MessageBoxManager.Unregister();
            Cursor.Current = Cursors.WaitCursor;

            IModule editorPlugin = null;
            foreach (Lazy<IModule, IModuleAttribute> module in ProjectExplorerCommandFacade.ModuleHandler.ModuleList)
            {
                string plugin = module.Metadata.ModuleName;
                editorPlugin = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance(plugin);
                if (editorPlugin != null)
                {
                    if (editorPlugin.Commands.CanExecute(plugin + ".CloseEditor"))
                    {
                        if (!editorPlugin.Commands.Execute<DeviceTable, bool>(plugin + ".CloseEditor", ProjectExplorerCommandFacade.currentTable))
                        {
                            return;
                        }

                        break;
                    }
                }
            }

            // Automatic import is stopped, and the call waits until it has stopped, before the
            // table leaves the model, so no upload runs against a table that is being dropped.
            ProjectExplorerCommandFacade.currentTable.StopAutomaticImport();
            ProjectExplorerCommandFacade.currentTable.WaitForAutomaticImportStopped();

            // The name is kept in a local because DeleteTable needs it after the model and the
            // view have dropped the object.
            string tableName = ProjectExplorerCommandFacade.currentTable.Name;
            ProjectExplorerCommandFacade.currentDevice.Tables.Remove(ProjectExplorerCommandFacade.currentTable);
            ProjectExplorerCommandFacade.ProjectExplorer.DeleteTable(ProjectExplorerCommandFacade.currentTable);

            DatabaseFactory.DeleteTable(ProjectExplorerCommandFacade.currentDevice, tableName);

            SaveProject(ProjectExplorerCommandFacade.currentProject);

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Exports the XML.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The EventArgs instance containing the event data.
        /// </param>
        private static void MenuTableExportXML(object sender, EventArgs e)
        {
            // Sets up a save dialog for XML files: the filter lists XML first, FilterIndex 1
            // selects it, and RestoreDirectory restores the working directory afterwards. With a
            // table selected, the suggested file name is the table name plus .XML.
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "XML files (*.XML)|*.XML|All files (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;
            if (ProjectExplorerCommandFacade.currentTable != null)
            {
                dlg.Title = "Export  MAXXIS-1 - " + ProjectExplorerCommandFacade.currentTable.Name;
                dlg.FileName = ProjectExplorerCommandFacade.currentTable.Name + ".XML";
            }

            if (dlg.ShowDialog(null) == DialogResult.OK)
            {
            }
        }

        /// <summary>
        /// Menu table properties
        /// </summary>
        /// <param name="sender">
        /// The object which fired the event.
        /// </param>
        /// <param name="e">
        /// The System.EventArgs that provides the event data.
        /// </param>
        private static void MenuTableProperties(object sender, EventArgs e)
        {
            // Hands the table, with its name as title, to the Properties module and shows the
            // panel. Nothing else happens without a module or a selection.
            Cursor.Current = Cursors.WaitCursor;
            IModule propertiesModule = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance("Properties");
            if (propertiesModule != null)
            {
                if (ProjectExplorerCommandFacade.currentTable != null)
                {
                    propertiesModule.Commands.Execute<object, string, bool>("Properties.SetProperty", ProjectExplorerCommandFacade.currentTable, ProjectExplorerCommandFacade.currentTable.Name);
                    propertiesModule.Commands.Execute<bool>("Properties.Show");
                }
            }

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Menu table edit
        /// </summary>
        /// <param name="sender">
        /// The object which fired the event.
        /// </param>
        /// <param name="e">
        /// The System.EventArgs that provides the event data.
        /// </param>
        private static void MenuTableEdit(object sender, EventArgs e)
        {
            // The Edit menu items open the current table through the same OpenEditor path the view
            // can call.
            OpenEditor();
        }

        /// <summary>
        /// Open Editor.
        /// </summary>
        public static void OpenEditor()
        {
            // Every module offering CanEditTable is asked what kind of editor it has for
            // currentTable. The last module answering Application and the last answering Generic
            // are kept; a Generic editor wins, an Application editor is used only when there is no
            // Generic one, and if there is neither, nothing opens.
            Cursor.Current = Cursors.WaitCursor;
            string excelplugin = null;
            string internalPlugin = null;
            IModule editorPlugin = null;
            foreach (Lazy<IModule, IModuleAttribute> module in ProjectExplorerCommandFacade.ModuleHandler.ModuleList)
            {
                string plugin = module.Metadata.ModuleName;
                editorPlugin = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance(plugin);
                if (editorPlugin != null)
                {
                    if (editorPlugin.Commands.CanExecute(plugin + ".CanEditTable"))
                    {
                        switch (editorPlugin.Commands.Execute<DeviceTable, EditorType>(plugin + ".CanEditTable", ProjectExplorerCommandFacade.currentTable))
                        {
                            case EditorType.Application:
                                excelplugin = plugin;
                                break;

                            case EditorType.Generic:
                                internalPlugin = plugin;
                                break;
                        }
                    }
                }
            }

            if (internalPlugin != null)
            {
                editorPlugin = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance(internalPlugin);
                editorPlugin.Commands.Execute<DeviceTable, bool>(internalPlugin + ".OpenEditor", ProjectExplorerCommandFacade.currentTable);
            }
            else if (excelplugin != null)
            {
                editorPlugin = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance(excelplugin);
                editorPlugin.Commands.Execute<DeviceTable, bool>(excelplugin + ".OpenEditor", ProjectExplorerCommandFacade.currentTable);
            }

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Menu table upload
        /// </summary>
        /// <param name="sender">
        /// The object which fired the event.
        /// </param>
        /// <param name="e">
        /// The System.EventArgs that provides the event data.
        /// </param>
        private static void MenuTableUpload(object sender, EventArgs e)
        {
            // Here upload moves data from the device into the PC: the local table is cleared,
            // DeviceCom fills a DataTable from the device, and UpdateTableData writes it locally.
            if (ProjectExplorerCommandFacade.currentTable == null)
            {
                return;
            }

            IModule deviceComPlugin = null;
            // table is the model entry for the selection. DownloadDialog edits its conditions, and
            // GetTableCondition returns the table used for the transfer.
            DeviceTable table = ProjectExplorerCommandFacade.currentDevice.Tables.Find(p => p.Name == ProjectExplorerCommandFacade.currentTable.Name);

            DownloadDialog dialog = new DownloadDialog();
            dialog.SetTableCondition(table);
            if (dialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;

            table = dialog.GetTableCondition();

            MessageBoxManager.Register();
            // Once the user accepts that the local records will be deleted, ClearTable empties the
            // local table before DeviceCom is called.
            DialogResult result = MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_PC_RECORDS_DELETED"), ProjectExplorerCommandFacade.currentTable.Name), ProjectExplorerCommandFacade.Plugin.Localize("CAP_TABLE_UPLOAD"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            MessageBoxManager.Unregister();
            if (result == DialogResult.Cancel)
            {
                return;
            }

            DatabaseFactory.ClearTable(ProjectExplorerCommandFacade.currentDevice, ProjectExplorerCommandFacade.currentTable.Name);

            deviceComPlugin = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance("DeviceCom");
            if (deviceComPlugin != null)
            {
                if (deviceComPlugin.Commands.CanExecute("DeviceCom.UploadTableData"))
                {
                    // dt starts from the local table's layout and is filled from the device. A
                    // false return stops the command, and MSG_DB_LOCKED is shown only when the
                    // device reports the DbLocked status.
                    DataTable dt = DatabaseFactory.GetDataTable(ProjectExplorerCommandFacade.currentTable);
                    if (!deviceComPlugin.Commands.Execute<Device, DataTable, DeviceTable, bool>("DeviceCom.UploadTableData", ProjectExplorerCommandFacade.currentDevice, dt, table))
                    {
                        if (ProjectExplorerCommandFacade.currentDevice.Status == CommunicationStatus.DbLocked)
                        {
                            MessageBoxManager.Register();
                            MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_DB_LOCKED"), ProjectExplorerCommandFacade.currentDevice.HostName, ProjectExplorerCommandFacade.currentTable.Name), ProjectExplorerCommandFacade.Plugin.Localize("CAP_TABLE_UPLOAD"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            MessageBoxManager.Unregister();
                        }

                        return;
                    }

                    // On 0, Uploaded, Updated and Downloaded all get the same time. Downloaded
                    // therefore equals Updated, and CloseProject will not prompt about this table.
                    int ret = DatabaseFactory.UpdateTableData(ProjectExplorerCommandFacade.currentDevice, dt, false);

                    if (ret == 0)
                    {
                        ProjectExplorerCommandFacade.currentTable.Uploaded = DateTime.Now;
                        ProjectExplorerCommandFacade.currentTable.Updated = ProjectExplorerCommandFacade.currentTable.Uploaded;
                        ProjectExplorerCommandFacade.currentTable.Downloaded = ProjectExplorerCommandFacade.currentTable.Uploaded;

                        SaveProject(ProjectExplorerCommandFacade.currentProject);
                    }
                    else
                    {
                        Cursor.Current = Cursors.Default;
                        MessageBoxManager.Register();
                        MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_ERROR_NUMBER"), ret.ToString()), string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_UPDATE_TABLE"), table.Device.HostName, table.Name, Environment.NewLine), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        MessageBoxManager.Unregister();
                    }

                    // The table is selected in the view, and the first module that offers
                    // RefreshEditor reloads it.
                    ProjectExplorerCommandFacade.ProjectExplorer.SelectTable(table);
                    foreach (Lazy<IModule, IModuleAttribute> module in ProjectExplorerCommandFacade.ModuleHandler.ModuleList)
                    {
                        string plugin = module.Metadata.ModuleName;
                        IModule editorPlugin = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance(plugin);
                        if (editorPlugin != null)
                        {
                            if (editorPlugin.Commands.CanExecute(plugin + ".RefreshEditor"))
                            {
                                editorPlugin.Commands.Execute<DeviceTable, bool>(plugin + ".RefreshEditor", ProjectExplorerCommandFacade.currentTable);
                                break;
                            }
                        }
                    }
                }
            }

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Menu table download
        /// </summary>
        /// <param name="sender">
        /// The object which fired the event.
        /// </param>
        /// <param name="e">
        /// The System.EventArgs that provides the event data.
        /// </param>
        private static void MenuTableDownload(object sender, EventArgs e)
        {
            // Here download sends local rows to the device. DeviceCom.DeleteTableData removes the
            // device's records first, then the rows chosen through the dialog's conditions are
            // sent with DownloadTableData.
            DeviceTable table = ProjectExplorerCommandFacade.currentDevice.Tables.Find(p => p.Name == ProjectExplorerCommandFacade.currentTable.Name);

            DownloadDialog dialog = new DownloadDialog();
            dialog.SetTableCondition(table);
            if (dialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            table = dialog.GetTableCondition();

            // Setting every field's DeleteConditionType to NONE means the delete request carries
            // no field conditions. The confirmation warns that the device's records of this table
            // will be deleted.
            foreach (DeviceField field in table.fields)
            {
                field.DeleteConditionType = ConditionType.NONE;
            }

            MessageBoxManager.Register();
            DialogResult result = MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_DEVICE_RECORDS_DELETED"), ProjectExplorerCommandFacade.currentTable.Name, ProjectExplorerCommandFacade.currentDevice.HostName), ProjectExplorerCommandFacade.Plugin.Localize("CAP_TABLE_DOWNLOAD"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            MessageBoxManager.Unregister();

            if (result == DialogResult.Cancel)
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;

            // The first module that offers SaveEditor saves the table's pending edits before its
            // rows are read, so unsaved editor changes are included in what is sent.
            IModule editorPlugin = null;
            if (ProjectExplorerCommandFacade.currentTable != null)
            {
                foreach (Lazy<IModule, IModuleAttribute> module in ProjectExplorerCommandFacade.ModuleHandler.ModuleList)
                {
                    string plugin = module.Metadata.ModuleName;
                    editorPlugin = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance(plugin);
                    if (editorPlugin != null)
                    {
                        if (editorPlugin.Commands.CanExecute(plugin + ".SaveEditor"))
                        {
                            editorPlugin.Commands.Execute<DeviceTable, bool>(plugin + ".SaveEditor", ProjectExplorerCommandFacade.currentTable);
                            break;
                        }
                    }
                }
            }

            // downloaded stays false if DeviceCom is missing or lacks DeleteTableData; in that
            // case no timestamp changes and nothing is saved.
            bool downloaded = false;
            IModule deviceComPlugin = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance("DeviceCom");
            if (deviceComPlugin != null)
            {
                if (deviceComPlugin.Commands.CanExecute("DeviceCom.DeleteTableData"))
                {
                    if (!deviceComPlugin.Commands.Execute<Device, DeviceTable, bool>("DeviceCom.DeleteTableData", ProjectExplorerCommandFacade.currentDevice, table))
                    {
                        if (ProjectExplorerCommandFacade.currentDevice.Status == CommunicationStatus.DbLocked)
                        {
                            MessageBoxManager.Register();
                            MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_DB_LOCKED"), ProjectExplorerCommandFacade.currentDevice.HostName, ProjectExplorerCommandFacade.currentTable.Name), ProjectExplorerCommandFacade.Plugin.Localize("CAP_TABLE_DOWNLOAD"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            MessageBoxManager.Unregister();
                        }

                        return;
                    }

                    // SelectTableData is given the dialog's table, so its conditions decide which
                    // local rows are read and sent to the device.
                    DataTable dt = DatabaseFactory.SelectTableData(table);
                    downloaded = deviceComPlugin.Commands.Execute<Device, DataTable, DeviceTable, bool>("DeviceCom.DownloadTableData", ProjectExplorerCommandFacade.currentDevice, dt, table);
                    ProjectExplorerCommandFacade.ProjectExplorer.SelectTable(table);
                }
            }

            if (downloaded)
            {
                // On success Downloaded and Updated get the same time, which stops CloseProject
                // from prompting about this table.
                ProjectExplorerCommandFacade.currentTable.Downloaded = DateTime.Now;
                ProjectExplorerCommandFacade.currentTable.Updated = ProjectExplorerCommandFacade.currentTable.Downloaded;
                SaveProject(ProjectExplorerCommandFacade.currentProject);
            }

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Menu table automatic import activate
        /// </summary>
        /// <param name="sender">
        /// The object which fired the event.
        /// </param>
        /// <param name="e">
        /// The System.EventArgs that provides the event data.
        /// </param>
        private static void MenuTableAutoImportActivate(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            // Flips AutomaticImport. Turning it on starts the table's import with AutomaticUpload
            // as the callback; turning it off stops it and waits until it has stopped.
            ProjectExplorerCommandFacade.currentTable.AutomaticImport = !ProjectExplorerCommandFacade.currentTable.AutomaticImport;
            if (ProjectExplorerCommandFacade.currentTable.AutomaticImport)
            {
                ProjectExplorerCommandFacade.currentTable.StartAutomaticImport(AutomaticUpload);
            }
            else
            {
                ProjectExplorerCommandFacade.currentTable.StopAutomaticImport();
                ProjectExplorerCommandFacade.currentTable.WaitForAutomaticImportStopped();
            }

            // The interval can only be changed while automatic import is off. UpdateMenu then sets
            // Checked and the other items from the table again.
            menuTableAutoImportInterval.Enabled = !ProjectExplorerCommandFacade.currentTable.AutomaticImport;
            mainMenuTableAutoImportInterval.Enabled = menuTableAutoImportInterval.Enabled;
            UpdateMenu(ProjectExplorerCommandFacade.currentTable);

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Menu table automatic import interval
        /// </summary>
        /// <param name="sender">
        /// The object which fired the event.
        /// </param>
        /// <param name="e">
        /// The System.EventArgs that provides the event data.
        /// </param>
        private static void MenuTableAutoImportInterval(object sender, EventArgs e)
        {
            // Import is stopped, and the call waits until it has stopped, before the dialog opens.
            // Cancel returns without calling StartAutomaticImport; OK stores the new interval and
            // then calls StartAutomaticImport.
            ProjectExplorerCommandFacade.currentTable.StopAutomaticImport();
            ProjectExplorerCommandFacade.currentTable.WaitForAutomaticImportStopped();

            InputIntegerDialog dialog = new InputIntegerDialog();
            dialog.SetInteger(ProjectExplorerCommandFacade.currentTable.AutomaticImportInterval);
            if (dialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;

            ProjectExplorerCommandFacade.currentTable.AutomaticImportInterval = dialog.GetInteger();

            ProjectExplorerCommandFacade.currentTable.StartAutomaticImport(AutomaticUpload);

            UpdateMenu(ProjectExplorerCommandFacade.currentTable);

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Menu project properties
        /// </summary>
        /// <param name="sender">
        /// The object which fired the event.
        /// </param>
        /// <param name="e">
        /// The System.EventArgs that provides the event data.
        /// </param>
        private static void MenuProjectProperties(object sender, EventArgs e)
        {
            // Hands the current project, with its name as title, to the Properties module and
            // shows the panel.
            Cursor.Current = Cursors.WaitCursor;
            IModule propertiesModule = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance("Properties");
            if (propertiesModule != null)
            {
                if (ProjectExplorerCommandFacade.currentProject != null)
                {
                    propertiesModule.Commands.Execute<object, string, bool>("Properties.SetProperty", ProjectExplorerCommandFacade.currentProject, ProjectExplorerCommandFacade.currentProject.Name);
                    propertiesModule.Commands.Execute<bool>("Properties.Show");
                }
            }

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Menu project open folder
        /// </summary>
        /// <param name="sender">
        /// The object which fired the event.
        /// </param>
        /// <param name="e">
        /// The System.EventArgs that provides the event data.
        /// </param>
        private static void MenuProjectOpenFolder(object sender, EventArgs e)
        {
            // Opens the project folder in Windows Explorer. The path is wrapped in quotes so that
            // spaces in the project name stay part of one argument.
            if (Directory.Exists(ProjectExplorerCommandFacade.currentProject.Path))
                System.Diagnostics.Process.Start("explorer.exe", "\"" + ProjectExplorerCommandFacade.currentProject.Path + "\"");
        }

        /// <summary>
        /// Updates the menu.
        /// </summary>
        /// <param name="selectedItem">
        /// The selected project, device or table, or null when nothing is selected.
        /// </param>
        internal static void UpdateMenu(object selectedItem)
        {
            // The selection drives the shared fields. A project clears device and table; a device
            // sets its project and clears the table; a table sets its device and that device's
            // project. Until CreateMainMenuItems has run, nothing is done.
            if (!ProjectExplorerCommandFacade.menuCreated)
            {
                return;
            }

            // With no selection, every selection-bound main-menu item is disabled and the view
            // gets no context menu. The current* fields keep their previous values.
            if (selectedItem == null)
            {
                ProjectExplorerCommandFacade.ProjectExplorer.SetContextMenu(null);
                mainMenuProjectProperties.Enabled = false;
                mainMenuProjectClose.Enabled = false;
                mainMenuProjectEdit.Enabled = false;
                mainMenuTableEdit.Enabled = false;
                mainMenuTableUpload.Enabled = false;
                mainMenuTableDownload.Enabled = false;
                mainMenuTableDelete.Enabled = false;
                mainMenuTableCopy.Enabled = false;
                mainMenuTablePaste.Enabled = false;
                mainMenuTableProperties.Enabled = false;
                mainMenuTableAutoImport.Enabled = false;
                mainMenuDeviceEdit.Enabled = false;
                mainMenuDeviceDelete.Enabled = false;
                mainMenuDeviceAdd.Enabled = false;
                mainMenuDeviceTablePaste.Enabled = false;
                mainMenuDeviceProperties.Enabled = false;
                mainMenuProjectOpenFolder.Enabled = false;
            }
            else
            {
                // GetType is compared for exact equality, so an instance of a subclass of Project,
                // Device or DeviceTable matches none of the three branches and changes nothing.
                if (selectedItem.GetType() == typeof(Project))
                {
                    ProjectExplorerCommandFacade.currentProject = (Project)selectedItem;
                    ProjectExplorerCommandFacade.currentDevice = null;
                    ProjectExplorerCommandFacade.currentTable = null;
                    mainMenuDeviceEdit.Enabled = false;
                    mainMenuDeviceDelete.Enabled = false;
                    mainMenuDeviceAdd.Enabled = false;
                    mainMenuDeviceTablePaste.Enabled = false;
                    mainMenuDeviceProperties.Enabled = false;
                    mainMenuProjectOpenFolder.Enabled = false;
                    mainMenuTableEdit.Enabled = false;
                    mainMenuTableUpload.Enabled = false;
                    mainMenuTableDownload.Enabled = false;
                    mainMenuTableDelete.Enabled = false;
                    mainMenuTableCopy.Enabled = false;
                    mainMenuTablePaste.Enabled = false;
                    mainMenuTableProperties.Enabled = false;
                    mainMenuTableAutoImport.Enabled = false;

                    // For a project, device add and project edit, close and properties are
                    // enabled. Open folder copies the state of the context item, which is created
                    // enabled.
                    ProjectExplorerCommandFacade.menuDeviceAdd.Enabled = true;
                    mainMenuDeviceAdd.Enabled = ProjectExplorerCommandFacade.menuDeviceAdd.Enabled;
                    ProjectExplorerCommandFacade.menuProjectProperties.Enabled = true;
                    ProjectExplorerCommandFacade.menuProjectClose.Enabled = true;
                    ProjectExplorerCommandFacade.menuProjectEdit.Enabled = true;
                    mainMenuProjectProperties.Enabled = ProjectExplorerCommandFacade.menuProjectProperties.Enabled;
                    mainMenuProjectClose.Enabled = ProjectExplorerCommandFacade.menuProjectClose.Enabled;
                    mainMenuProjectEdit.Enabled = ProjectExplorerCommandFacade.menuProjectEdit.Enabled;
                    mainMenuProjectOpenFolder.Enabled = ProjectExplorerCommandFacade.menuProjectOpenFolder.Enabled;
                    ProjectExplorerCommandFacade.ProjectExplorer.SetContextMenu(ProjectExplorerCommandFacade.contextMenuProject);

                    // The properties panel is pointed at the project but not shown;
                    // MenuProjectProperties shows it.
                    IModule propertiesModule = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance("Properties");
                    if (propertiesModule != null)
                    {
                        propertiesModule.Commands.Execute<object, string, bool>("Properties.SetProperty", ProjectExplorerCommandFacade.currentProject, ProjectExplorerCommandFacade.currentProject.Name);
                    }
                }
                else if (selectedItem.GetType() == typeof(Device))
                {
                    ProjectExplorerCommandFacade.currentDevice = (Device)selectedItem;
                    ProjectExplorerCommandFacade.currentProject = ProjectExplorerCommandFacade.currentDevice.Project;
                    ProjectExplorerCommandFacade.currentTable = null;
                    // Whether paste is allowed depends on the clipboard and on whether
                    // currentDevice has a table of the same name under auto import, so it is
                    // checked again on every device or table selection.
                    ProjectExplorerCommandFacade.UpdatePasteMenu();
                    ProjectExplorerCommandFacade.menuDeviceEdit.Enabled = true;
                    ProjectExplorerCommandFacade.menuDeviceDelete.Enabled = true;
                    ProjectExplorerCommandFacade.menuDeviceProperties.Enabled = true;
                    mainMenuDeviceEdit.Enabled = ProjectExplorerCommandFacade.menuDeviceEdit.Enabled;
                    mainMenuDeviceDelete.Enabled = ProjectExplorerCommandFacade.menuDeviceDelete.Enabled;
                    mainMenuDeviceProperties.Enabled = ProjectExplorerCommandFacade.menuDeviceProperties.Enabled;
                    mainMenuDeviceAdd.Enabled = true;
                    mainMenuTableEdit.Enabled = false;
                    mainMenuTableUpload.Enabled = false;
                    mainMenuTableDownload.Enabled = false;
                    mainMenuTableDelete.Enabled = false;
                    mainMenuTableCopy.Enabled = false;
                    mainMenuTablePaste.Enabled = false;
                    mainMenuTableProperties.Enabled = false;
                    mainMenuTableAutoImport.Enabled = false;
                    // The table items, the auto-import sub-items included, are disabled while a
                    // device is selected.
                    mainMenuTableAutoImportActive.Enabled = false;
                    mainMenuTableAutoImportInterval.Enabled = false;
                    ProjectExplorerCommandFacade.ProjectExplorer.SetContextMenu(ProjectExplorerCommandFacade.contextMenuDevice);

                    IModule propertiesModule = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance("Properties");
                    if (propertiesModule != null)
                    {
                        propertiesModule.Commands.Execute<object, string, bool>("Properties.SetProperty", ProjectExplorerCommandFacade.currentDevice, ProjectExplorerCommandFacade.currentDevice.HostName);
                    }
                }
                else if (selectedItem.GetType() == typeof(DeviceTable))
                {
                    ProjectExplorerCommandFacade.currentTable = (DeviceTable)selectedItem;
                    ProjectExplorerCommandFacade.currentDevice = ProjectExplorerCommandFacade.currentTable.Device;
                    ProjectExplorerCommandFacade.currentProject = ProjectExplorerCommandFacade.currentDevice.Project;
                    ProjectExplorerCommandFacade.UpdatePasteMenu();
                    // The device items stay enabled for a table because currentDevice has just
                    // been set to the table's device.
                    mainMenuDeviceEdit.Enabled = true;
                    mainMenuDeviceDelete.Enabled = true;
                    mainMenuDeviceProperties.Enabled = true;
                    mainMenuTableProperties.Enabled = true;
                    mainMenuTableEdit.Enabled = true;
                    mainMenuTableAutoImport.Enabled = true;
                    mainMenuTableAutoImportActive.Enabled = true;
                    ProjectExplorerCommandFacade.ProjectExplorer.SetContextMenu(ProjectExplorerCommandFacade.contextMenuTable);

                    ProjectExplorerCommandFacade.menuTableAutoImportActive.Checked = ProjectExplorerCommandFacade.currentTable.AutomaticImport;
                    mainMenuTableAutoImportActive.Checked = ProjectExplorerCommandFacade.menuTableAutoImportActive.Checked;
                    // An obsolete table can only be deleted: delete is on, while download, upload
                    // and auto import are off. The delete items are enabled from nowhere else in
                    // this method.
                    if (ProjectExplorerCommandFacade.currentTable.Obsolete)
                    {
                        ProjectExplorerCommandFacade.menuTableDelete.Enabled = true;
                        ProjectExplorerCommandFacade.menuTableDownload.Enabled = false;
                        ProjectExplorerCommandFacade.menuTableUpload.Enabled = false;
                        ProjectExplorerCommandFacade.menuTableAutoImport.Enabled = false;
                        mainMenuTableDelete.Enabled = ProjectExplorerCommandFacade.menuTableDelete.Enabled;
                        mainMenuTableDownload.Enabled = ProjectExplorerCommandFacade.menuTableDownload.Enabled;
                        mainMenuTableUpload.Enabled = ProjectExplorerCommandFacade.menuTableUpload.Enabled;
                        mainMenuTableAutoImport.Enabled = ProjectExplorerCommandFacade.menuTableAutoImport.Enabled;
                    }
                    else
                    {
                        // While auto import is checked, upload and copy are off. Otherwise upload
                        // follows device availability and copy is on; for example, an available
                        // device with import off enables upload, while an offline one disables it.
                        if (ProjectExplorerCommandFacade.menuTableAutoImportActive.Checked || mainMenuTableAutoImportActive.Checked)
                        {
                            ProjectExplorerCommandFacade.menuTableUpload.Enabled = false;
                            ProjectExplorerCommandFacade.menuTableCopy.Enabled = false;
                            mainMenuTableUpload.Enabled = ProjectExplorerCommandFacade.menuTableUpload.Enabled;
                            mainMenuTableCopy.Enabled = ProjectExplorerCommandFacade.menuTableCopy.Enabled;
                        }
                        else
                        {
                            ProjectExplorerCommandFacade.menuTableUpload.Enabled = ProjectExplorerCommandFacade.currentDevice.Available;
                            ProjectExplorerCommandFacade.menuTableCopy.Enabled = true;
                            mainMenuTableUpload.Enabled = ProjectExplorerCommandFacade.menuTableUpload.Enabled;
                            mainMenuTableCopy.Enabled = ProjectExplorerCommandFacade.menuTableCopy.Enabled;
                        }

                        ProjectExplorerCommandFacade.menuTableDelete.Enabled = false;
                        mainMenuTableDelete.Enabled = ProjectExplorerCommandFacade.menuTableDelete.Enabled;

                        // A read-only table can still be uploaded from the device, but it cannot
                        // be downloaded to it or auto-imported.
                        if (ProjectExplorerCommandFacade.currentTable.ReadOnly)
                        {
                            ProjectExplorerCommandFacade.menuTableDownload.Enabled = false;
                            ProjectExplorerCommandFacade.menuTableAutoImport.Enabled = false;
                            mainMenuTableDownload.Enabled = ProjectExplorerCommandFacade.menuTableDownload.Enabled;
                            mainMenuTableAutoImport.Enabled = ProjectExplorerCommandFacade.menuTableAutoImport.Enabled;
                        }
                        else
                        {
                            // Download is off while auto import is checked; otherwise it follows
                            // device availability.
                            if (ProjectExplorerCommandFacade.menuTableAutoImportActive.Checked || mainMenuTableAutoImportActive.Checked)
                            {
                                ProjectExplorerCommandFacade.menuTableDownload.Enabled = false;
                                mainMenuTableDownload.Enabled = ProjectExplorerCommandFacade.menuTableDownload.Enabled;
                            }
                            else
                            {
                                ProjectExplorerCommandFacade.menuTableDownload.Enabled = ProjectExplorerCommandFacade.currentDevice.Available;
                                mainMenuTableDownload.Enabled = ProjectExplorerCommandFacade.menuTableDownload.Enabled;
                            }

                            // Auto import is offered only when at least one field is marked Index.
                            // AutomaticUpload uses those fields to build its per-row delete
                            // conditions.
                            if (ProjectExplorerCommandFacade.currentTable.fields.FindAll(p => p.Index).Count > 0)
                            {
                                ProjectExplorerCommandFacade.menuTableAutoImport.Enabled = true;
                                mainMenuTableAutoImport.Enabled = ProjectExplorerCommandFacade.menuTableAutoImport.Enabled;
                            }
                            else
                            {
                                ProjectExplorerCommandFacade.menuTableAutoImport.Enabled = false;
                                mainMenuTableAutoImport.Enabled = ProjectExplorerCommandFacade.menuTableAutoImport.Enabled;
                            }

                            // The interval item is enabled only while auto import is unchecked,
                            // the same rule MenuTableAutoImportActivate applies.
                            ProjectExplorerCommandFacade.menuTableAutoImportInterval.Enabled = !ProjectExplorerCommandFacade.menuTableAutoImportActive.Checked;
                            mainMenuTableAutoImportInterval.Enabled = ProjectExplorerCommandFacade.menuTableAutoImportInterval.Enabled;
                        }
                    }

                    IModule propertiesModule = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance("Properties");
                    if (propertiesModule != null)
                    {
                        propertiesModule.Commands.Execute<object, string, bool>("Properties.SetProperty", ProjectExplorerCommandFacade.currentTable, ProjectExplorerCommandFacade.currentTable.Name);
                    }
                }
            }
        }

        #endregion // Project explorer menu functions

        #region Support functions

        /// <summary>
        /// Logs the specified message.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        internal static void Log(string message)
        {
            // Passes the message to the Logger module when it is loaded; otherwise the message is
            // dropped.
            IModule loggerPlugin = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance("Logger");
            if (loggerPlugin != null)
            {
                loggerPlugin.Commands.Execute<string, bool>("Logger.Log", message);
            }
        }

        /// <summary>
        /// Saves the project model.
        /// </summary>
        /// <param name="project">
        /// The project.
        /// </param>
        internal static void SaveProject(Project project)
        {
            // Writes the project's Properties.xml into root + name, then, for each device, a
            // Properties.xml in its GUID subfolder and an empty file named after its host name.
            // For a project Line1 with one device this gives Line1\Properties.xml,
            // Line1\<guid>\Properties.xml and Line1\<guid>\<host>.txt. Any exception stops the
            // rest of the save and is only shown in a message box.
            try
            {
                // Project
                string directoryPath = projectPath + project.Name;
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                    PermissionController controller = new PermissionController(directoryPath);
                    controller.Allow(FileSystemRights.FullControl);
                }

                XmlWriterSettings xmlSettings = new XmlWriterSettings();
                // NewLineHandling.Entitize writes line breaks inside values as character entities,
                // so values with several lines, such as descriptions, keep their line breaks when
                // read back.
                xmlSettings.NewLineHandling = NewLineHandling.Entitize;
                XmlSerializer serializer = new XmlSerializer(typeof(Project));

                // XmlWriter.Create overwrites an existing file. The using block closes the writer
                // before the next file is written.
                using (XmlWriter writer = XmlWriter.Create(directoryPath + "\\Properties.xml", xmlSettings))
                {
                    serializer.Serialize(writer, project);
                }

                // Devices
                foreach (Device device in project.Devices.ToArray())
                {
                    directoryPath = projectPath + project.Name + "\\" + device.GUID;
                    if (!Directory.Exists(directoryPath))
                    {
                        Directory.CreateDirectory(directoryPath);
                        PermissionController controller = new PermissionController(directoryPath);
                        controller.Allow(FileSystemRights.FullControl);
                        // Database is set only when this call creates the folder; an existing
                        // folder keeps whatever Database value the device already holds.
                        device.Database = directoryPath + "\\Data.accdb";
                    }

                    serializer = new XmlSerializer(typeof(Device));
                    using (XmlWriter writer = XmlWriter.Create(directoryPath + "\\Properties.xml", xmlSettings))
                    {
                        serializer.Serialize(writer, device);
                    }

                    PermissionController devicePropertiesController = new PermissionController(directoryPath + "\\Properties.xml");
                    devicePropertiesController.Allow(FileSystemRights.FullControl);
                    // Every *.txt file in the device folder is deleted first, so after a host-name
                    // change only the new name's file remains. A failure here is shown, and the
                    // save goes on.
                    try
                    {
                        FileInfo[] files = new DirectoryInfo(directoryPath).GetFiles("*.txt");
                        foreach (FileInfo file in files)
                        {
                            file.Delete();
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBoxManager.Register();
                        MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK);
                        MessageBoxManager.Unregister();
                    }

                    // File.Create creates the file, or truncates it to zero bytes if it exists,
                    // and it is closed at once. Only the file's name carries information.
                    FileStream fs = File.Create(directoryPath + "\\" + device.HostName + ".txt");
                    fs.Close();
                    PermissionController hostNameFileController = new PermissionController(directoryPath + "\\" + device.HostName + ".txt");
                    hostNameFileController.Allow(FileSystemRights.FullControl);
                }

                // This runs on the last value of directoryPath: the last device's folder, or the
                // project folder when the project has no devices.
                PermissionController propertiesController = new PermissionController(directoryPath + "\\Properties.xml");
                propertiesController.Allow(FileSystemRights.FullControl);
            }
            catch (Exception ex)
            {
                MessageBoxManager.Register();
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK);
                MessageBoxManager.Unregister();
            }
        }

        /// <summary>
        /// Loads the project.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <returns>
        /// The loaded project.
        /// </returns>
        internal static Project LoadProject(string name)
        {
            // Reads root + name\Properties.xml. If anything fails, a blank Project carrying only
            // the name is used, so a missing or unreadable file never stops the load. On success,
            // Path and Name are set from the folder and override the stored values.
            Project project = null;
            string path = projectPath + name;
            XmlSerializer serializer = null;
            StreamReader reader = null;

            try
            {
                // Project
                serializer = new XmlSerializer(typeof(Project));
                reader = new StreamReader(path + "\\Properties.xml");
                project = (Project)serializer.Deserialize(reader);
                reader.Close();
                project.Path = path;
                project.Name = name;
            }
            catch (Exception ex)
            {
                if (reader != null)
                {
                    reader.Close();
                }

                project = new Project();
                project.Name = name;
            }

            // The device list is rebuilt from the subfolders and replaces any list read from the
            // project file. Each subfolder's Properties.xml becomes a Device whose GUID is the
            // folder name, and its Project and each table's Device back-reference are set here.
            try
            {
                // Devices
                string[] dirs = Directory.GetDirectories(path);
                project.Devices = new List<Device>();
                foreach (string deviceDirectory in dirs)
                {
                    serializer = new XmlSerializer(typeof(Device));
                    reader = new StreamReader(deviceDirectory + "\\Properties.xml");
                    Device device = (Device)serializer.Deserialize(reader);
                    reader.Close();
                    device.Project = project;
                    device.GUID = System.IO.Path.GetFileName(deviceDirectory);
                    project.Devices.Add(device);
                    foreach (DeviceTable table in device.Tables)
                    {
                        table.Device = device;
                    }
                }

                return project;
            }
            catch (Exception ex)
            {
                // A failure in any device folder stops reading the remaining ones. The project is
                // returned with the devices read so far.
                if (reader != null)
                {
                    reader.Close();
                }

                return project;
            }
        }

        /// <summary>
        /// Called when [UPNP device added].
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="upnpDevice">
        /// The device that UPnP found.
        /// </param>
        internal static void OnUPnPDeviceAdded(object sender, Device upnpDevice)
        {
            // Only the current project is searched, matching on IP address. The first match is
            // marked available, takes every identity field from the UPnP record, and has its
            // tables read again. The project is saved even when no device matched.
            if (ProjectExplorerCommandFacade.currentProject == null)
            {
                return;
            }

            foreach (Device device in ProjectExplorerCommandFacade.currentProject.Devices)
            {
                if (device.IpAddress == upnpDevice.IpAddress)
                {
                    device.Available = true;
                    device.Application = upnpDevice.Application;
                    device.ApplicationVersion = upnpDevice.ApplicationVersion;
                    device.SerialNumber = upnpDevice.SerialNumber;
                    device.IpAddress = upnpDevice.IpAddress;
                    device.ManuafacturerName = upnpDevice.ManuafacturerName;
                    device.ManuafacturerURL = upnpDevice.ManuafacturerURL;
                    device.Type = upnpDevice.Type;
                    device.UniqueDeviceName = upnpDevice.UniqueDeviceName;
                    device.HostName = upnpDevice.HostName;
                    GetTablesStructure(device);
                    ProjectExplorerCommandFacade.ProjectExplorer.UpdateTables(device);
                    ProjectExplorerCommandFacade.ProjectExplorer.UpdateDevice(device);
                    break;
                }
            }

            SaveProject(ProjectExplorerCommandFacade.currentProject);
        }

        /// <summary>
        /// Called when [UPNP device removed].
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="upnpDevice">
        /// The device that UPnP lost.
        /// </param>
        internal static void OnUPnPDeviceRemoved(object sender, Device upnpDevice)
        {
            // Matches on UniqueDeviceName rather than IP, searches only the current project, and
            // only marks the first match unavailable. Nothing is saved.
            if (ProjectExplorerCommandFacade.currentProject == null)
            {
                return;
            }

            foreach (Device device in ProjectExplorerCommandFacade.currentProject.Devices)
            {
                if (device.UniqueDeviceName == upnpDevice.UniqueDeviceName)
                {
                    device.Available = false;
                    ProjectExplorerCommandFacade.ProjectExplorer.UpdateDevice(device);
                    return;
                }
            }
        }

        /// <summary>
        /// Automatics the upload.
        /// </summary>
        /// <param name="deviceTable">
        /// The device table.
        /// </param>
        /// <returns>
        /// true on success
        /// </returns>
        internal static bool AutomaticUpload(DeviceTable deviceTable)
        {
            // Passed to StartAutomaticImport as the callback. It holds the project lock for the
            // whole run, the same lock MenuProjectEdit takes while it renames the project folder.
            // Flow: pull the device's rows into the local table, then delete each pulled row on
            // the device, keyed by its Index fields.
            lock (deviceTable.Device.Project)
            {
                IModule deviceComPlugin = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance("DeviceCom");
                if (deviceComPlugin != null)
                {
                    if (deviceComPlugin.Commands.CanExecute("DeviceCom.UploadTableData"))
                    {
                        // UploadConditionType NONE on every field means the pull carries no field
                        // conditions. Success is judged from the return code of UpdateTableData
                        // below.
                        foreach (DeviceField field in deviceTable.fields)
                        {
                            field.UploadConditionType = ConditionType.NONE;
                        }

                        DataTable dt = DatabaseFactory.GetDataTable(deviceTable);
                        deviceComPlugin.Commands.Execute<Device, DataTable, DeviceTable, bool>("DeviceCom.UploadTableData", deviceTable.Device, dt, deviceTable);

                        // The third argument is true here, whereas Paste and the manual upload
                        // pass false.
                        int ret = DatabaseFactory.UpdateTableData(deviceTable.Device, dt, true);
                        // 0 continues. 3022 shows the MSG_DUPLICATE_KEY message and any other code
                        // shows the numbered error, and both return false. The messages run
                        // through ProjectExplorer.Invoke on the view's thread, after the main
                        // window has been restored and brought to the front.
                        switch (ret)
                        {
                            case 3022:
                                if (ProjectExplorer != null)
                                {
                                    ProjectExplorer.Invoke(new Action(() =>
                                    {
                                        IntPtr hWnd = Process.GetCurrentProcess().MainWindowHandle;
                                        ShowWindowAsync(new HandleRef(null, hWnd), SW_RESTORE);
                                        SetForegroundWindow(hWnd);
                                        MessageBoxManager.Register();
                                        MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_DUPLICATE_KEY"), deviceTable.Device.HostName, deviceTable.Name, Environment.NewLine), ProjectExplorerCommandFacade.Plugin.Localize("MSG_UPDATE_TABLE_AUTOUPLOAD"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        MessageBoxManager.Unregister();
                                    }));
                                }

                                return false;

                            default:
                                if (ProjectExplorer != null)
                                {
                                    ProjectExplorer.Invoke(new Action(() =>
                                    {
                                        IntPtr hWnd = Process.GetCurrentProcess().MainWindowHandle;
                                        ShowWindowAsync(new HandleRef(null, hWnd), SW_RESTORE);
                                        SetForegroundWindow(hWnd);
                                        MessageBoxManager.Register();
                                        MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_ERROR_NUMBER"), ret.ToString()), string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_UPDATE_TABLE"), deviceTable.Device.HostName, deviceTable.Name, Environment.NewLine), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        MessageBoxManager.Unregister();
                                    }));
                                }

                                return false;

                            case 0:
                                break;
                        }

                        // Uploaded is stamped only after the local write returned 0, before the
                        // rows are deleted on the device.
                        deviceTable.Uploaded = DateTime.Now;

                        foreach (DeviceField field in deviceTable.fields)
                        {
                            field.DeleteConditionType = ConditionType.EQ;
                        }

                        // Rows are identified on the device by the fields marked Index, or by all
                        // fields if none is marked. For example, with fields Id (Index), Name and
                        // Qty, each pulled row deletes the device record whose Id equals that
                        // row's Id; with no Index field, the match is on Id, Name and Qty
                        // together.
                        List<DeviceField> deleteFields = deviceTable.fields.FindAll(p => p.Index);
                        if (deleteFields.Count == 0)
                        {
                            deleteFields = deviceTable.fields;
                        }

                        foreach (DataRow row in dt.Rows)
                        {
                            foreach (DeviceField field in deleteFields)
                            {
                                field.DeleteConditionType = ConditionType.EQ;
                                // Weight fields are matched by the Weight object deserialized from
                                // the row's <Ident>_raw column, not by its displayed value.
                                if (field.DataTypeIEC == DataTypeIEC.WEIGHT)
                                {
                                    string rawWeight = (string)row[field.Ident + "_raw"];
                                    Weight weight = Serialize.XmlDeserializeFromString<Weight>(rawWeight);
                                    field.DeleteConditionValue = weight;
                                }
                                else
                                {
                                    field.DeleteConditionValue = row[field.Ident];
                                }
                            }

                            // DeleteTableData is called once for each pulled row. The first
                            // failure returns false, so later rows stay on the device, and
                            // MSG_DB_LOCKED is shown only when the database is locked.
                            if (deviceComPlugin.Commands.CanExecute("DeviceCom.DeleteTableData"))
                            {
                                if (!deviceComPlugin.Commands.Execute<Device, DeviceTable, bool>("DeviceCom.DeleteTableData", deviceTable.Device, deviceTable))
                                {
                                    if (deviceTable.Device.Status == CommunicationStatus.DbLocked)
                                    {
                                        if (ProjectExplorer != null)
                                        {
                                            ProjectExplorer.Invoke(new Action(() =>
                                            {
                                                IntPtr hWnd = Process.GetCurrentProcess().MainWindowHandle;
                                                ShowWindowAsync(new HandleRef(null, hWnd), SW_RESTORE);
                                                SetForegroundWindow(hWnd);
                                                MessageBoxManager.Register();
                                                MessageBox.Show(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_DB_LOCKED"), deviceTable.Device.HostName, deviceTable.Name), ProjectExplorerCommandFacade.Plugin.Localize("MSG_UPDATE_TABLE_AUTOUPLOAD"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                MessageBoxManager.Unregister();
                                            }));
                                        }
                                    }

                                    return false;
                                }
                            }
                        }
                    }
                }

                // Also returns true when DeviceCom or its UploadTableData command is missing,
                // since nothing was attempted.
                return true;
            }
        }

        /// <summary>
        /// Updates the paste menu.
        /// </summary>
        internal static void UpdatePasteMenu()
        {
            // All four paste items, two in the context menus and two in the main menu, change
            // together. They are enabled only when the clipboard holds a GenericTable and
            // currentDevice has no table of the same name under auto import.
            if (!ProjectExplorerCommandFacade.menuCreated)
            {
                return;
            }

            DataObject data = (DataObject)Clipboard.GetDataObject();
            if (data == null)
            {
                menuTablePaste.Enabled = false;
                menuDeviceTablePaste.Enabled = false;
                mainMenuDeviceTablePaste.Enabled = false;
                mainMenuTablePaste.Enabled = false;
                // In each case that disables paste without a table under auto import, the host
                // status line is cleared.
                ShowStatus(string.Empty);
            }
            else if (data.GetDataPresent(typeof(GenericTable).ToString()))
            {
                GenericTable clipboardTable = (GenericTable)data.GetData(typeof(GenericTable).ToString());
                if (clipboardTable == null)
                {
                    menuTablePaste.Enabled = false;
                    menuDeviceTablePaste.Enabled = false;
                    mainMenuDeviceTablePaste.Enabled = false;
                    mainMenuTablePaste.Enabled = false;
                    ShowStatus(string.Empty);
                    return;
                }

                // With no current device, or no table of the same name, there is nothing to
                // protect, so paste is enabled.
                DeviceTable table = ProjectExplorerCommandFacade.currentDevice == null ? null : ProjectExplorerCommandFacade.currentDevice.Tables.Find(p => p.Name == clipboardTable.Name);
                if (table != null)
                {
                    if (table.AutomaticImport)
                    {
                        menuTablePaste.Enabled = false;
                        menuDeviceTablePaste.Enabled = false;
                        mainMenuDeviceTablePaste.Enabled = false;
                        mainMenuTablePaste.Enabled = false;

                        return;
                    }
                }

                menuTablePaste.Enabled = true;
                menuDeviceTablePaste.Enabled = true;
                mainMenuDeviceTablePaste.Enabled = true;
                mainMenuTablePaste.Enabled = true;
            }
            else
            {
                menuTablePaste.Enabled = false;
                menuDeviceTablePaste.Enabled = false;
                mainMenuDeviceTablePaste.Enabled = false;
                mainMenuTablePaste.Enabled = false;
                ShowStatus(string.Empty);
            }
        }

        /// <summary>
        /// Gets the online device.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <returns>
        /// Device class instance
        /// </returns>
        private static Device GetOnlineDevice(Device device)
        {
            // Returns whatever the UPnP module's command gives for the device, or null when no
            // UPnP module is loaded. Callers treat null as offline.
            IModule upnpModule = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance("UPnP");
            if (upnpModule != null)
            {
                Device onlineDevice = upnpModule.Commands.Execute<Device, Device>("UPnP.GetUPnPDeviceByIpAddressOrUniqueId", device);
                return onlineDevice;
            }

            return null;
        }

        /// <summary>
        /// Shows the device properties.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        private static void ShowDeviceProperties(Device device)
        {
            // Points the properties panel at the device, with its host name as title, without
            // showing the panel.
            IModule propertiesModule = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance("Properties");
            if (propertiesModule != null)
            {
                propertiesModule.Commands.Execute<object, string, bool>("Properties.SetProperty", device, device.HostName);
            }
        }

        /// <summary>
        /// Shows the project properties.
        /// </summary>
        /// <param name="project">
        /// The project.
        /// </param>
        private static void ShowProjectProperties(Project project)
        {
            // Points the properties panel at the project, with its name as title, without showing
            // the panel.
            IModule propertiesModule = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance("Properties");
            if (propertiesModule != null)
            {
                propertiesModule.Commands.Execute<object, string, bool>("Properties.SetProperty", project, project.Name);
            }
        }

        /// <summary>
        /// Shows the status.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        private static void ShowStatus(string message)
        {
            // Passes the text to the Host module's ShowStatus command. An empty string clears the
            // status.
            IModule moduleHost = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance("Host");
            if (moduleHost != null)
            {
                moduleHost.Commands.Execute<string, bool>("Host.ShowStatus", message);
                moduleHost.Commands.Execute<string, bool>("Host.ShowStatus", message);
            }
        }

        /// <summary>
        /// Gets the tables structure.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        private static void GetTablesStructure(Device device)
        {
            // OPCLicense is set to true before the query and cleared only when DeviceCom reports
            // NoOPCLicense. InvalidEndPoint marks the device unavailable, and other statuses leave
            // both flags alone. UpdateTableSchema then runs whenever GetTables was called, so the
            // local database follows the table list.
            IModule deviceComPlugin = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance("DeviceCom");
            if (deviceComPlugin != null)
            {
                if (deviceComPlugin.Commands.CanExecute("DeviceCom.GetTables"))
                {
                    device.OPCLicense = true;
                    deviceComPlugin.Commands.Execute<Device, bool>("DeviceCom.GetTables", device);
                    switch (device.Status)
                    {
                        case CommunicationStatus.NoOPCLicense:
                            device.OPCLicense = false;
                            break;

                        case CommunicationStatus.InvalidEndPoint:
                            device.Available = false;
                            break;

                        case CommunicationStatus.ApplicationNotFound:
                            break;
                    }

                    DatabaseFactory.UpdateTableSchema(device);
                }
            }
        }

        /// <summary>
        /// Closes the editor.
        /// </summary>
        /// <returns>
        /// A bool value indicating success.
        /// </returns>
        private static bool CloseEditor()
        {
            // Each module that offers CloseEditor is asked to close every table of every device in
            // currentProject, and the first refusal returns false. With no current project the
            // method returns true at once.
            if (ProjectExplorerCommandFacade.currentProject != null)
            {
                IModule editorPlugin = null;
                foreach (Lazy<IModule, IModuleAttribute> module in ProjectExplorerCommandFacade.ModuleHandler.ModuleList)
                {
                    string plugin = module.Metadata.ModuleName;
                    editorPlugin = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance(plugin);
                    if (editorPlugin != null)
                    {
                        if (editorPlugin.Commands.CanExecute(plugin + ".CloseEditor"))
                        {
                            foreach (Device device in ProjectExplorerCommandFacade.currentProject.Devices)
                            {
                                foreach (DeviceTable table in device.Tables)
                                {
                                    if (!editorPlugin.Commands.Execute<DeviceTable, bool>(plugin + ".CloseEditor", table))
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Closes the project.
        /// </summary>
        /// <returns>
        /// A bool value indicating success.
        /// </returns>
        private static bool CloseProject()
        {
            // With no current project, returns true at once.
            if (ProjectExplorerCommandFacade.currentProject == null)
            {
                return true;
            }

            MessageCheckBox dlg;
            DialogResult result;
            foreach (Device device in ProjectExplorerCommandFacade.currentProject.Devices)
            {
                // Only devices that are available and licensed are checked. For each of their
                // non-obsolete tables changed since the last download (Downloaded earlier than
                // Updated, as after a paste), the user is prompted.
                if (!(device.Available && device.OPCLicense))
                {
                    continue;
                }

                foreach (DeviceTable table in device.Tables)
                {
                    if ((table.Downloaded < table.Updated) && !table.Obsolete)
                    {
                        dlg = new MessageCheckBox(string.Format(ProjectExplorerCommandFacade.Plugin.Localize("MSG_NOT_DOWNLOADED"), table.Name, ProjectExplorerCommandFacade.currentProject.Name, device.HostName), ProjectExplorerCommandFacade.Plugin.Localize("CAP_PROJECT_CLOSE"), ProjectExplorerCommandFacade.Plugin.Localize("MSG_DONTSHOW_DWONLOADDIALOG"));
                        result = dlg.ShowDialog();
                        // Cancel stops the close. Ignore sets Updated back to Downloaded so the
                        // table is not reported again. Any other result continues without change.
                        if (result == DialogResult.Cancel)
                        {
                            return false;
                        }

                        if (result == DialogResult.Ignore)
                        {
                            table.Updated = table.Downloaded;
                        }
                    }
                }
            }

            // Automatic import is stopped and the project is saved before the subscriptions and
            // the model entries are removed.
            ProjectExplorerCommandFacade.currentProject.StopAutomaticImport();

            SaveProject(ProjectExplorerCommandFacade.currentProject);

            IModule upnpModule = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance("UPnP");
            if (upnpModule != null)
            {
                // Both UPnP subscriptions are removed on every project close, even while other
                // projects stay open.
                upnpModule.Commands.Execute<UPnPDeviceRemovedEventHandler, bool>("UPnP.RemoveSubscriptionRemoved", ProjectExplorerCommandFacade.OnUPnPDeviceRemoved);
                upnpModule.Commands.Execute<UPnPDeviceAddedEventHandler, bool>("UPnP.RemoveSubscriptionAdded", ProjectExplorerCommandFacade.OnUPnPDeviceAdded);
            }

            // The project leaves the list and the view. Only when no project remains are the
            // properties panel hidden, the project context menu cleared and the menus reset; while
            // others remain, currentProject still points at the closed project.
            ProjectExplorerCommandFacade.currentProjects.Remove(ProjectExplorerCommandFacade.currentProject);
            ProjectExplorerCommandFacade.ProjectExplorer.CloseProject(ProjectExplorerCommandFacade.currentProject);
            if (ProjectExplorerCommandFacade.currentProjects.Count == 0)
            {
                IModule propertiesModule = ProjectExplorerCommandFacade.ModuleHandler.GetModuleInstance("Properties");
                if (propertiesModule != null)
                {
                    if (propertiesModule.Commands.CanExecute("Properties.Hide"))
                    {
                        propertiesModule.Commands.Execute<bool>("Properties.Hide");
                    }
                }

                ProjectExplorerCommandFacade.contextMenuProject.Items.Clear();
                ProjectExplorerCommandFacade.UpdateMenu(null);
                ProjectExplorerCommandFacade.currentProject = null;
            }

            return true;
        }
        #endregion
    }
}
