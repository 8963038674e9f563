/*
 * Keeps one docked editor window per device table and carries out the open, refresh, save, close
 * and change-check commands against that list. Windows are matched by the table's GUID stored in
 * their Tag. OpenEditor either reactivates the window already tracked for a GUID or creates, loads
 * and docks a new one in the host's dock panel. The other commands act only on a tracked window
 * and do nothing when none matches. RemoveEditor drops a window from the list, and
 * PrintDataGridView hands a grid to the PrintDataGrid module when the host has one.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Plugin.Common;
using Plugin.Common.Interfaces;
using Plugin.Common.Localization;
using Plugin.GenericEditor.Properties;
using WeifenLuo.WinFormsUI.Docking;

namespace Plugin.GenericEditor
{
    public static class GenericEditorCommandFacade
    {
        public static string Plugin = "Generic Editor";

        /// <summary>
        /// Entries are added only in OpenEditor after a successful load and removed only through
        /// RemoveEditor.
        /// </summary>
        private static List<GenericEditor> GenericEditors = new List<GenericEditor>();

        private static IModuleHandler _moduleHandler;
        public static IModuleHandler ModuleHandler
        {
            get => _moduleHandler;
            set => _moduleHandler = value;
        }

        static GenericEditorCommandFacade()
        {
            Localizer.Instance.Initialize(Plugin, Resources.Localization);
        }
        public static string GetPluginName()
        {
            return Plugin;
        }
        public static EditorType CanEditTable(DeviceTable deviceTable)
        {
            return EditorType.Generic;
        }
        public static bool CloseEditor(DeviceTable deviceTable)
        {
            foreach (GenericEditor editor in GenericEditors)
            {
                if ((string)editor.Tag == deviceTable.GUID)
                {
                    editor.Close();
                    // A window that is still open after Close has refused to close, so false is
                    // returned. A GUID with no tracked window counts as closed.
                    if (!editor.IsClosing())
                    {                        
                        return false; //Task cancelled....
                    }
                    return true;
                }
            }
            return true;
        }
       
        public static bool HasChanges(DeviceTable deviceTable)
        {
            foreach (GenericEditor editor in GenericEditors)
            {
                if ((string)editor.Tag == deviceTable.GUID)
                {
                    // The first window with a matching GUID decides. With no match, the table is
                    // reported as having no changes.
                    return editor.HasChanges();

                }
            }
            return false;
        }

        public static bool SaveEditor(DeviceTable deviceTable)
        {
            foreach (GenericEditor editor in GenericEditors)
            {
                if ((string)editor.Tag == deviceTable.GUID)
                {
                    editor.SaveEditorChanges();
                    break;
                }
            }
            return true;
        }

        public static bool OpenEditor(DeviceTable deviceTable)
        {
            foreach (GenericEditor editor in GenericEditors)
            {
                if ((string)editor.Tag == deviceTable.GUID)
                {
                    editor.Activate();
                    return true;
                }
            }
           
            GenericEditor newEditor = new GenericEditor();
            
            // The second argument is true for this first load and false in RefreshEditor. A window
            // that fails to load is closed and never tracked.
            if(!newEditor.OpenTable(deviceTable, true))
            {
                newEditor.Close();
                newEditor = null;
            }
            else
            {
                DockPanel dockPanel = ModuleHandler.Host.GetDockPanel(); 
                newEditor.Text = deviceTable.Name + " - " + deviceTable.Device.HostName;
                // Every lookup compares Tag with deviceTable.GUID, so the Tag must hold the GUID
                // before the window enters the list.
                newEditor.Tag = deviceTable.GUID;
                newEditor.Show(dockPanel);
                GenericEditors.Add(newEditor);
            }            
            return true;
        }

        public static bool RefreshEditor(DeviceTable deviceTable)
        {
            foreach (GenericEditor editor in GenericEditors)
            {
                if ((string)editor.Tag == deviceTable.GUID)
                {
                    editor.Activate();
                    editor.OpenTable(deviceTable, false);
                }
            }
            return true;
        }
        public static void RemoveEditor(string GUID)
        {
            // Iterates a snapshot so that removing from the list does not alter the sequence being
            // enumerated. Only the first window with the GUID is removed.
            GenericEditor[] editors = GenericEditors.ToArray();
            foreach (GenericEditor editor in editors)
            {
                if ((string)editor.Tag == GUID)
                {
                    GenericEditors.Remove(editor);
                    break;
                }
            }
        }

        public static void PrintDataGridView(DataGridView dataGridView, DeviceTable deviceTable)
        {
            // Printing is optional: when no module named PrintDataGrid is loaded, nothing happens.
            IModule printModule = ModuleHandler.GetModuleInstance("PrintDataGrid");
            if (printModule != null)
            {
                printModule.Commands.Execute<DataGridView, DeviceTable, bool>("PrintDataGrid.Print", dataGridView, deviceTable);
            }
        }

    }
}
