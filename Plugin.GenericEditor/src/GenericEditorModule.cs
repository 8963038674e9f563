/*
 * Exposes the generic editor to the host as a MEF-composed module whose named commands all forward
 * to static methods of GenericEditorCommandFacade. The importing constructor stores the host's
 * module handler in the facade's static property before it registers the commands, so facade
 * methods that reach the host through ModuleHandler find it set. The module's own ModuleHandler
 * property reads that same static value back.
 */
using System.ComponentModel.Composition;
using Plugin.Common;
using Plugin.Common.Interfaces;
using Plugin.Common.Localization;

namespace Plugin.GenericEditor
{
    [ModuleAttibute("GenericEditor")]
    public class GenericEditorModule : IModule
    {
        private ICommandDispatcher _commands = new ModuleCommandDispatcher();

        /// <summary>
        /// MEF calls this constructor and supplies the part exported as IModuleHandler.
        /// </summary>
        [ImportingConstructor]
        public GenericEditorModule([Import(typeof(IModuleHandler))] IModuleHandler moduleHandler)
        {
            GenericEditorCommandFacade.ModuleHandler = moduleHandler;
            RegisterCommands();
        }

        public string Name
        {
            get { return "Generic Editor"; }
        }

        public ICommandDispatcher Commands
        {
            get { return _commands; }
        }

        public IModuleHandler ModuleHandler
        {
            get
            {
                return GenericEditorCommandFacade.ModuleHandler;
            }
        }

        /// <summary>
        /// Each command name maps to one facade method, and ModuleCommand's type arguments follow
        /// that method's signature. For example, GenericEditor.HasChanges takes a DeviceTable and
        /// returns a bool, while GenericEditor.GetPluginName takes nothing and returns a string.
        /// </summary>
        public void RegisterCommands()
        {
            _commands.Register("GenericEditor.CanEditTable", new ModuleCommand<DeviceTable, EditorType>(GenericEditorCommandFacade.CanEditTable));
            _commands.Register("GenericEditor.OpenEditor", new ModuleCommand<DeviceTable, bool>(GenericEditorCommandFacade.OpenEditor));
            _commands.Register("GenericEditor.SaveEditor", new ModuleCommand<DeviceTable, bool>(GenericEditorCommandFacade.SaveEditor));
            _commands.Register("GenericEditor.CloseEditor", new ModuleCommand<DeviceTable, bool>(GenericEditorCommandFacade.CloseEditor));
            _commands.Register("GenericEditor.RefreshEditor", new ModuleCommand<DeviceTable, bool>(GenericEditorCommandFacade.RefreshEditor));
            _commands.Register("GenericEditor.HasChanges", new ModuleCommand<DeviceTable, bool>(GenericEditorCommandFacade.HasChanges));
            _commands.Register("GenericEditor.GetPluginName", new ModuleCommand<string>(GenericEditorCommandFacade.GetPluginName));
        }
    }
}
