/*
 * The module named "PrintDataGrid" that the editor's Print button looks for: its one command,
 * PrintDataGrid.Print, prints a grid's visible columns and rows (see PrintDataGridCommandFacade).
 */
using System.ComponentModel.Composition;
using System.Windows.Forms;
using Plugin.Common;
using Plugin.Common.Interfaces;

namespace Plugin.GenericEditor
{
    [ModuleAttibute("PrintDataGrid")]
    public class PrintDataGridModule : IModule
    {
        private ICommandDispatcher _commands = new ModuleCommandDispatcher();
        private IModuleHandler _moduleHandler;

        [ImportingConstructor]
        public PrintDataGridModule([Import(typeof(IModuleHandler))] IModuleHandler moduleHandler)
        {
            _moduleHandler = moduleHandler;
            _commands.Register("PrintDataGrid.Print", new ModuleCommand<DataGridView, DeviceTable, bool>(PrintDataGridCommandFacade.Print));
        }

        public ICommandDispatcher Commands
        {
            get { return _commands; }
        }

        public IModuleHandler ModuleHandler
        {
            get { return _moduleHandler; }
        }
    }
}
