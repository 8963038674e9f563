/*
 * Plugs the device communication module into the host. MEF creates it through the importing
 * constructor, handing in the module handler. The constructor stores that handler in
 * DeviceComCommandFacade before registering the facade's methods as commands, so the facade can
 * reach the host before any command runs. Callers run a command through Commands with its key and
 * the Execute overload whose type arguments match the registration.
 */
using Plugin.Common;
using System.ComponentModel.Composition;
using System.Data;

namespace Plugin.DeviceCom
{
    [ModuleAttibute("DeviceCom")]
    public class DeviceComModule : Plugin.Common.Interfaces.IModule
    {
        #region IModule Members

        public string Name { get { return "Device Communication"; } }
        public Plugin.Common.Interfaces.ICommandDispatcher Commands { get { return _commands; } }
        public Plugin.Common.Interfaces.IModuleHandler ModuleHandler
        { get { return DeviceComCommandFacade.ModuleHandler; } }

        #endregion

        private Plugin.Common.Interfaces.ICommandDispatcher _commands = new Plugin.Common.ModuleCommandDispatcher();

        [ImportingConstructor]
        public DeviceComModule([Import(typeof(Plugin.Common.Interfaces.IModuleHandler))] Plugin.Common.Interfaces.IModuleHandler moduleHandler)
        {
            // Save the module handler in the facade
            DeviceComCommandFacade.ModuleHandler = moduleHandler;

            // Register throws for a key that already exists, so calling RegisterCommands a second
            // time on the same instance fails on the first key.
            RegisterCommands();
        }

        public void RegisterCommands()
        {
            _commands.Register("DeviceCom.GetPluginName", new ModuleCommand<string>(DeviceComCommandFacade.GetPluginName));
            _commands.Register("DeviceCom.GetTables", new ModuleCommand<Device, bool>(DeviceComCommandFacade.GetTables));

            // Upload and download share the Device, DataTable, DeviceTable to bool signature, so
            // both go through the three-argument Execute overload.
            _commands.Register("DeviceCom.UploadTableData", new ModuleCommand<Device, DataTable, DeviceTable, bool>(DeviceComCommandFacade.UploadTableData));
            _commands.Register("DeviceCom.DeleteTableData", new ModuleCommand<Device, DeviceTable, bool>(DeviceComCommandFacade.DeleteTableData));
            _commands.Register("DeviceCom.DownloadTableData", new ModuleCommand<Device, DataTable, DeviceTable, bool>(DeviceComCommandFacade.DownloadTableData));
        }
    }
}
