/*
 * Drives the Project Explorer in the running host as a user does: each test selects tree nodes,
 * clicks menu items by name and answers the modal dialogs they open, then checks the tree, the
 * objects tagged on its nodes and the project folders on disk. Click and ClickAnd run the click on
 * the UI thread while a form timer gives each newly shown modal dialog the next answer in turn.
 * OnlineDevice builds a project whose device runs on a started indicator process and has a
 * filtered upload done. Every project made here is named with a 6- prefix, so Dispose can close
 * those projects, delete their folders and stop the indicators the test started.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Plugin.Common;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Project Explorer's jobs, run by clicking its menu items in the running host. Modal
    /// dialogs are answered by a UI timer that hands each newly opened dialog to the next answer.
    /// Stand-in indicators (bin/stubs/Indicator.exe) give devices their tables.
    /// </summary>
    [Collection("Host")]
    public class ProjectExplorerTests : IDisposable
    {
        /// <summary>
        /// Root folder of the saved projects; each project is a folder under it named after the
        /// project, and Saved reads its files from there.
        /// </summary>
        private static readonly string Projects = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Ixtera", "QuadeNor", "Projects");
        private readonly HostFixture host;
        /// <summary>
        /// Indicator processes started by this test, all stopped in Dispose.
        /// </summary>
        private readonly List<Process> indicators = new List<Process>();

        public ProjectExplorerTests(HostFixture host)
        {
            this.host = host;
            // The fixture only waits for the main form, so each test also waits, 30 s at most,
            // until a dock content named ProjectExplorer exists.
            WaitUntil(() => host.Run(() => host.Form.GetDockPanel().Contents.OfType<DockContent>().Any(c => c.Name == "ProjectExplorer")));
        }

        public void Dispose()
        {
            // The top-level nodes with the 6- prefix are first copied into a list on the UI
            // thread, since closing a project changes the node collection being walked.
            foreach (TreeNode node in host.Run(() => Tree.Nodes.Cast<TreeNode>().Where(n => n.Text.StartsWith("6-")).ToList()))
            {
                Select(node.Tag);
                // ClickAnd and not Click: a close that opens a dialog gets the default Abort and a
                // nonzero count, which must not fail the cleanup.
                ClickAnd("MenuProjectClose1");
            }
            // Folders are removed even for projects no longer in the tree, such as ones already
            // closed by the test.
            foreach (string folder in Directory.GetDirectories(Projects, "6-*"))
            {
                Directory.Delete(folder, true);
            }
            // StopIndicator kills a process that is still running and then waits for it to exit.
            indicators.ForEach(HostFixture.StopIndicator);
        }

        private TreeView Tree
        {
            // This is read without Run, so callers must already be on the UI thread, as Nodes,
            // Select, Menu and Dispose are when they use it.
            get { return (TreeView)host.Form.GetDockPanel().Contents.OfType<DockContent>().Single(c => c.Name == "ProjectExplorer").Controls["treeViewProject"]; }
        }

        private DockContent Panel
        {
            // Unlike Tree, this wraps its own Run, so the test thread can read it; Single fails
            // unless exactly one Properties content exists.
            get { return host.Run(() => host.Form.GetDockPanel().Contents.OfType<DockContent>().Single(c => c.Name == "Properties")); }
        }

        private List<TreeNode> Nodes()
        {
            return host.Run(() =>
            {
                var nodes = new List<TreeNode>();
                // add is declared as null first so the lambda can call itself; it walks the tree
                // depth-first, each parent before its children, into one flat list.
                Action<TreeNodeCollection> add = null;
                add = collection => { foreach (TreeNode n in collection) { nodes.Add(n); add(n.Nodes); } };
                add(Tree.Nodes);
                return nodes;
            });
        }

        private T Node<T>(string text)
        {
            // Matches both the text and the tag's type, so a project and a device with the same
            // name don't clash; it fails unless exactly one node matches.
            return (T)Nodes().Single(n => n.Text == text && n.Tag is T).Tag;
        }

        private void Select(object tag)
        {
            // Tags are compared by reference, so the object must be the one the tree holds, such
            // as one returned by Node or found in a device's Tables.
            host.Run(() => Tree.SelectedNode = Nodes().Single(n => n.Tag == tag));
        }

        /// <summary>
        /// Clicks the menu item (main menu or the tree's context menu) and gives the dialogs it
        /// opens the answers in turn (a dialog still open after its answer gets the next one);
        /// fails when a dialog is left unanswered or an answer unused.
        /// </summary>
        private void Click(string item, params Action<Form>[] answers)
        {
            // ClickAnd returns the number of answers given minus the number supplied, so zero
            // means each answer was used and no extra dialog got the default Abort; after a
            // timeout the result is int.MinValue minus the count, which also fails.
            Assert.Equal(0, ClickAnd(item, answers));
        }

        private int ClickAnd(string item, params Action<Form>[] answers)
        {
            return host.Run(() =>
            {
                ToolStripItem menu = Menu(item);
                // Fails with the item's name when it is disabled, instead of leaving the answers
                // unused.
                Assert.True(menu.Enabled, item + " is disabled");
                int given = 0;
                // Dialogs already handed an answer; one that is still open after its answer
                // (DialogResult None) is taken out again, so a later tick gives it the next
                // answer.
                var busy = new HashSet<Form>();
                // A Windows Forms timer ticks on this UI thread and keeps ticking inside the modal
                // loops the click opens, which is how dialogs get answered before PerformClick
                // returns.
                var timer = new System.Windows.Forms.Timer { Interval = 150 };
                DateTime end = DateTime.Now.AddSeconds(30);
                timer.Tick += (s, e) =>
                {
                    if (DateTime.Now > end)
                    {
                        // A dialog left waiting: cancel them all so that the click ends.
                        Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.DialogResult = DialogResult.Cancel);
                        // Makes the result negative, so Click fails whatever count had been
                        // reached.
                        given = int.MinValue;
                        return;
                    }
                    // LastOrDefault takes the most recently opened unanswered modal form, so a
                    // dialog opened from another dialog is answered before the one below it.
                    Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !busy.Contains(f));
                    if (dialog == null) return;
                    busy.Add(dialog);
                    // Example: with two answers, the first dialog gets answers[0] and the second
                    // gets answers[1]; a third gets Abort, leaving given at 3 and the result at 1.
                    Action<Form> answer = given < answers.Length ? answers[given] : d => d.DialogResult = DialogResult.Abort;
                    given++;
                    // Answered from the message loop: an answer that opens another dialog waits in
                    // its loop, where this timer ticks again (it does not tick inside its own Tick).
                    dialog.BeginInvoke(new Action(() =>
                    {
                        answer(dialog);
                        if (dialog.DialogResult == DialogResult.None) busy.Remove(dialog);
                    }));
                };
                timer.Start();
                // PerformClick returns only once every dialog it opened has closed, and the timer
                // is disposed even if the click throws.
                try { menu.PerformClick(); } finally { timer.Dispose(); }
                return given - answers.Length;
            });
        }

        /// <summary>
        /// The menu item of that name in the tree's context menu, else in the main menu.
        /// </summary>
        private ToolStripItem Menu(string name)
        {
            var menus = new List<ToolStripItem>();
            Action<ToolStripItemCollection> add = null;
            // Collects the items depth-first through their drop-downs; items that are not menu
            // items are kept but not descended into.
            add = items => { foreach (ToolStripItem i in items) { menus.Add(i); if (i is ToolStripMenuItem) add(((ToolStripMenuItem)i).DropDownItems); } };
            add(host.Form.MainMenuStrip.Items);
            // The context menu is added last and Last takes the final match, so a context item
            // wins over a main-menu item of the same name.
            if (Tree.ContextMenuStrip != null) add(Tree.ContextMenuStrip.Items);
            return menus.Last(i => i.Name == name);
        }

        private static void Fill(Form dialog, string control, string text)
        {
            // Find searches nested controls too; Single fails unless exactly one control has that
            // name.
            dialog.Controls.Find(control, true).Single().Text = text;
        }

        private static void Press(Form dialog, string button)
        {
            ((Button)dialog.Controls.Find(button, true).Single()).PerformClick();
        }

        private static void Answer(Form dialog, DialogResult result)
        {
            dialog.DialogResult = result;
        }

        private static void Pick(Form dialog, string name)
        {
            var list = (ListBox)dialog.Controls.Find("listBoxProject", true).Single();
            list.SelectedItem = name;
            // One dialog serves both opening and deleting, and its name decides which button
            // confirms the pick.
            Press(dialog, dialog.Name == "OpenProjectDialog" ? "openButton" : "deleteButton");
        }

        private Project NewProject(string name, string description = "")
        {
            // Node fails unless exactly one project node with this name exists after the dialog's
            // OK.
            Click("MenuProjectNew", d => { Fill(d, "textBoxIdent", name); Fill(d, "textBoxDescription", description); Press(d, "okButton"); });
            return Node<Project>(name);
        }

        private Device AddDevice(Project project, string hostName, string address)
        {
            Select(project);
            // The description is built from the address, and the open-again test checks that it
            // survives saving.
            Click("MenuDeviceAdd", d => { Fill(d, "textBoxName", hostName); Fill(d, "textBoxIpAddress", address); Fill(d, "textBoxDescription", "at " + address); Press(d, "okButton"); });
            return Node<Device>(hostName);
        }

        private void StartIndicator(string address, string arguments = "")
        {
            indicators.Add(HostFixture.StartIndicator(address, arguments));
        }

        private static void WaitUntil(Func<bool> condition)
        {
            // Every wait in these tests gets 30 s, which covers a few rounds of the explorer's
            // device check.
            HostFixture.WaitUntil(condition, 30);
        }

        /// <summary>
        /// A project with a device on a started stand-in indicator, found online by the explorer's
        /// device check (every 10 s) and its tables read, and Articles uploaded from it (the Table
        /// menu's Upload, through the Data Filter with Price < 2.6 and Tare <= 0.28 kg typed in, and
        /// the warning): Apples alone.
        /// </summary>
        private Device OnlineDevice(string project, string hostName, string address)
        {
            StartIndicator(address);
            Device device = AddDevice(NewProject(project), hostName, address);
            // Waits until the device is online and has three table nodes under it before Articles
            // is picked from device.Tables.
            WaitUntil(() => host.Run(() => device.Available) && Nodes().Count(n => n.Tag is DeviceTable && ((DeviceTable)n.Tag).Device == device) == 3);
            Select(device.Tables.Single(t => t.Name == "Articles"));
            Click("MainMenuTableUpload", d =>
            {
                var filter = (DataGridView)d.Controls.Find("dataGridViewFilter", true).Single();
                // Column 1 holds the operator; the value cells are typed through the editing
                // control so that the grid commits them as a user's entry would be.
                filter[1, 2].Value = "<";
                HostFixture.Edit(filter, 2, "DataGridViewTextBoxData", c => c.Text = "2.6");
                filter[1, 3].Value = "<=";
                HostFixture.Edit(filter, 3, "DataGridViewTextBoxData", c => c.Text = "0.28");
                Press(d, "ButtonOk");
            }, d => Answer(d, DialogResult.OK));
            return device;
        }

        private static string Saved(Project project, string file = "Properties.xml")
        {
            // The project's folder under Projects bears its name, so a renamed project is read
            // from its new folder.
            return File.ReadAllText(Path.Combine(Projects, project.Name, file));
        }

        /// <summary>
        /// The refusal's message closes the dialog under Mono (a button's DialogResult ends a modal
        /// dialog there before its Click runs), and no project is made.
        /// </summary>
        [Fact]
        public void NewProjectRefusesAnEmptyNameAndCreatesANamedOne()
        {
            // Folders are counted before and after, since a blank name gives no folder to look for
            // by name.
            int folders = Directory.GetDirectories(Projects).Length;
            // The second answer takes the refusal message; Click fails if no message came.
            Click("MenuProjectNew", d => { Fill(d, "textBoxIdent", "  "); Press(d, "okButton"); }, m => Answer(m, DialogResult.OK));
            Assert.Equal(folders, Directory.GetDirectories(Projects).Length);
            // No project node with a blank text may have been added.
            Assert.DoesNotContain(Nodes(), n => n.Tag is Project && n.Text.Trim() == "");

            NewProject("6-New", "a new one");
            Assert.Contains("a new one", Saved(Node<Project>("6-New")));
        }

        [Fact]
        public void EditProjectRenamesItAndChangesTheDescription()
        {
            NewProject("6-Edit", "before");
            Click("MenuProjectEdit", d => { Fill(d, "textBoxIdent", "6-Edited"); Fill(d, "textBoxDescription", "after"); Press(d, "okButton"); });

            Project project = Node<Project>("6-Edited");
            // A rename moves the folder: the old one is gone, and Path ends with the new name.
            Assert.False(Directory.Exists(Path.Combine(Projects, "6-Edit")));
            Assert.EndsWith("6-Edited", project.Path);
            Assert.Contains("after", Saved(project));
        }

        [Fact]
        public void ProjectSavedClosedAndOpenedAgainHoldsItsDevice()
        {
            Device device = AddDevice(NewProject("6-Open", "kept"), "Scale6", "127.0.0.67");
            // Click fails on any dialog here, so this also checks that an unchanged project closes
            // without a question.
            Click("MenuProjectClose1");
            Assert.DoesNotContain(Nodes(), n => n.Text == "6-Open");

            Click("MenuProjectOpen", d => Pick(d, "6-Open"));

            Assert.Equal("kept", Node<Project>("6-Open").Description);
            Device opened = Node<Device>("Scale6");
            // GUID, address and description must all come back from the saved files; the same GUID
            // shows the device is the saved one and not a new one.
            Assert.Equal(new[] { device.GUID, "127.0.0.67", "at 127.0.0.67" }, new[] { opened.GUID, opened.IpAddress, opened.Description });
        }

        [Fact]
        public void DeleteProjectRemovesAClosedProjectAndRefusesAnOpenOne()
        {
            NewProject("6-Delete");
            // Deleting an open project is refused with a message that gets OK, and its folder
            // stays.
            Click("MenuProjectDelete", d => Pick(d, "6-Delete"), m => Answer(m, DialogResult.OK));
            Assert.True(Directory.Exists(Path.Combine(Projects, "6-Delete")));

            Click("MenuProjectClose1");
            // Once the project is closed, the pick deletes it with no further dialog.
            Click("MenuProjectDelete", d => Pick(d, "6-Delete"));
            Assert.False(Directory.Exists(Path.Combine(Projects, "6-Delete")));
        }

        [Fact]
        public void OpenFolderShowsTheProjectFolder()
        {
            Project project = NewProject("6-Folder");
            Click("MainMenuProjectOpenFolder");

            Process shown = null;
            // Polls for 10 s at most, 100 rounds of 100 ms; the sleep is in the loop's step, so it
            // only runs after a miss.
            for (int i = 0; i < 100 && shown == null; i++, Thread.Sleep(100))
            {
                // /proc/<pid>/cmdline holds a process's arguments separated by NUL characters, so
                // this matches a process started with explorer.exe followed by the project's path
                // as the next argument.
                shown = Process.GetProcesses().FirstOrDefault(p => File.Exists("/proc/" + p.Id + "/cmdline") && File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains("explorer.exe\0" + project.Path));
            }
            Assert.NotNull(shown);
            // The process is killed so the opened window does not outlive the test.
            shown.Kill();
        }

        [Fact]
        public void PropertiesPanelShowsProjectDeviceAndTable()
        {
            Device device = OnlineDevice("6-Properties", "Scale7", "127.0.0.71");
            // The project, the device and the first table are shown in turn, and the panel must
            // show each one's object.
            foreach (var shown in new object[] { device.Project, device, device.Tables[0] })
            {
                Select(shown);
                // The Properties item is picked from the menu that belongs to the selected
                // object's type.
                Click(shown is Project ? "MainMenuProjectProperties" : shown is Device ? "MainMenuDeviceProperties" : "MainMenuTableProperties");
                Assert.Same(shown, host.Run(() => ((PropertyGrid)Panel.Controls["propertyGrid"]).SelectedObject));
            }
            DockContent panel = Panel;
            Assert.Equal(DockState.DockRight, host.Run(() => panel.DockState));
            // The title is Articles because the last object shown is device.Tables[0].
            Assert.Equal("Articles", host.Run(() => panel.Text));
        }

        /// <summary>
        /// The indicator's description has no serial number; the search dialog's OK and a double
        /// click on its row both take the device.
        /// </summary>
        [Fact]
        public void AddDeviceBySearchTakesTheFoundIndicator()
        {
            Environment.SetEnvironmentVariable("UPNP_SEARCH_ADDRESSES", "127.0.0.72");
            // An empty serial is passed on the command line, so the description the indicator
            // gives has no serial number.
            StartIndicator("127.0.0.72", "--model PR5900 --host found72 --serial \"\"");
            host.StopUPnPSearch();
            // A new search is started once the indicator is up, and the wait below needs exactly
            // one found device.
            host.Commands("UPnP").Execute<List<string>, bool>("UPnP.StartSearch", new List<string> { "PR5900", "PR5500" });
            WaitUntil(() => host.Commands("UPnP").Execute<List<Device>>("UPnP.GetUPnPDevices").Count == 1);
            Select(NewProject("6-Search"));

            // Three answers: the add dialog's search button opens the search dialog, whose OK
            // returns to the add dialog, and that dialog's OK adds the found device.
            Click("MenuDeviceAdd", d => Press(d, "searchButton"), s => Press(s, "okButton"), d => Press(d, "okButton"));

            Device device = Node<Device>("found72");
            Assert.Equal("127.0.0.72", device.IpAddress);
            Assert.True(device.Available);
            Assert.Contains(device.Tables, t => t.Name == "Articles");

            string name = null;
            Select(device.Project);
            Click("MenuDeviceAdd", d => Press(d, "searchButton"), s =>
            {
                var grid = (DataGridView)s.Controls.Find("dataGridViewDevice", true).Single();
                // OnMouseDoubleClick is protected, so it is invoked by reflection with a two-click
                // left-button event at (10, 30) in the grid, as a double click on the row there.
                typeof(Control).GetMethod("OnMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 10, 30, 0) });
            }, d => { name = d.Controls.Find("textBoxName", true).Single().Text; Answer(d, DialogResult.Cancel); });
            Assert.Equal("found72", name);

            // Leaves the search as found: the stopped indicator is gone from its list.
            HostFixture.StopIndicator(indicators[0]);
            WaitUntil(() => host.Commands("UPnP").Execute<List<Device>>("UPnP.GetUPnPDevices").Count == 0);
            host.Commands("UPnP").Execute<bool>("UPnP.StopSearch");
        }

        [Fact]
        public void EditDeviceChangesNameAddressAndDescriptionUnderItsGuid()
        {
            Device device = AddDevice(NewProject("6-EditDevice"), "Scale8", "127.0.0.68");
            // The GUID is kept to check that the edit keeps the device's identity and its folder.
            string guid = device.GUID;
            Select(device);
            Click("MenuDeviceEdit", d => { Fill(d, "textBoxName", "Scale8b"); Fill(d, "textBoxIpAddress", "127.0.0.69"); Fill(d, "textBoxDescription", "moved"); Press(d, "okButton"); });

            Assert.Same(device, Node<Device>("Scale8b"));
            Assert.Equal(new[] { guid, "127.0.0.69", "moved" }, new[] { device.GUID, device.IpAddress, device.Description });
            // The device's files sit in a folder named by its GUID under the project, so the new
            // name does not move them.
            Assert.Contains("moved", Saved(device.Project, guid + "/Properties.xml"));
        }

        [Fact]
        public void DeleteDeviceRemovesItsNodeAndFolder()
        {
            Device device = AddDevice(NewProject("6-DeleteDevice"), "Scale9", "127.0.0.70");
            Select(device);
            // One confirmation only; Click fails if any further dialog comes.
            Click("MenuDeviceDelete", m => Answer(m, DialogResult.OK));

            Assert.DoesNotContain(Nodes(), n => n.Tag == device);
            Assert.False(Directory.Exists(Path.Combine(Projects, "6-DeleteDevice", device.GUID)));
        }

        /// <summary>
        /// A file that cannot be removed (immutable here, as a file in use on Windows) keeps the
        /// device's folder: the error is shown and the device stays.
        /// </summary>
        [Fact]
        public void DeleteDeviceWithALockedFolderKeepsTheDevice()
        {
            Device device = AddDevice(NewProject("6-LockedDevice"), "Scale15", "127.0.0.78");
            string locked = Path.Combine(Projects, "6-LockedDevice", device.GUID, "Locked.txt");
            File.WriteAllText(locked, "");
            // chattr +i makes the file immutable, so it cannot be deleted and its folder cannot be
            // removed.
            Process.Start("chattr", "+i " + locked).WaitForExit();
            try
            {
                Select(device);
                // Two answers: the confirmation and then the error message.
                Click("MenuDeviceDelete", m => Answer(m, DialogResult.OK), m => Answer(m, DialogResult.OK));
                Assert.Contains(Nodes(), n => n.Tag == device);
            }
            finally
            {
                // Cleared in finally so that Dispose can delete the project folder even when an
                // assertion fails.
                Process.Start("chattr", "-i " + locked).WaitForExit();
            }
        }

        [Fact]
        public void CopyTableAndPasteItIntoAnotherDeviceThenCloseAsksForTheDownload()
        {
            Device source = OnlineDevice("6-Copy", "Scale10", "127.0.0.73");
            Device target = AddDevice(source.Project, "Scale11", "127.0.0.74");
            // Waits until the target is online and its OPCLicense flag is true before the paste.
            WaitUntil(() => host.Run(() => target.Available && target.OPCLicense));
            // The editor's record filter gives the weight field a Weight as its condition value.
            Select(source.Tables.Single(t => t.Name == "Articles"));
            Click("MainMenuTableEdit", d => Press(d, "ButtonOk"));
            Assert.IsType<Weight>(source.Tables.Single(t => t.Name == "Articles").fields.Single(f => f.Ident == "Tare").ConditionValue);
            // The upload's Data Filter cleared and cancelled leaves that filter as it was.
            Click("MainMenuTableUpload", d => { Press(d, "buttonClear"); Press(d, "buttonCancel"); });
            Assert.IsType<Weight>(source.Tables.Single(t => t.Name == "Articles").fields.Single(f => f.Ident == "Tare").ConditionValue);
            Click("MenuTableCopy");
            Select(target);
            Click("MenuTablePaste");

            DeviceTable pasted = target.Tables.Single(t => t.Name == "Articles");
            // Only Apples passed the upload's filter, so the pasted table must hold that row
            // alone.
            Assert.Equal(new object[] { "Apples" }, DatabaseFactory.SelectTableData(pasted).Rows.Cast<DataRow>().Select(r => r["Name"]).ToArray());

            Select(source.Project);
            // Closing asks about the download; Cancel keeps the project open.
            Click("MenuProjectClose1", m => Answer(m, DialogResult.Cancel));
            Assert.Contains(Nodes(), n => n.Tag == source.Project);
            // With the dialog's check box ticked and OK pressed, the project closes, and the
            // pasted table's Downloaded then equals its Updated.
            Click("MenuProjectClose1", m => { ((CheckBox)m.Controls.Find("checkBox", true).Single()).Checked = true; Press(m, "okButton"); });
            Assert.DoesNotContain(Nodes(), n => n.Tag == source.Project);
            Assert.Equal(pasted.Downloaded, pasted.Updated);
        }

        [Fact]
        public void DeleteObsoleteTableRemovesItFromTreeAndDatabase()
        {
            Device device = OnlineDevice("6-Obsolete", "Scale12", "127.0.0.75");
            DeviceTable articles = device.Tables.Single(t => t.Name == "Articles");
            // The first indicator is replaced by one on the same address that serves the tables
            // from the data file written below.
            HostFixture.StopIndicator(indicators[0]);
            string data = Path.GetTempFileName();
            File.WriteAllText(data, "table Other 3 0x0 1\nfield Id INT 16\n");
            StartIndicator("127.0.0.75", "--data " + data);
            Select(device);
            // After the device is edited without changes, Articles must be marked obsolete, since
            // the new indicator no longer serves it.
            Click("MenuDeviceEdit", d => Press(d, "okButton"));
            Assert.True(articles.Obsolete);
            Select(articles);
            Click("MenuTableDelete", m => Answer(m, DialogResult.OK));

            Assert.DoesNotContain(Nodes(), n => n.Tag == articles);
            // The table must be gone from the database as well as from the tree.
            Assert.False(DatabaseFactory.TableExists(device, "Articles"));
        }

        /// <summary>
        /// The indicator's Articles has a field more than the device's table since it was read:
        /// it refuses the records, and the table is not taken as downloaded.
        /// </summary>
        [Fact]
        public void DownloadTheIndicatorRefusesLeavesTheTableNotDownloaded()
        {
            Device device = OnlineDevice("6-Download", "Scale16", "127.0.0.79");
            DeviceTable articles = device.Tables.Single(t => t.Name == "Articles");
            // Kept to check that the failed download leaves this time unchanged.
            DateTime downloaded = articles.Downloaded;
            HostFixture.StopIndicator(indicators[0]);
            string data = Path.GetTempFileName();
            File.WriteAllText(data, "table Articles 1 0x0 1\nfield Number UDINT 32\nfield Name STRING 160\nfield Price LREAL 64\nfield Tare WEIGHT 96\nfield Extra LREAL 64\n");
            StartIndicator("127.0.0.79", "--data " + data);
            Select(articles);
            // The download dialog's OK starts it, and the refusal's message is answered with OK.
            Click("MainMenuTableDownload", d => Press(d, "ButtonOk"), m => Answer(m, DialogResult.OK));

            Assert.Equal(downloaded, articles.Downloaded);
        }

        [Fact]
        public void AutoUploadTurnsOnAndOffAndTakesItsInterval()
        {
            Device device = OnlineDevice("6-Auto", "Scale13", "127.0.0.76");
            DeviceTable articles = device.Tables.Single(t => t.Name == "Articles");
            Select(device);
            Select(articles);
            // The interval is set through the dialog's number box; Click fails if the dialog asks
            // anything more.
            Click("MenuTableAutoImportInterval", d => { ((NumericUpDown)d.Controls.Find("numericUpDownValue", true).Single()).Value = 5; Press(d, "okButton"); });
            Assert.Equal(5, articles.AutomaticImportInterval);

            Click("MainMenuTableAutoImportActive");
            Assert.True(articles.AutomaticImport);
            // While auto-upload is active, its interval item is disabled.
            Assert.False(host.Run(() => Menu("MenuTableAutoImportInterval").Enabled));
            Click("MainMenuTableAutoImportActive");
            Assert.False(articles.AutomaticImport);
        }

        [Fact]
        public void AutoUploadGoesOnAfterAnImportThatFailed()
        {
            // Built without the host: a bare table whose device is marked available, with
            // auto-import on and an interval of 1.
            var articles = new DeviceTable { Name = "Articles", Device = new Device { Available = true }, AutomaticImport = true, AutomaticImportInterval = 1 };
            int imports = 0;
            articles.StartAutomaticImport(t =>
            {
                // Interlocked keeps the count exact if calls come from another thread; only the
                // first call throws.
                if (Interlocked.Increment(ref imports) == 1)
                    throw new IOException("The indicator did not answer.");
                return true;
            });
            // A tick every 50 ms instead of every minute.
            ((System.Timers.Timer)typeof(DeviceTable).GetField("pollTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(articles)).Interval = 50;
            // Passes only if a second import ran after the first one threw.
            HostFixture.WaitUntil(() => imports >= 2, 5);
            articles.StopAutomaticImport();
            // Waits for the import to stop before the assertion, so no run is still going when the
            // test ends.
            articles.WaitForAutomaticImportStopped();
            Assert.True(imports >= 2);
        }
    }
}
