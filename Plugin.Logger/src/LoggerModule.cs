/*
 * Host-facing module that receives the host's module handler and exposes the logger's commands.
 * The importing constructor stores the handler in the static facade and then fills this instance's
 * dispatcher with command names bound to facade methods. The host reaches them by name through
 * Commands. The handler is held statically, so facade methods that reach the host only work after
 * this constructor has run.
 */
using Plugin.Common;
using Plugin.Common.Interfaces;
using System;
using System.ComponentModel.Composition;

namespace Plugin.Logger
{
    [ModuleAttibute("Logger")]
    public class LoggerModule : IModule
    {
        #region Public Properties

        public string Name
        {
            get { return "Logger"; }
        }

        public ICommandDispatcher Commands
        {
            get { return _commands; }
        }

        public IModuleHandler ModuleHandler
        {
            // Reads the static facade value, so every instance reports the handler passed in most
            // recently.
            get { return LoggerCommandFacade.ModuleHandler; }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// The composition container calls this constructor and supplies the exported
        /// IModuleHandler; the handler is stored before commands are registered.
        /// </summary>
        [ImportingConstructor]
        public LoggerModule([Import(typeof(Common.Interfaces.IModuleHandler))]
                            Common.Interfaces.IModuleHandler moduleHandler)
        {
            LoggerCommandFacade.ModuleHandler = moduleHandler; 
            
            RegisterCommands();
           
        }

        #endregion
        #region Public Functions
        /// <summary>
        /// Each type argument list matches the bound method's parameter types followed by its
        /// return type, e.g. Log(string) returning bool uses ModuleCommand&lt;string, bool&gt;.
        /// </summary>
        public void RegisterCommands()
        {            
            _commands.Register("Logger.GetPluginName", new ModuleCommand<String>(LoggerCommandFacade.GetPluginName));
            _commands.Register("Logger.Show", new ModuleCommand<bool>(LoggerCommandFacade.Show));
            _commands.Register("Logger.Open", new ModuleCommand<WeifenLuo.WinFormsUI.Docking.IDockContent>(LoggerCommandFacade.Open));
            _commands.Register("Logger.IsFormLoaded", new ModuleCommand<bool>(LoggerCommandFacade.IsFormLoaded));
            _commands.Register("Logger.CreateMenuItems", new ModuleCommand<System.Windows.Forms.MenuStrip, bool> (LoggerCommandFacade.CreateMenuItems));
            _commands.Register("Logger.Log", new ModuleCommand < string, bool >(LoggerCommandFacade.Log));
            _commands.Register("Logger.Close", new ModuleCommand<bool>(LoggerCommandFacade.Close)); 
        }        

        #endregion

        #region Private Variables
        /// <summary>
        /// Initialised per instance before the constructor body runs, so RegisterCommands always
        /// finds a dispatcher.
        /// </summary>
        private ICommandDispatcher _commands = new ModuleCommandDispatcher();
        #endregion
    }
}
