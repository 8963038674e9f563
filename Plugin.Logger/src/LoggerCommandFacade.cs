/*
 * Static holder for the single logger panel and the module handler, plus the methods the
 * registered commands call. The static constructor loads this plugin's localisation resources
 * before any member is first used. Open creates the panel once, docks it at the bottom of the
 * host's dock panel and leaves it hidden. Show, Log and MenuViewLogger act on that stored
 * instance, so they depend on Open having run first.
 */
using Plugin.Common.Localization;
using System;
using System.Windows.Forms;


namespace Plugin.Logger
{   
    public static class LoggerCommandFacade
    {
        #region Public Constants
        public static string Plugin = "Logger";
        #endregion

        #region Public Properties 

        public static Common.Interfaces.IModuleHandler ModuleHandler
        {
            get { return _moduleHandler; }
            set { _moduleHandler = value; }
        }

        public static Logger Logger
        {
            get { return _logger; }
            set { _logger = value; }
        }
        #endregion

        #region Constructors
        static LoggerCommandFacade()
        {
            Localizer.Instance.Initialize(Plugin, Properties.Resources.Localization);
        }
        #endregion

        #region Public Functions
        public static String GetPluginName()
        {
            return Plugin;
        }

        internal static WeifenLuo.WinFormsUI.Docking.IDockContent Open()
        {
            // Only the first call creates and docks the panel; later calls reuse the stored
            // instance.
            if (Logger == null)
            {
                Logger = new Logger();

                Logger.Show(ModuleHandler.Host.GetDockPanel(), WeifenLuo.WinFormsUI.Docking.DockState.DockBottom);
            }

            // Runs on every call, so Open always returns the panel hidden, even right after
            // creating it; Show brings it back through Activate.
            Logger.DockState = WeifenLuo.WinFormsUI.Docking.DockState.Hidden;

            return Logger;
        }


        public static bool Show()
        {
            Logger.Activate();
            return true;
        }

        public static bool Hide()
        {
            Logger.Hide();
            return true;
        }

        internal static bool IsFormLoaded()
        {
            // Nothing here resets _logger to null, and closing only hides the panel, so this stays
            // true once Open has run.
            if (Logger == null)
                return false;

            return true;
        }




        internal static bool Close()
        {

            return true;
        }


        internal static bool CreateMenuItems(System.Windows.Forms.MenuStrip menuStrip)
        {
            ToolStripItem[] menuView = menuStrip.Items.Find("MenuView", true);
            if (menuView.Length > 0)
            {
                menuViewLogger.Name = "MenuViewLogger";
                menuViewLogger.Text = Plugin.Localize("MENU_VIEW_LOGGER");
                menuViewLogger.Click += MenuViewLogger;
                ((ToolStripMenuItem)menuView[0]).DropDownItems.Add(menuViewLogger);
            }
            return true;
        }

        internal static void MenuViewLogger(object sender, EventArgs e)
        {
            Logger.Activate();
        }

        /// <summary>
        /// Callable from any thread, because Logger.Log passes the work to the interface thread
        /// itself.
        /// </summary>
        internal static bool Log(String message)
        {
            Logger.Log(message);

            return true;
        }
        #endregion

        #region Private Variables    
        private static Logger _logger;
        private static ToolStripMenuItem menuViewLogger = new ToolStripMenuItem();
        private static Common.Interfaces.IModuleHandler _moduleHandler;
        #endregion
    }
}
