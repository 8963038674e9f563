/*
 * MEF builds the module through its importing constructor, which stores the supplied module
 * handler on the static ProjectExplorerCommandFacade and then registers four named commands. Each
 * command routes to a static facade method, so the module itself holds only the dispatcher and
 * reads the handler back from the facade.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using Plugin.Common.Interfaces;
using Plugin.ProjectExplorer.Properties;
using WeifenLuo.WinFormsUI.Docking;

namespace Plugin.ProjectExplorer
{
    [Plugin.Common.ModuleAttibute("ProjectExplorer")]
    public class ProjectExplorerModule : IModule
    {
        /// <summary>
        /// Filled once by RegisterCommands, called from the constructor.
        /// </summary>
        private ICommandDispatcher _commands = new Plugin.Common.ModuleCommandDispatcher();

        [ImportingConstructor]
        public ProjectExplorerModule([Import(typeof(IModuleHandler))]IModuleHandler moduleHandler)
        {            
            // Must run before RegisterCommands so facade methods can reach the handler.
            ProjectExplorerCommandFacade.ModuleHandler = moduleHandler;
            RegisterCommands();
        }

        public string Name
        {
            get { return "Project Explorer"; }
        }

        public ICommandDispatcher Commands
        {
            get { return _commands; }
        }

        public IModuleHandler ModuleHandler
        {
            get 
            { 
                // Reflects whatever handler the facade last received.
                return ProjectExplorerCommandFacade.ModuleHandler; 
            }
        }
        
        public void RegisterCommands()
        {
            _commands.Register("ProjectExplorer.CreateMenuItems", new Plugin.Common.ModuleCommand<MenuStrip, bool>(ProjectExplorerCommandFacade.CreateMainMenuItems));
            _commands.Register("ProjectExplorer.GetPluginName", new Plugin.Common.ModuleCommand<String>(ProjectExplorerCommandFacade.GetPluginName));
            _commands.Register("ProjectExplorer.Open", new Plugin.Common.ModuleCommand<IDockContent>(ProjectExplorerCommandFacade.Open));
            _commands.Register("ProjectExplorer.Close", new Plugin.Common.ModuleCommand<bool>(ProjectExplorerCommandFacade.Close));
        }
   }
}
