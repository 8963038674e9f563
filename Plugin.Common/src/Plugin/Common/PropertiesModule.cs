/*
 * Provides the module named Properties: a docked panel with a PropertyGrid that shows the object
 * handed to Properties.SetProperty. MEF builds it through the importing constructor, which stores
 * the supplied IModuleHandler in CommonCommandFacade.ModuleHandler.
 */
using Plugin.Common.Interfaces;
using System.ComponentModel.Composition;

namespace Plugin.Common
{
    [ModuleAttibute("Properties")]

    public class PropertiesModule : IModule
    {

        private ICommandDispatcher _commands = new ModuleCommandDispatcher();

        /// <summary>
        /// Made with the module, which the host builds on its UI thread.
        /// </summary>
        private readonly PropertiesPanel panel = new PropertiesPanel();

        public string Name
        {
            get { return "Properties"; }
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
        public PropertiesModule([Import(typeof(IModuleHandler))] IModuleHandler moduleHandler)
        {
            // That member is reached through the type, so all instances share it, and the
            // ModuleHandler property returns whichever handler was stored last.
            CommonCommandFacade.ModuleHandler = moduleHandler;
            RegisterCommands();
        }

        public void RegisterCommands()
        {
            _commands.Register("Properties.SetProperty", new ModuleCommand<object, string, bool>((selected, caption) => panel.SetProperty(selected, caption)));
            _commands.Register("Properties.Show", new ModuleCommand<bool>(() => panel.ShowIn(ModuleHandler.Host.GetDockPanel())));
            _commands.Register("Properties.Hide", new ModuleCommand<bool>(() => { panel.Hide(); return true; }));
        }

    }
}
