/*
 * Static entry points for the plugin's table operations. Each table method creates a new DbClient,
 * hands the device and table arguments to it, and returns its success flag. No client or
 * connection is kept between calls. ModuleHandler is the only shared state, held in a static
 * field.
 */
using System;
using System.Data;
using Plugin.Common;
using Plugin.Common.Interfaces;

namespace Plugin.DeviceCom
{
    public static class DeviceComCommandFacade
    {
        private static IModuleHandler moduleHandler;

        public static IModuleHandler ModuleHandler
        {
            get { return moduleHandler; }
            set { moduleHandler = value; }
        }

        public static string GetPluginName()
        {
            return "Device Communication";
        }

        public static bool GetTables(Device device)
        {
            DbClient dbClient = new DbClient();
            return dbClient.GetTablesStruct(device);
        }

        public static bool UploadTableData(Device device, DataTable dataTable, DeviceTable deviceTable)
        {
            DbClient dbClient = new DbClient();
            return dbClient.UploadTableRecords(device, dataTable, deviceTable);
        }

        public static bool DownloadTableData(Device device, DataTable dataTable, DeviceTable deviceTable)
        {
            DbClient dbClient = new DbClient();
            return dbClient.DownloadTableRecords(device, dataTable, deviceTable);
        }

        public static bool DeleteTableData(Device device, DeviceTable deviceTable)
        {
            DbClient dbClient = new DbClient();
            return dbClient.DeleteTableData(device, deviceTable);
        }

        /// <summary>
        /// The sender and event arguments are ignored, and the result of NewClient is dropped.
        /// </summary>
        public static void MenuNew(object sender, EventArgs e)
        {
            NewClient();
        }

        public static bool NewClient()
        {
            // Does nothing except report success.
            return true;
        }
    }
}
