/*
 * Drives the generic editor on a device table whose records are kept in the program's local
 * database. The constructor creates a project directory and a device with an Articles table,
 * writes its schema and three records, and Dispose closes every device's editor, discarding edits,
 * before deleting the directory. All UI work runs on the UI thread through host.Run, and the modal
 * dialogs that the editor opens are answered by Answer, whose timer polls Application.OpenForms
 * while the action waits on the dialog. Results are checked both in the grid and in the rows read
 * back from the database with DatabaseFactory.SelectTableData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Plugin.Common;
using Plugin.Common.Localization;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The generic editor's jobs on a device table's local records: opened through the editor
    /// module's commands as the Project Explorer opens it, then driven through its toolbar, grid and
    /// dialogs on the program's UI thread. A timer answers the modal dialogs it finds open.
    /// </summary>
    [Collection("Host")]
    public class GenericEditorTests : IDisposable
    {
        private readonly HostFixture host;
        /// <summary>
        /// xUnit creates an instance for each test, so eight hex digits of a new Guid give every
        /// test its own project name, directory and database.
        /// </summary>
        private readonly Project project = new Project("7_ed_" + Guid.NewGuid().ToString("N").Substring(0, 8));
        private readonly DeviceTable table;

        public GenericEditorTests(HostFixture host)
        {
            this.host = host;
            table = NewTable("7-A");
            // Values follow the column order of GetDataTable; the first is left null, Tare and its
            // kg column repeat the number (1.0, 2.0, 3.0), and Level gets 10, 20 and 30.
            DataTable data = DatabaseFactory.GetDataTable(table);
            foreach (object[] row in new[] { new object[] { 1, "one", 1.0 }, new object[] { 2, "two", 2.0 }, new object[] { 3, "three", 3.0 } })
            {
                data.Rows.Add(null, row[0], row[1], row[2], "kg", Serialize.XmlSerializeToString<Weight>(new Weight()), row[2], new DateTime(2024, 1, 1), false, row[2], 10 * (int)row[0]);
            }
            // The test requires 0 from the write before any editor opens.
            Assert.Equal(0, DatabaseFactory.UpdateTableData(table.Device, data));
        }

        public void Dispose()
        {
            // Covers a second device added by NewTable; No discards unsaved edits, and when no
            // editor is open Answer finds no form and nothing is asked.
            foreach (Device device in project.Devices)
            {
                Answer("MessageBoxForm", f => f.DialogResult = DialogResult.No, () => Command("CloseEditor", device.Tables[0]));
            }
            Directory.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Ixtera", "QuadeNor", "Projects", project.Name), true);
        }

        /// <summary>
        /// A device of the project with a table "Articles" (a unique number, a text, a weight, a date and
        /// time, a bool, a real number, and a small number that the grid shows no column for) in its
        /// database.
        /// </summary>
        private DeviceTable NewTable(string hostName)
        {
            // The device's directory under the project is created before UpdateTableSchema writes
            // the schema for it.
            var device = new Device { Project = project, HostName = hostName };
            project.Devices.Add(device);
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Ixtera", "QuadeNor", "Projects", project.Name, device.GUID));
            var deviceTable = new DeviceTable { Name = "Articles", Device = device };
            deviceTable.fields.Add(new DeviceField { Ident = "Number", DataTypeIEC = DataTypeIEC.UINT, Index = true, Bits = 16 });
            // Bits are given in bits, so the name has 21 bytes.
            deviceTable.fields.Add(new DeviceField { Ident = "Name", DataTypeIEC = DataTypeIEC.STRING, Bits = 8 * 21 });
            deviceTable.fields.Add(new DeviceField { Ident = "Tare", DataTypeIEC = DataTypeIEC.WEIGHT, Bits = 32 });
            deviceTable.fields.Add(new DeviceField { Ident = "Made", DataTypeIEC = DataTypeIEC.DT, Bits = 32 });
            deviceTable.fields.Add(new DeviceField { Ident = "Active", DataTypeIEC = DataTypeIEC.BOOL, Bits = 8 });
            deviceTable.fields.Add(new DeviceField { Ident = "Price", DataTypeIEC = DataTypeIEC.LREAL, Bits = 64 });
            deviceTable.fields.Add(new DeviceField { Ident = "Level", DataTypeIEC = DataTypeIEC.USINT, Bits = 8 });
            device.Tables.Add(deviceTable);
            Assert.True(DatabaseFactory.UpdateTableSchema(device));
            return deviceTable;
        }

        private bool Command(string name, DeviceTable deviceTable)
        {
            // The module is looked up by name and the command runs on the UI thread, as the
            // explorer runs it.
            return host.Run(() => host.ModuleHandler.GetModuleInstance("GenericEditor").Commands.Execute<DeviceTable, bool>("GenericEditor." + name, deviceTable));
        }

        /// <summary>
        /// Runs the action on the UI thread and answers the first form of the given type that shows
        /// meanwhile and is not answered yet; returns whether one showed.
        /// </summary>
        private bool Answer(string formType, Action<Form> answer, Action action)
        {
            return host.Run(() =>
            {
                bool shown = false;
                // A Windows Forms timer, so Tick runs on the UI thread whenever the modal dialog
                // opened by the action pumps messages, every 50 ms.
                var timer = new Timer { Interval = 50 };
                timer.Tick += delegate
                {
                    // A form whose DialogResult is already set is skipped, so nested Answer calls
                    // each take a different dialog even before the first one closes.
                    Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == formType && f.Visible && f.DialogResult == DialogResult.None);
                    if (form != null)
                    {
                        // Stopped at the first match, so each call answers at most one form.
                        timer.Stop();
                        shown = true;
                        answer(form);
                    }
                };
                timer.Start();
                // The timer is disposed even if the action throws, so it cannot answer dialogs of
                // a later call.
                try { action(); } finally { timer.Dispose(); }
                return shown;
            });
        }

        private static T Find<T>(Control parent, string name = null) where T : Control
        {
            // Searches only the direct children of parent; First throws when none matches.
            return parent.Controls.OfType<T>().First(c => name == null || c.Name == name);
        }

        private static string MessageText(Form messageBox)
        {
            // The text of the message box is kept in a non-public field, which is read by
            // reflection.
            return (string)messageBox.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(messageBox);
        }

        /// <summary>
        /// Opens the editor as the explorer does, answers the record filter it shows first (after
        /// setting conditions, if given) with OK, and returns the editor's grid.
        /// </summary>
        private DataGridView Open(DeviceTable deviceTable, Action<DataGridView> conditions = null)
        {
            // Filter asserts that the record filter showed; the grid is then taken from the docked
            // editor.
            Filter(conditions, () => Command("OpenEditor", deviceTable));
            return host.Run(() => Find<DataGridView>(Editor(deviceTable)));
        }

        /// <summary>
        /// Runs the action and answers the record filter it shows with OK, after setting the conditions.
        /// </summary>
        private void Filter(Action<DataGridView> conditions, Action show)
        {
            Assert.True(Answer("DataFilterDialog", f =>
            {
                conditions?.Invoke(Find<DataGridView>(f));
                Find<Button>(f, "ButtonOk").PerformClick();
            }, show));
        }

        private DockContent Editor(DeviceTable deviceTable)
        {
            // The editor is found by its Tag holding the table's GUID; after closing none is found
            // and null is returned, which the close test checks.
            return host.Form.GetDockPanel().Contents.OfType<DockContent>().SingleOrDefault(c => (string)c.Tag == deviceTable.GUID);
        }

        private void Click(DeviceTable deviceTable, string button)
        {
            // Toolbar items are looked up by item name on the editor's BindingNavigator.
            Find<BindingNavigator>(Editor(deviceTable)).Items[button].PerformClick();
        }

        /// <summary>
        /// Types the key into the editing control and returns whether the control refused it.
        /// </summary>
        private static bool Refused(Control control, char key)
        {
            var e = new KeyPressEventArgs(key);
            // Calls the protected OnKeyPress so that the control's own key handlers run; Handled
            // set to true means the key was refused.
            typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
            return e.Handled;
        }

        private List<object> Saved(DeviceTable deviceTable, string column)
        {
            // Reads straight from the database, so only saved values appear.
            return DatabaseFactory.SelectTableData(deviceTable).Rows.Cast<DataRow>().Select(r => r[column]).ToList();
        }

        [Fact]
        public void OpenShowsTheRecordFilterFirstThenTheRecordsInADockedGrid()
        {
            Assert.Equal(EditorType.Generic, host.Run(() => host.ModuleHandler.GetModuleInstance("GenericEditor").Commands.Execute<DeviceTable, EditorType>("GenericEditor.CanEditTable", table)));
            DataGridView grid = Open(table);
            Assert.Equal(3, host.Run(() => grid.Rows.Count));
            Assert.Equal("Articles - 7-A", host.Run(() => Editor(table).Text));
            Assert.Equal(DockState.Document, host.Run(() => Editor(table).DockState));
            // Level has no column, Tare is followed by Tare_unit, and the kg and raw columns of
            // the weight are hidden.
            Assert.Equal(new[] { "Number", "Name", "Tare", "Tare_unit", "Made", "Active", "Price" }, host.Run(() => grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.Name).ToArray()));
        }

        [Fact]
        public void TheNavigatorMovesThroughTheRecords()
        {
            DataGridView grid = Open(table);
            // All clicks run in one UI-thread call; positions are one-based, so with three rows
            // Last, Previous, First, Next give 3, 2, 1, 2.
            var positions = host.Run(() => new[] { "bindingNavigatorMoveLast", "bindingNavigatorMovePrevious", "bindingNavigatorMoveFirst", "bindingNavigatorMoveNext" }
                .Select(button => { Click(table, button); return grid.CurrentRow.Index + 1; }).ToArray());
            Assert.Equal(new[] { 3, 2, 1, 2 }, positions);
        }

        [Fact]
        public void ACellOfEachKindOfFieldIsEditedAndSavedAndALetterIsRefusedInANumber()
        {
            DataGridView grid = Open(table);
            var made = new DateTime(2020, 2, 3, 4, 5, 6);
            bool[] refused = host.Run(() =>
            {
                var keys = new List<bool>();
                HostFixture.Edit(grid, 0, "Number", c =>
                {
                    // In the Number cell "x" must be refused and "5" accepted, which gives the
                    // expected true, false.
                    keys.AddRange("x5".Select(key => Refused(c, key)));
                    c.Text = "11";
                });
                HostFixture.Edit(grid, 0, "Name", c => c.Text = "eleven");
                // 2500 with unit g is saved with Tare_kg 2.5 and a raw Weight whose unit is G.
                HostFixture.Edit(grid, 0, "Tare", c => c.Text = "2500");
                HostFixture.Edit(grid, 0, "Tare_unit", c => ((ComboBox)c).SelectedItem = "g");
                HostFixture.Edit(grid, 0, "Made", c =>
                {
                    if (c is DateTimePicker picker)
                        picker.Value = made;
                    else
                        c.Text = made.ToString(); // Mono edits the date in a text box
                });
                HostFixture.Edit(grid, 0, "Active", c =>
                {
                    ((IDataGridViewEditingCell)grid.CurrentCell).EditingCellFormattedValue = true;
                    grid.NotifyCurrentCellDirty(true);
                });
                HostFixture.Edit(grid, 0, "Price", c =>
                {
                    c.Text = "";
                    // Only accepted keys are appended, so "." must be accepted for the price to
                    // reach 2.95.
                    foreach (char key in "2.95")
                    {
                        if (!Refused(c, key))
                            ((TextBox)c).AppendText(key.ToString());
                    }
                });
                Click(table, "bindingNavigatorSave");
                return keys.ToArray();
            });
            Assert.Equal(new[] { true, false }, refused);
            DataRow row = DatabaseFactory.SelectTableData(table).Rows[0];
            Assert.Equal(new object[] { 11, "eleven", 2500.0, "g", 2.5, made, true, 2.95 },
                new[] { "Number", "Name", "Tare", "Tare_unit", "Tare_kg", "Made", "Active", "Price" }.Select(c => row[c]).ToArray());
            Assert.Equal(WeightUnit.G, Serialize.XmlDeserializeFromString<Weight>((string)row["Tare_raw"]).Unit);
            // After a successful save the editor reports no pending changes.
            Assert.False(Command("HasChanges", table));
        }

        [Fact]
        public void AddAddsARowWithTheDefaultsThatIsSaved()
        {
            DataGridView grid = Open(table);
            host.Run(() => { Click(table, "bindingNavigatorAddNew"); return true; });
            // The new fourth row starts with Number 0, Name "?" and unit kg; after saving, Number
            // 0 follows 1, 2 and 3.
            Assert.Equal(new object[] { 4, 0, "?", "kg" }, host.Run(() => new[] { grid.Rows.Count, grid["Number", 3].Value, grid["Name", 3].Value, grid["Tare_unit", 3].Value }));
            Assert.True(Command("SaveEditor", table));
            Assert.Equal(new object[] { 1, 2, 3, 0 }, Saved(table, "Number"));
        }

        [Fact]
        public void DeleteRemovesTheSelectedRows()
        {
            DataGridView grid = Open(table);
            Assert.Equal(1, host.Run(() =>
            {
                // Rows 0 and 2 are selected together, so one delete removes both and only "two" is
                // left.
                grid.ClearSelection();
                grid.Rows[0].Selected = true;
                grid.Rows[2].Selected = true;
                Click(table, "bindingNavigatorDelete");
                return grid.Rows.Count;
            }));
            Assert.True(Command("SaveEditor", table));
            Assert.Equal(new object[] { "two" }, Saved(table, "Name"));
        }

        [Fact]
        public void SaveShowsTheDuplicateKeyMessageAndKeepsTheEdits()
        {
            DataGridView grid = Open(table);
            string message = null;
            Assert.True(Answer("MessageBoxForm", f => { message = MessageText(f); f.DialogResult = DialogResult.OK; }, () =>
            {
                // Changing row 0's Number to 2 duplicates the second record, so the save fails.
                HostFixture.Edit(grid, 0, "Number", c => c.Text = "2");
                Click(table, "bindingNavigatorSave");
            }));
            // The message is built from the localized text with the device's host name, the table
            // name and a line break.
            Assert.Equal(string.Format("Generic Editor".Localize("MSG_DUPLICATE_KEY"), "7-A", "Articles", Environment.NewLine), message);
            // After the failed save the grid keeps the edit, changes stay pending and the database
            // is unchanged.
            Assert.Equal(2, host.Run(() => grid["Number", 0].Value));
            Assert.True(Command("HasChanges", table));
            Assert.Equal(new object[] { 1, 2, 3 }, Saved(table, "Number"));
        }

        [Fact]
        public void CloseAsksToSaveAndTheSavedEditIsThereWhenOpenedAgain()
        {
            DataGridView grid = Open(table);
            host.Run(() => { HostFixture.Edit(grid, 1, "Name", c => c.Text = "changed"); return true; });
            // Yes to the save prompt stores the edit before the editor closes.
            Assert.True(Answer("MessageBoxForm", f => f.DialogResult = DialogResult.Yes, () => Assert.True(Command("CloseEditor", table))));
            Assert.Null(host.Run(() => Editor(table)));
            grid = Open(table);
            Assert.Equal("changed", host.Run(() => grid["Name", 1].Value));
        }

        [Fact]
        public void AFailedSaveBeforeTheRecordFilterKeepsTheEdits()
        {
            DataGridView grid = Open(table);
            // Yes to save first, then OK to the duplicate key: the record filter does not show.
            Assert.False(Answer("DataFilterDialog", f => Find<Button>(f, "ButtonOk").PerformClick(), () =>
                Assert.True(Answer("MessageBoxForm", f => f.DialogResult = DialogResult.Yes, () =>
                    Assert.True(Answer("MessageBoxForm", f => f.DialogResult = DialogResult.Yes, () =>
                    {
                        HostFixture.Edit(grid, 0, "Number", c => c.Text = "2");
                        Click(table, "bindingNavigatorDataFilter");
                    }))))));
            Assert.Equal(2, host.Run(() => grid["Number", 0].Value));
            Assert.True(Command("HasChanges", table));
        }

        [Fact]
        public void TheColumnFilterHidesTheUncheckedColumns()
        {
            DataGridView grid = Open(table);
            // Unchecking Tare also hides its Tare_unit column; the choice is stored on the field
            // as ColumnVisible.
            Assert.True(Answer("ColumnFilterDialog", f =>
            {
                var list = Find<CheckedListBox>(f);
                list.SetItemChecked(list.Items.IndexOf("Name"), false);
                list.SetItemChecked(list.Items.IndexOf("Tare"), false);
                Find<Button>(f, "buttonOk").PerformClick();
            }, () => Click(table, "bindingNavigatorColFilter")));
            Assert.Equal(new[] { "Number", "Made", "Active", "Price" }, host.Run(() => grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.Name).ToArray()));
            Assert.False(table.fields[1].ColumnVisible);
        }

        [Fact]
        public void TheRecordFilterSelectsByANumberAndByAWeightInKg()
        {
            // Filter row 0 is Number and row 2 is Tare, with column 1 the operator, 2 the value
            // and 3 the unit; Number > 1 and Tare <= 2.5 kg leave only "two" (2.0 kg).
            DataGridView grid = Open(table, filter =>
            {
                filter[1, 0].Value = ">";
                filter[2, 0].Value = 1;
                filter[1, 2].Value = "<=";
                HostFixture.Edit(filter, 2, "DataGridViewTextBoxData", c => c.Text = "2.5");
            });
            Func<object[]> names = () => host.Run(() => grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Name"].Value).ToArray());
            Assert.Equal(new object[] { "two" }, names());

            // Again from the toolbar, with the weight in g.
            Filter(filter =>
            {
                // 2500 g is 2.5 kg, so only "three" (3.0 kg) passes.
                filter[1, 2].Value = ">";
                filter[2, 2].Value = 2500.0;
                filter[3, 2].Value = "g";
            }, () => Click(table, "bindingNavigatorDataFilter"));
            Assert.Equal(new object[] { "three" }, names());
        }

        [Fact]
        public void CopiedRowsArePastedIntoTheSameTableOfAnotherDevice()
        {
            // The second device's table has a schema but no records, so every row in its grid
            // comes from the paste.
            DeviceTable other = NewTable("7-B");
            DataGridView grid = Open(table);
            host.Run(() =>
            {
                grid.ClearSelection();
                grid.Rows[0].Selected = true;
                grid.Rows[1].Selected = true;
                Click(table, "bindingNavigatorCopy");
                return true;
            });
            DataGridView otherGrid = Open(other);
            Assert.Equal(2, host.Run(() =>
            {
                Click(other, "bindingNavigatorPaste");
                return otherGrid.Rows.Count;
            }));
            Assert.True(Command("SaveEditor", other));
            // The save order is not relied on, so values are sorted; Level has no grid column but
            // still arrives, as byte, with 10 and 20.
            Assert.Equal(new object[] { "one", "two" }, Saved(other, "Name").OrderBy(n => n));
            Assert.Equal(new object[] { (byte)10, (byte)20 }, Saved(other, "Level").OrderBy(n => n));
        }

        [Fact]
        public void PrintOffersTheGridInAPrintPreview()
        {
            Open(table);
            string document = null;
            bool morePages = true;
            int inked = 0;
            // Message boxes open at that moment are answered OK, then the document's own
            // OnBeginPrint and OnPrintPage are invoked by reflection to draw onto an 850×1100
            // bitmap with 50-pixel margins.
            Assert.True(Answer("PrintPreviewDialog", f =>
            {
                // With no printer (Mono asks CUPS) the preview can draw no page and says so; the page is
                // printed here onto a bitmap through the document's own PrintPage.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(o => o.GetType().Name == "MessageBoxForm").ToList())
                {
                    box.DialogResult = DialogResult.OK;
                }
                PrintDocument print = ((PrintPreviewDialog)f).Document;
                var paper = new System.Drawing.Bitmap(850, 1100);
                var page = new PrintPageEventArgs(System.Drawing.Graphics.FromImage(paper), new System.Drawing.Rectangle(50, 50, 750, 1000), new System.Drawing.Rectangle(0, 0, 850, 1100), new PageSettings());
                typeof(PrintDocument).GetMethod("OnBeginPrint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(print, new object[] { new PrintEventArgs() });
                typeof(PrintDocument).GetMethod("OnPrintPage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(print, new object[] { page });
                document = print.DocumentName;
                morePages = page.HasMorePages;
                // Below the title line: the headers and rows.
                for (int y = 80; y < 200; y++)
                    for (int x = 50; x < 800; x++)
                        inked += paper.GetPixel(x, y).A > 0 ? 1 : 0;
                f.Close();
            }, () => Click(table, "bindingNavigatorPrint")));
            Assert.Equal("Articles", document);
            Assert.False(morePages);
            Assert.True(inked > 500);
        }
    }
}
