/*
 * The module named "Host": lets the plug-ins show a text in the main window's status strip.
 */
using System.ComponentModel.Composition;
using Plugin.Common;
using Plugin.Common.Interfaces;

namespace Host
{
    [ModuleAttibute("Host")]
    public class HostModule : IModule
    {
        private readonly ICommandDispatcher _commands = new ModuleCommandDispatcher();

        public ICommandDispatcher Commands
        {
            get { return _commands; }
        }

        public IModuleHandler ModuleHandler { get; private set; }

        [ImportingConstructor]
        public HostModule([Import(typeof(IModuleHandler))] IModuleHandler moduleHandler_)
        {
            ModuleHandler = moduleHandler_;
            _commands.Register("Host.ShowStatus", new ModuleCommand<string, bool>(text => ((MainForm)ModuleHandler.Host).ShowStatus(text)));
        }
    }
}
