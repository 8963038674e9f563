/*
 * Provides the module named Common. MEF builds it through the importing constructor, which stores
 * the supplied IModuleHandler in CommonCommandFacade.ModuleHandler.
 */
using Plugin.Common.Interfaces;
using System.ComponentModel.Composition;

namespace Plugin.Common
{
    [ModuleAttibute("Common")]

    public class PropertiesModule : IModule
    {

        private ICommandDispatcher _commands = new ModuleCommandDispatcher();
        public string Name
        {
            get { return "Common"; }
        }

        public ICommandDispatcher Commands
        {
            get { return _commands; }
        }

        public IModuleHandler ModuleHandler
        {
            get { return CommonCommandFacade.ModuleHandler; }
        }

        [ImportingConstructor]
        public PropertiesModule([Import(typeof(IModuleHandler))] IModuleHandler moduleHandler_)
        {
            // That member is reached through the type, so all instances share it, and the
            // ModuleHandler property returns whichever handler was stored last.
            CommonCommandFacade.ModuleHandler = moduleHandler_;
            RegisterCommands();
        }

        public void RegisterCommands()
        {

        }
    }
}
